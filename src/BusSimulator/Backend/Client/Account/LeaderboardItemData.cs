using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// One row of a leaderboard: the player, the position (0 is the top) and the value ranked.
    /// </summary>
    [Serializable]
    public class LeaderboardItemData
    {
        public string PlayFabId;
        public string DisplayName;
        public int Position;
        public int StatValue;
    }
}
