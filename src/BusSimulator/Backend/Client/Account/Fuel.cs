using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// One kind of fuel and its price per litre.
    /// </summary>
    [Serializable]
    public class Fuel
    {
        public string id;
        public float price;
    }
}
