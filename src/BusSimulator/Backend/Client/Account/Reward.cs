using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// One daily reward: on the given day of a streak of daily visits, amount of the currency.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public int day;
        public string currency;
        public int amount;
    }
}
