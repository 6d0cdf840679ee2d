using System;
using System.Collections.Generic;
using UnityEngine;

namespace BusSimulator.Core
{
    /// <summary>
    /// The custom colours of one bus's accessories, by purchase ID.
    /// </summary>
    [Serializable]
    public class BusAccessoryColor
    {
        [Serializable]
        public class CustomColor
        {
            public string purchaseID;
            public Color color;
        }

        public string busID;
        public List<CustomColor> customColors = new List<CustomColor>();

        /// <summary>
        /// The purchase's colour, or null when it keeps the accessory's default.
        /// </summary>
        public CustomColor GetCustomColor(string purchaseID)
        {
            return customColors.Find(c => c.purchaseID == purchaseID);
        }
    }
}
