using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// One reason a player can be reported for, as listed in the report infos.
    /// </summary>
    [Serializable]
    public class ReportReason
    {
        public string Code;
        public string Description;
    }
}
