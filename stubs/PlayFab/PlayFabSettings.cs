// Stands in for PlayFab.PlayFabSettings (PlayFab client SDK): the title id, and the stand-in's own settings:
// whether its in-process server can be reached (BUS_BACKEND_OFFLINE=1 switches it off), the seed data file
// and the file that keeps the server's state between runs.
using System;
using System.IO;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "BUSSIM";

        /// <summary>False: every call fails as a call to an unreachable server does (offline mode).</summary>
        public static bool ServerOnline = Environment.GetEnvironmentVariable("BUS_BACKEND_OFFLINE") != "1";

        /// <summary>The server's seed data: catalog, store, title data, currencies, other players.</summary>
        public static string ServerDataPath = Path.Combine(AppContext.BaseDirectory, "PlayFab", "ServerData.json");

        /// <summary>Where the server keeps its accounts; null: ServerState.json in the save folder.</summary>
        public static string ServerStatePath = Environment.GetEnvironmentVariable("BUS_BACKEND_STATE");
    }
}
