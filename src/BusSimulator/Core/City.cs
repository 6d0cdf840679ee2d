using System;

namespace BusSimulator.Core
{
    /// <summary>
    /// A city of the world map. name is also the name of the city's route section scene; station
    /// is its bus terminal and mapId the minimap shown for it.
    /// </summary>
    [Serializable]
    public class City
    {
        public string name;
        public string station;
        public string mapId;
    }
}
