using System;
using System.Collections.Generic;

namespace BusSimulator.Core
{
    /// <summary>
    /// The player's accessories, one entry a bus in each list: the purchases fitted on it and the
    /// custom colours, texts and strobe colours of those purchases.
    /// </summary>
    [Serializable]
    public class BusAccessoryData
    {
        public List<BusAccessoryModel> busAccessoryModels = new List<BusAccessoryModel>();
        public List<BusAccessoryColor> busAccessoryColors = new List<BusAccessoryColor>();
        public List<BusAccessoryText> busAccessoryTexts = new List<BusAccessoryText>();
        public List<BusStrobeColor> busStrobeColors = new List<BusStrobeColor>();

        /// <summary>
        /// The bus's purchases, or null when it has none.
        /// </summary>
        public BusAccessoryModel GetBusAccessoryModel(string busID)
        {
            return busAccessoryModels.Find(m => m.busID == busID);
        }

        public BusAccessoryColor GetBusAccessoryColor(string busID)
        {
            return busAccessoryColors.Find(c => c.busID == busID);
        }

        public BusAccessoryText GetBusAccessoryText(string busID)
        {
            return busAccessoryTexts.Find(t => t.busID == busID);
        }

        public BusStrobeColor GetBusStrobeColor(string busID)
        {
            return busStrobeColors.Find(c => c.busID == busID);
        }
    }
}
