using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The accessories the garage offers and their price table.
/// </summary>
public class AccessoryList : ScriptableObject
{
    /// <summary>
    /// Prices by price id. A refund pays refundRate times the price back.
    /// </summary>
    [Serializable]
    public class AccessoryPrice
    {
        [Serializable]
        public class Price
        {
            public string priceID;
            public int price;
        }

        public float refundRate;
        public Price[] prices;
    }

    public List<Accessory> accessoryList;
    public AccessoryPrice accessoryPrice;

    /// <summary>
    /// The accessory with this id, or null.
    /// </summary>
    public Accessory GetAccessory(string id)
    {
        return accessoryList.Find(a => a.id == id);
    }
}
