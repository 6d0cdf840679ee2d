using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// Fare of one passenger between two neighbouring cities of the world map. The fare is the same
    /// in both directions.
    /// </summary>
    [Serializable]
    public class Fare
    {
        public string sourceCity;
        public string destinationCity;
        public int price;
    }
}
