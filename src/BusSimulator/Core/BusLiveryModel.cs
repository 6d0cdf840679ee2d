using System;

namespace BusSimulator.Core
{
    /// <summary>
    /// A custom livery the player gave one bus: its name and the image file it is loaded from.
    /// </summary>
    [Serializable]
    public class BusLiveryModel
    {
        public string busID;
        public string liveryName;
        public string liveryFile;
    }
}
