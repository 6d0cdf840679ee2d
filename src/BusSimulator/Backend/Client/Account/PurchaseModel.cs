using System;

namespace BusSimulator.Backend.Client.Account
{
    /// <summary>
    /// An item to buy from the back end's store: the item, the store and catalog it is sold in, and
    /// the price in the virtual currency it is paid with (the price the store asks).
    /// </summary>
    [Serializable]
    public class PurchaseModel
    {
        public string ItemId;
        public string CatalogVersion;
        public string StoreId;
        public string VirtualCurrency;
        public int Price;
    }
}
