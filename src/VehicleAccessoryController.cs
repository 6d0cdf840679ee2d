using System.Collections.Generic;
using BusSimulator.Core;
using UnityEngine;

/// <summary>
/// The mounting spots of one bus (its AccessoryContainer children) and the fitting of the
/// player's accessories on them.
/// </summary>
public class VehicleAccessoryController : MonoBehaviour
{
    private Dictionary<string, AccessoryContainer> _containerByID;

    /// <summary>
    /// The bus's containers by ID, collected from its children on first use.
    /// </summary>
    public Dictionary<string, AccessoryContainer> ContainerByID
    {
        get
        {
            if (_containerByID == null)
            {
                _containerByID = new Dictionary<string, AccessoryContainer>();

                foreach (AccessoryContainer container in GetComponentsInChildren<AccessoryContainer>(true))
                {
                    _containerByID.Add(container.ID, container);
                }
            }

            return _containerByID;
        }
    }

    /// <summary>
    /// Fits the accessories of the player's selected bus (this bus, when it is the one driven).
    /// </summary>
    public void SetBusAccessories()
    {
        SetBusAccessories(GameController.Instance.player.selectedBusID);
    }

    /// <summary>
    /// Fits each container with the player's purchase for it, or else the bus's default accessory,
    /// or leaves it empty; then applies the saved custom colour, text and strobe colours, or the
    /// accessory's defaults.
    /// </summary>
    public void SetBusAccessories(string busID)
    {
        Database database = GameController.Instance.database;
        Bus bus = Database.GetBus(busID);

        BusAccessoryModel busAccessoryModel = null;
        BusAccessoryColor busAccessoryColor = null;
        BusAccessoryText busAccessoryText = null;
        BusStrobeColor busStrobeColor = null;

        BusAccessoryData playerAccessoryData = GameController.Instance.player.busAccessory;

        if (playerAccessoryData != null)
        {
            busAccessoryModel = playerAccessoryData.GetBusAccessoryModel(busID);
            busAccessoryColor = playerAccessoryData.GetBusAccessoryColor(busID);
            busAccessoryText = playerAccessoryData.GetBusAccessoryText(busID);
            busStrobeColor = playerAccessoryData.GetBusStrobeColor(busID);
        }

        foreach (AccessoryContainer container in ContainerByID.Values)
        {
            string purchaseID = string.Empty;

            if (busAccessoryModel != null)
                purchaseID = busAccessoryModel.GetPurchaseID(container.ID);

            if (string.IsNullOrEmpty(purchaseID) && bus != null)
                purchaseID = bus.GetPurchaseID(container.ID);

            if (string.IsNullOrEmpty(purchaseID))
            {
                container.DestroyAccessory(container.SpawnedAccessory);
                continue;
            }

            Accessory accessory = database.accessoryList.GetAccessory(purchaseID.Split('-')[0]);

            container.SpawnAccessory(accessory);

            if (accessory.customizableColor)
            {
                BusAccessoryColor.CustomColor customColor = busAccessoryColor != null ? busAccessoryColor.GetCustomColor(purchaseID) : null;
                container.SetColor(customColor != null ? customColor.color : accessory.defaultColor);
            }

            if (accessory.customizableText)
            {
                BusAccessoryText.CustomText customText = busAccessoryText != null ? busAccessoryText.GetCustomText(purchaseID) : null;

                if (customText != null)
                    container.SetText(customText.text, customText.color);
                else
                    container.SetText(accessory.defaultText, accessory.defaultTextColor);
            }

            Strobe strobe = container.spawnedAccessoryObject.GetComponent<Strobe>();

            if (strobe != null)
            {
                BusStrobeColor.CustomColor customColor = busStrobeColor != null ? busStrobeColor.GetCustomColor(purchaseID) : null;

                if (customColor != null)
                    strobe.SetColor(customColor.color1, customColor.color2, customColor.color3);
                else
                    strobe.SetDefaultColor();
            }
        }
    }
}
