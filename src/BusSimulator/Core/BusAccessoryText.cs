using System;
using System.Collections.Generic;
using UnityEngine;

namespace BusSimulator.Core
{
    /// <summary>
    /// The custom texts of one bus's accessories (and their colours), by purchase ID.
    /// </summary>
    [Serializable]
    public class BusAccessoryText
    {
        [Serializable]
        public class CustomText
        {
            public string purchaseID;
            public string text;
            public Color color;
        }

        public string busID;
        public List<CustomText> customTexts = new List<CustomText>();

        /// <summary>
        /// The purchase's text, or null when it keeps the accessory's default.
        /// </summary>
        public CustomText GetCustomText(string purchaseID)
        {
            return customTexts.Find(t => t.purchaseID == purchaseID);
        }
    }
}
