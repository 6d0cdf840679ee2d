/*
 * Holds one bus's configuration as an asset and answers lookups against two JSON string arrays.
 * Each array is parsed from its JSON field on first query and cached in a private field. IsDefault
 * and GetPurchaseID share the default-purchase cache, and IsCompatible uses the accessory cache.
 */
using UnityEngine;
using System.Linq;
using PlayFab.Json;

[CreateAssetMenu(fileName = "BusData",menuName = "BUSSID/BusData")]
public class BusData : ScriptableObject {
	public string id;
	public GameObject prefab;
	public string defaultLivery;
	public string defaultPurchaseIDJSON;
	public string compatibleAccessoryJSON;

	private string[] defaultPurchaseID;
	private string[] compatibleAccessoryID;

	public bool IsDefault(string purchaseID) {
		if (!string.IsNullOrEmpty(defaultPurchaseIDJSON)) {
			// The cache is rebuilt whenever it is null or empty, so a JSON array with no entries
			// is parsed again on every call.
			if (defaultPurchaseID == null || defaultPurchaseID.Length == 0) {
				defaultPurchaseID = JsonWrapper.DeserializeObject<string[]>(defaultPurchaseIDJSON);
			}
		}

		if (defaultPurchaseID != null && defaultPurchaseID.Contains(purchaseID)) {
			return true;
		}

		return false;
	}

    public bool IsCompatible(string accessoryID)
    {
        if (!string.IsNullOrEmpty(compatibleAccessoryJSON))
        {
            if (compatibleAccessoryID == null || compatibleAccessoryID.Length == 0)
            {
                compatibleAccessoryID = JsonWrapper.DeserializeObject<string[]>(compatibleAccessoryJSON);
            }
        }

        if (compatibleAccessoryID != null && compatibleAccessoryID.Contains(accessoryID))
        {
            return true;
        }

        return false;
    }

	public string GetPurchaseID(string containerID) {
		if (!string.IsNullOrEmpty(defaultPurchaseIDJSON)) {
			if (defaultPurchaseID == null || defaultPurchaseID.Length == 0) {
				defaultPurchaseID = JsonWrapper.DeserializeObject<string[]>(defaultPurchaseIDJSON);
			}
		}

		if (defaultPurchaseID != null) {
			for (int i = 0; i < defaultPurchaseID.Length; i++) {
				// Matches on the last hyphen-separated segment, so the entry "a-b-c" matches
				// containerID "c". An entry without a hyphen matches only when it equals
				// containerID in full. The first match wins, and an empty string comes back when
				// nothing matches.
				string[] ids = defaultPurchaseID[i].Split('-');
				if (ids[ids.Length - 1] == containerID) {
					return defaultPurchaseID[i];
				}
			}
		}

		return string.Empty;
	}
}
