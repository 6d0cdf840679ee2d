// Stand-in for the GreedyGame SDK agent (GreedyGame.Runtime): in-game ad units. An ad is ready: every
// unit asked for is available, and opening one completes at once.
using System;
using System.Collections.Generic;

namespace GreedyGame.Runtime
{
    public class GreedyGameAgent
    {
        static GreedyGameAgent instance;
        public static GreedyGameAgent Instance => instance ?? (instance = new GreedyGameAgent());

        /// <summary>How many campaign refreshes were asked for.</summary>
        public int RefreshCount { get; private set; }
        /// <summary>The units fetched so far and the engagement windows opened, in order.</summary>
        public readonly List<string> Log = new List<string>();

        /// <summary>Fetches a new campaign for the units.</summary>
        public void startEventRefresh()
        {
            RefreshCount++;
            Log.Add("refresh");
        }

        /// <summary>Fetches a float or native unit; true when its ad is ready (always, here).</summary>
        public bool fetchUnit(string unitID)
        {
            Log.Add("fetch " + unitID);
            return true;
        }

        /// <summary>Opens the unit's ad; here it completes at once.</summary>
        public void showEngagementWindow(string unitID)
        {
            Log.Add("show " + unitID);
            Console.WriteLine("GreedyGame: showed " + unitID);
        }
    }
}
