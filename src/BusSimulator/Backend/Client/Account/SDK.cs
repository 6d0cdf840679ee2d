using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// A third-party SDK the game uses, by name, and whether it is switched on.
    /// </summary>
    [Serializable]
    public class SDK
    {
        public string Name;
        public bool Enabled;
    }
}
