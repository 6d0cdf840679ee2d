using System;
using System.Collections.Generic;

namespace BusSimulator.Core
{
    /// <summary>
    /// The accessories bought for one bus, as purchase IDs "accessoryId-containerId"; at most one a
    /// container.
    /// </summary>
    [Serializable]
    public class BusAccessoryModel
    {
        public string busID;
        public List<string> purchaseIDs = new List<string>();

        /// <summary>
        /// The purchase fitted on the container (the last '-' part of the ID names it), or an empty
        /// string.
        /// </summary>
        public string GetPurchaseID(string containerID)
        {
            for (int i = 0; i < purchaseIDs.Count; i++)
            {
                string[] ids = purchaseIDs[i].Split('-');
                if (ids[ids.Length - 1] == containerID)
                {
                    return purchaseIDs[i];
                }
            }

            return string.Empty;
        }
    }
}
