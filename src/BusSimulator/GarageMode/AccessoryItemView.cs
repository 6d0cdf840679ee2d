using UnityEngine;
using UnityEngine.UI;

namespace BusSimulator.GarageMode
{
    /// <summary>
    /// One row of an accessory tab's list: one accessory for one mounting spot. Its purchase toggle
    /// fits the accessory (the tab listens to it); the row shows the name, icon and price, whether
    /// the accessory is owned for that spot and whether it waits in the cart.
    /// </summary>
    public class AccessoryItemView : MonoBehaviour
    {
        public Toggle PurchaseToggle;
        public Text nameText;
        public Text priceText;
        public Image iconImage;
        public GameObject purchasedLabel;
        public GameObject inCartLabel;

        [HideInInspector]
        public Accessory associatedAccessory;
        [HideInInspector]
        public string containerID;

        /// <summary>
        /// The purchase ID of this row: "accessoryId-containerId".
        /// </summary>
        private string PurchaseID
        {
            get { return associatedAccessory.id + '-' + containerID; }
        }

        public void AddListeners()
        {
            EventManager.AddListener<UIEvent.CartUpdate>(OnCartUpdate);
        }

        public void RemoveListeners()
        {
            EventManager.RemoveListener<UIEvent.CartUpdate>(OnCartUpdate);
        }

        /// <summary>
        /// Binds the row to the accessory on the spot; the row is named by its purchase ID.
        /// </summary>
        public void Set(Accessory accessory, string containerID, Sprite icon, int price)
        {
            associatedAccessory = accessory;
            this.containerID = containerID;
            name = PurchaseID;

            nameText.text = accessory.name;
            priceText.text = price.ToString();
            iconImage.sprite = icon;
        }

        /// <summary>
        /// Shows whether the accessory is fitted on the spot (without raising the toggle's event)
        /// and whether it is owned there; an owned one shows no price.
        /// </summary>
        public void Set(bool on, bool purchased)
        {
            PurchaseToggle.SetIsOnWithoutNotify(on);
            purchasedLabel.SetActive(purchased);
            priceText.gameObject.SetActive(!purchased);
        }

        public void TogglePurchaseButton(bool isOn)
        {
            PurchaseToggle.isOn = isOn;
        }

        private void OnCartUpdate(UIEvent.CartUpdate e)
        {
            if (associatedAccessory == null || e.id != PurchaseID)
                return;

            inCartLabel.SetActive(e.item != null);
        }
    }
}
