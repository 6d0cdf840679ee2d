using System;
using System.Collections.Generic;
using UnityEngine;

namespace BusSimulator.Core
{
    /// <summary>
    /// The custom colours of one bus's strobes, three a strobe, by purchase ID.
    /// </summary>
    [Serializable]
    public class BusStrobeColor
    {
        [Serializable]
        public class CustomColor
        {
            public string purchaseID;
            public Color color1;
            public Color color2;
            public Color color3;
        }

        public string busID;
        public List<CustomColor> customColors = new List<CustomColor>();

        /// <summary>
        /// The strobe's colours, or null when it keeps its own defaults.
        /// </summary>
        public CustomColor GetCustomColor(string purchaseID)
        {
            return customColors.Find(c => c.purchaseID == purchaseID);
        }
    }
}
