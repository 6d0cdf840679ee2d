/*
 * Serializable shop entry: a bus id, prices keyed by currency string, and whether it is already
 * owned.
 */
using System;
using System.Collections.Generic;

namespace BusSimulator.Shop
{
    [Serializable]
    public class ShopBusModel
    {
        public string BusId;

        public Dictionary<string, uint> VirtualCurrencyPrices;

        public bool IsInInventory;
    }
}
