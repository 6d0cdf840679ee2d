using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// A named amount of money the game charges for a service, such as the fuel exchange when the
    /// tank runs empty.
    /// </summary>
    [Serializable]
    public class Transaction
    {
        public string Name;
        public int Value;
    }
}
