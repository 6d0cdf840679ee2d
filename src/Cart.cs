using System.Collections.Generic;
using System.Linq;
using BusSimulator.Backend.Client.Account;
using BusSimulator.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage cart. While shown it collects the accessory tabs' CartUpdate events (an item in, or
/// an ID out) and CosmeticQueueRemoval events (a spot left empty: its pending purchase goes), shows
/// the total, and checks out through the back end's PurchaseItem. Hiding it empties it.
/// </summary>
public class Cart : MonoBehaviour
{
    public Text totalText;
    public Text countText;
    public Button checkoutButton;

    /// <summary>
    /// The game's money, the virtual currency accessories are paid in.
    /// </summary>
    private const string Currency = "RP";

    private List<CartItem> items = new List<CartItem>();

    void Awake()
    {
        checkoutButton.onClick.AddListener(Checkout);
    }

    void OnEnable()
    {
        EventManager.AddListener<UIEvent.CartUpdate>(OnCartUpdate);
        EventManager.AddListener<UIEvent.CosmeticQueueRemoval>(OnCosmeticQueueRemoval);
        Refresh();
    }

    void OnDisable()
    {
        ClearCart();
        EventManager.RemoveListener<UIEvent.CartUpdate>(OnCartUpdate);
        EventManager.RemoveListener<UIEvent.CosmeticQueueRemoval>(OnCosmeticQueueRemoval);
    }

    public bool IsEmpty()
    {
        return items.Count == 0;
    }

    /// <summary>
    /// The sum of the items' prices; refunds count negative.
    /// </summary>
    public int GetTotal()
    {
        return items.Sum(i => i.price);
    }

    private void OnCartUpdate(UIEvent.CartUpdate e)
    {
        // One entry an ID: an item in again replaces the one before.
        items.RemoveAll(i => i.id == e.id);

        if (e.item != null)
        {
            items.Add(e.item);
        }

        Refresh();
    }

    private void OnCosmeticQueueRemoval(UIEvent.CosmeticQueueRemoval e)
    {
        foreach (CartItem item in items.Where(i => i.purchaseType == CartItem.Type.Purchase && i.id.EndsWith("-" + e.containerID)).ToArray())
        {
            EventManager.TriggerEvent(new UIEvent.CartUpdate(item.id));
        }
    }

    /// <summary>
    /// Takes every item out, telling the lists (CartUpdate with its ID).
    /// </summary>
    private void ClearCart()
    {
        foreach (CartItem item in items.ToArray())
        {
            EventManager.TriggerEvent(new UIEvent.CartUpdate(item.id));
        }
    }

    private void Refresh()
    {
        totalText.text = GetTotal().ToString();
        countText.text = items.Count.ToString();
        checkoutButton.interactable = !IsEmpty();
    }

    /// <summary>
    /// Settles the cart item by item through the back end's PurchaseItem, refunds first: a purchase
    /// buys the accessory at its price, a refund sells an owned one back (its negative price). Each
    /// settled item is saved in the player's accessories for the bus (so it stays fitted) and leaves
    /// the cart; an error stops the checkout with a popup and leaves the rest in the cart.
    /// </summary>
    private void Checkout()
    {
        string busID = GameController.Instance.player.selectedBusID;
        List<CartItem> queue = items.OrderBy(i => i.purchaseType == CartItem.Type.Refund ? 0 : 1).ToList();

        EventManager.TriggerEvent(new UIEvent.ShowLoading("popuptitle_shop"));
        CheckoutNext(busID, queue);
    }

    private void CheckoutNext(string busID, List<CartItem> queue)
    {
        if (queue.Count == 0)
        {
            EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
            return;
        }

        CartItem item = queue[0];
        queue.RemoveAt(0);

        PurchaseModel purchase = new PurchaseModel
        {
            ItemId = item.id.Split('-')[0],
            CatalogVersion = GameController.Instance.database.catalogVersion,
            VirtualCurrency = Currency,
            Price = item.price
        };

        EventManager.TriggerEvent(new BackendEvent.PurchaseItem(purchase, result =>
        {
            SavePurchase(busID, item);
            EventManager.TriggerEvent(new UIEvent.CartUpdate(item.id));
            CheckoutNext(busID, queue);
        }, error =>
        {
            EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
            EventManager.TriggerEvent(new UIEvent.ShowPopup
            {
                mode = PopupMode.Error,
                title = "popuptitle_shop",
                message = "popup_purchaseaccessory_error",
                actions = new List<PopupAction>
                {
                    new PopupAction { text = "popup_ok", isAutoCloseOnCLick = true }
                }
            });
        }));
    }

    private void SavePurchase(string busID, CartItem item)
    {
        BusSimulator.Core.Player player = GameController.Instance.player;

        if (player.busAccessory == null)
        {
            player.busAccessory = new BusAccessoryData();
        }

        BusAccessoryModel busAccessoryModel = player.busAccessory.GetBusAccessoryModel(busID);

        if (busAccessoryModel == null)
        {
            busAccessoryModel = new BusAccessoryModel { busID = busID };
            player.busAccessory.busAccessoryModels.Add(busAccessoryModel);
        }

        if (item.purchaseType == CartItem.Type.Purchase)
            busAccessoryModel.purchaseIDs.Add(item.id);
        else
            busAccessoryModel.purchaseIDs.Remove(item.id);

        player.SaveToPlayerPref();
    }
}
