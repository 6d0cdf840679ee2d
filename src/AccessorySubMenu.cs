/*
 * Runs a garage tab that lists accessories for the container picked by a pin on the player's
 * selected bus. Toggling an accessory spawns it on the container and posts cart purchase, removal
 * or refund events. Awake builds one hidden item view for each pair of accessory and container
 * whose type is in AccessoryTypes. Each container's views share a ToggleGroup, and all views are
 * rebuilt when the garage menu reports a new bus. ShowTab subscribes to MenuPin events so that a
 * clicked pin shows that container's views, and HideTab unsubscribes and rewires the toggle
 * listeners. Purchase IDs join the accessory id, '-' and the container ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using BusSimulator;
using BusSimulator.GarageMode;
using BusSimulator.Core;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using static UIEvent;

public class AccessorySubMenu : GarageSubMenu
{
    /// <summary>
    /// Accessory type values this tab lists; the same array is sent with every OnAccessoryTabOpened
    /// event so listeners know which types are meant.
    /// </summary>
    public int[] AccessoryTypes;
    public GameObject contentParent;
    public GameObject accessoryItemViewPrefab;
    /// <summary>
    /// One ToggleGroup per container ID, so at most one accessory per container can be toggled on
    /// at a time.
    /// </summary>
    private Dictionary<string, ToggleGroup> listToggleGroupByContainerID = new Dictionary<string, ToggleGroup>();
    /// <summary>
    /// Item views per container ID; its keys drive which containers ShowAccessoryListView,
    /// ResetPurchaseToggle and DestroyItemListView visit.
    /// </summary>
    private Dictionary<string, List<AccessoryItemView>> accessoryItemViewsByContainerID = new Dictionary<string, List<AccessoryItemView>>();
    public GameObject defaultPanel;
    public ScrollRect scrollRect;
    public GameObject root;
    public GarageMenu garageMenu;
    public Transform listToggleGroupParent;
    /// <summary>
    /// Pin most recently shown by ShowAccessoryListView; it is cleared on hide and reused by
    /// RefreshUI.
    /// </summary>
    private MenuPin latestPinAccessed;
    private LoadBusModel loadBus;
    private Database database;

    private void Awake()
    {
        // Rebuilds the whole list with the new bus ID whenever the garage menu sets a bus.
        garageMenu.onBusSet += ReInstantiateListView;

        // database and loadBus must be assigned before the first build below, which reads both.
        database = GameController.Instance.database;
        loadBus = TitleScreenController.Instance.LoadBus;

        InstantiateAccessoryItemListView(GameController.Instance.player.selectedBusID);
    }

    public void ReInstantiateListView(string busID)
    {
        // Clearing first matters: the build uses Dictionary.Add for new container IDs, which
        // throws on a key left over from the previous bus.
        DestroyItemListView();
        InstantiateAccessoryItemListView(busID);
    }

    public override void ShowTab()
    {
        gameObject.SetActive(true);
        tabIndicator.SetActive(true);
        transform.parent.gameObject.SetActive(true);
        root.gameObject.SetActive(true);
        defaultPanel.SetActive(true);

        // Pin clicks only reach this tab while it is shown; both hide paths remove this listener
        // again.
        EventManager.AddListener<MenuPin>(ShowAccessoryListView);
        EventManager.TriggerEvent(new UIEvent.OnAccessoryTabOpened(AccessoryTypes, true, true));

        // The interior variant of this menu also announces its interior tab state.
        if (MenuId == "InteriorSubMenu")
        {
            EventManager.TriggerEvent(new OnInteriorTabOpened(true));
        }
    }

    public override void HideTab()
    {
        gameObject.SetActive(false);
        tabIndicator.SetActive(false);
        transform.parent.gameObject.SetActive(false);
        root.SetActive(false);
        latestPinAccessed = null;

        EventManager.TriggerEvent(new UIEvent.OnAccessoryTabOpened(AccessoryTypes, false, false));

        if (MenuId == "InteriorSubMenu")
        {
            EventManager.TriggerEvent(new OnInteriorTabOpened(false));
        }

        EventManager.RemoveListener<MenuPin>(ShowAccessoryListView);
        // Strips every toggle listener, switches purchase buttons off, then rewires fresh
        // listeners for each container.
        ResetPurchaseToggle();
    }

    public void RefreshTab()
    {
        // Returns to the default panel; the opened event is re-raised only if this object is
        // active.
        defaultPanel.SetActive(true);

        if (gameObject.activeSelf)
            EventManager.TriggerEvent(new UIEvent.OnAccessoryTabOpened(AccessoryTypes, true, true));
    }

    public override void HideTab(int targetTab)
    {
        // Targets 0, 1 and 2 get the full hide. With items in the cart, the unsaved-changes popup
        // is armed, and its confirm action hides this tab, switches tabs and reloads the saved
        // accessories onto the bus, dropping the previews.
        if (targetTab == 0 || targetTab == 1 || targetTab == 2)
        {
            if(!cart.IsEmpty())
            {
                tabHandler.SetUnsavedChangesPopupParam(() =>
                {
                    HideTab();
                    tabHandler.OnTabClicked(targetTab);
                    
                    loadBus.SetBusAccessories(GameController.Instance.player.selectedBusID);

                }, null);
            }
            else
            {
                HideTab();
                tabHandler.ResetUnsavedChangesPopupParam();
            }
        }
        else
        {
            // Other targets get a partial hide: root stays active, the parent is hidden only for
            // target 5, and no toggle reset runs.
            gameObject.SetActive(false);
            tabIndicator.SetActive(false);
            
            if (targetTab == 5)//index5 is interior menu
            {
                transform.parent.gameObject.SetActive(false);
            }
           
            latestPinAccessed = null;

            EventManager.TriggerEvent(new UIEvent.OnAccessoryTabOpened(AccessoryTypes, false, false));

            if (MenuId == "InteriorSubMenu")
            {
                EventManager.TriggerEvent(new OnInteriorTabOpened(false));
            }

            EventManager.RemoveListener<MenuPin>(ShowAccessoryListView);

            tabHandler.ResetUnsavedChangesPopupParam();
        }
    }

    void InstantiateAccessoryItemListView(string playerBusID)
    {
        // Container ID lists for this bus, keyed by accessory type.
        var containerIDListByType = loadBus.ContainerIDListDictionaryByBusID[playerBusID];
        
        // Each accessory whose type this tab lists gets one view per container ID of that type;
        // for example, two containers of that type give two views.
        for (int i = 0; i < database.accessoryList.accessoryList.Count; i++)
        {
            var accessory = database.accessoryList.accessoryList[i];
            
            if (!AccessoryTypes.Contains(accessory.type))
                continue;
            
            if (containerIDListByType.TryGetValue(accessory.type, out List<string> containerIDList))
            {
                for (int j = 0; j < containerIDList.Count; j++)
                {
                    var containerID = containerIDList[j];
                    
                    GameObject go = Instantiate(accessoryItemViewPrefab, contentParent.transform, false);
                    
                    // Views stay hidden until a pin selects their container.
                    go.SetActive(false);

                    var itemView = go.GetComponent<AccessoryItemView>();
                    
                    itemView.AddListeners();
                    itemView.Set(accessory, containerID, accessory.icon, Database.GetAccessoryPrice(accessory.priceID));
                    
                    // The container is resolved once here and captured by the listener below.
                    var container = loadBus.AccessoryController.ContainerByID[containerID];

                    // accessory, container and itemView are declared inside the loop bodies, so
                    // each closure keeps its own values.
                    itemView.PurchaseToggle.onValueChanged.AddListener(isOn =>
                    {
                        PurchaseAccessory(accessory, container, itemView, isOn);
                    });

                    // The first view for a container creates its ToggleGroup, and later views for
                    // the same container join that group.
                    if (accessoryItemViewsByContainerID.TryGetValue(containerID, out List<AccessoryItemView> itemViews))
                    {
                        itemViews.Add(itemView);
                        itemView.PurchaseToggle.group = listToggleGroupByContainerID[containerID];
                    }
                    else
                    {
                        accessoryItemViewsByContainerID.Add(containerIDList[j], new List<AccessoryItemView> { itemView });

                        GameObject groupObj = new GameObject("ToggleGroup" + accessory.type);
                        groupObj.transform.SetParent(listToggleGroupParent);
                        listToggleGroupByContainerID[containerID] = groupObj.AddComponent<ToggleGroup>();
                        // Switch-off lets the player untoggle the only active item, which reaches
                        // PurchaseAccessory with isOn false.
                        listToggleGroupByContainerID[containerID].allowSwitchOff = true;
                        itemView.PurchaseToggle.group = listToggleGroupByContainerID[containerID];
                    }
                }
            }
        }
    }

    private void ResetPurchaseToggle()
    {
        foreach (var entry in accessoryItemViewsByContainerID)
        {
            foreach (var accessoryItemView in entry.Value)
            {
                accessoryItemView.PurchaseToggle.onValueChanged.RemoveAllListeners();
                accessoryItemView.TogglePurchaseButton(false);
            }
            
            AddToggleListeners(entry.Key);
        }
    }
    
    /// <summary>
    /// Re-adds one purchase listener per view of the container, looking each accessory up again by
    /// the id stored on its view.
    /// </summary>
    private void AddToggleListeners(string containerID)
    {
        var playerBusID = GameController.Instance.player.selectedBusID;
        
        if (accessoryItemViewsByContainerID.TryGetValue(containerID, out List<AccessoryItemView> itemViews))
        {
            for (int i = 0; i < itemViews.Count; i++)
            {
                // The for loop variable is shared across iterations, so without this copy every
                // closure would read the final i.
                var index = i;
                var accessory = database.accessoryList.GetAccessory(itemViews[i].associatedAccessory.id);
                
                var container = loadBus.AccessoryController.ContainerByID[containerID];
                
                itemViews[i].PurchaseToggle.onValueChanged.AddListener(isOn =>
                {
                    PurchaseAccessory(accessory, container, itemViews[index], isOn);
                });
            }
        }
    }

    /// <summary>
    /// RemoveListeners runs before each view is destroyed. Both dictionaries are emptied so the
    /// next build starts clean.
    /// </summary>
    private void DestroyItemListView()
    {
        foreach (var entry in accessoryItemViewsByContainerID)
        {
            foreach (var item in entry.Value)
            {
                item.RemoveListeners();
                Destroy(item.gameObject);
            }
        }

        foreach (var group in listToggleGroupByContainerID.Values)
        {
            Destroy(group.gameObject);
        }

        accessoryItemViewsByContainerID.Clear();
        listToggleGroupByContainerID.Clear();
    }

    // Event Receivers
    public void ShowAccessoryListView(MenuPin e)
    {
        // Shows only the views of the pin's container, hiding those the bus is incompatible with
        // or already has by default. Each remaining view is marked with its purchased and spawned
        // state.
        var player = GameController.Instance.player;
        var playerBusID = player.selectedBusID;
        Bus bus = Database.GetBus(playerBusID);

        BusAccessoryData playerAccessoryData = player.busAccessory;
        BusAccessoryModel busAccessoryModel = null;

        // With no saved accessory data, busAccessoryModel stays null and every view shows as not
        // purchased.
        if (playerAccessoryData != null)
        {
            busAccessoryModel = playerAccessoryData.GetBusAccessoryModel(playerBusID);
        }

        // Keys are copied with ToArray before the loop reads the dictionary.
        foreach (var containerID in accessoryItemViewsByContainerID.Keys.ToArray())
        {
            var itemViews = accessoryItemViewsByContainerID[containerID];

            if (containerID == e.pin.container.ID)
            {
                for (int i = 0; i < itemViews.Count; i++)
                {
                    if (!bus.IsCompatible(itemViews[i].associatedAccessory.id)) 
                    {
                        itemViews[i].gameObject.SetActive(false);
                        continue;
                    }

                    // Default check uses the purchase ID form; for example, accessory "A" on
                    // container "C1" gives "A-C1".
                    if (bus.IsDefault(itemViews[i].associatedAccessory.id + '-' + e.pin.container.ID))
                    {
                        itemViews[i].gameObject.SetActive(false);
                        continue;
                    }

                    var accessory = database.accessoryList.GetAccessory(itemViews[i].associatedAccessory.id);

                    var purchased = busAccessoryModel != null && busAccessoryModel.purchaseIDs.Contains(accessory.id + '-' + e.pin.container.ID);
                    // The view is on when the container's spawned accessory is this one.
                    var on = e.pin.container.SpawnedAccessory != null && e.pin.container.SpawnedAccessory == accessory;

                    itemViews[i].Set(on, purchased);
                    itemViews[i].gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < itemViews.Count; i++)
                {
                    itemViews[i].gameObject.SetActive(false);
                }
            }
        }

        defaultPanel.SetActive(false);
        // In ScrollRect, 1 is the top of the list, so each pin opens scrolled to the first item.
        scrollRect.verticalNormalizedPosition = 1f;
        latestPinAccessed = e;
    }

    /// <summary>
    /// Handles a toggle change. Turning on spawns the accessory, then either restores the owned
    /// install or adds a purchase to the cart. Turning off destroys it, removes the cart entry or
    /// adds a refund, and respawns the bus default. OnAccessorySelected is raised at the end in
    /// every case.
    /// </summary>
    public void PurchaseAccessory(Accessory accessory, AccessoryContainer container, AccessoryItemView itemView, bool isToggleOn)
    {
        BusAccessoryModel busAccessoryModel = null;
        BusAccessoryColor busAccessoryColor = null;
        BusAccessoryText busAccessoryText = null;
        BusStrobeColor busStrobeColor = null;

        string currentInstallID = string.Empty;

        var playerBusID = GameController.Instance.player.selectedBusID;
        BusAccessoryData playerAccessoryData = GameController.Instance.player.busAccessory;

        if (playerAccessoryData != null)
        {
            busAccessoryModel = playerAccessoryData.GetBusAccessoryModel(playerBusID);
            busAccessoryColor = playerAccessoryData.GetBusAccessoryColor(playerBusID);
            busAccessoryText = playerAccessoryData.GetBusAccessoryText(playerBusID);
            busStrobeColor = playerAccessoryData.GetBusStrobeColor(playerBusID);
        }

        if (busAccessoryModel != null)
        {
            // Purchase ID saved as installed on this container; it stays empty when the player has
            // no accessory data.
            currentInstallID = busAccessoryModel.GetPurchaseID(container.ID);
        }

        string accessoryPurchaseID = accessory.id + '-' + container.ID;

        if (isToggleOn)
        {
            container.SpawnAccessory(accessory);

            // Re-selecting the owned accessory posts CartUpdate with the installed ID through
            // RemoveAccessory. The saved custom color, text and strobe colors are then reapplied,
            // falling back to the accessory defaults.
            if (accessoryPurchaseID == currentInstallID)
            {
                RemoveAccessory(accessory, container, currentInstallID, isToggleOn);
                
                if (accessory.customizableColor)
                {
                    if (busAccessoryColor != null)
                    {
                        var customColor = busAccessoryColor.GetCustomColor(currentInstallID);
                        
                        if (customColor != null)
                            container.SetColor(customColor.color);
                        else
                            container.SetColor(accessory.defaultColor);
                    }
                    else
                    {
                        container.SetColor(accessory.defaultColor);
                    }
                }

                if (accessory.customizableText)
                {
                    if (busAccessoryText != null)
                    {
                        var customText = busAccessoryText.GetCustomText(currentInstallID);
                        
                        if (customText != null)
                            container.SetText(customText.text, customText.color);
                        else
                            container.SetText(accessory.defaultText, accessory.defaultTextColor);
                    }
                    else
                    {
                        container.SetText(accessory.defaultText, accessory.defaultTextColor);
                    }
                }

                // Read after SpawnAccessory so the strobe lookup targets the newly spawned object.
                var strobe = container.spawnedAccessoryObject.GetComponent<Strobe>();
                
                if (strobe != null)
                {
                    if (busStrobeColor != null)
                    {
                        var customColor = busStrobeColor.GetCustomColor(currentInstallID);
                        
                        if (customColor != null)
                            strobe.SetColor(customColor.color1, customColor.color2, customColor.color3);
                        else
                            strobe.SetDefaultColor();
                    }
                    else
                    {
                        strobe.SetDefaultColor();
                    }
                }
            }
            else
            {
                // Not owned: a purchase item at full price goes to the cart, and customizable
                // color and text reset to the accessory defaults.
                var cartItem = new CartItem
                {
                    id = accessoryPurchaseID,
                    purchaseType = CartItem.Type.Purchase,
                    name = accessory.name,
                    priceID = accessory.priceID,
                    price = Database.GetAccessoryPrice(accessory.priceID),
                    icon = accessory.icon
                };

                EventManager.TriggerEvent(new CartUpdate(cartItem));

                if (accessory.customizableColor)
                    container.SetColor(accessory.defaultColor);

                if (accessory.customizableText)
                    container.SetText(accessory.defaultText, accessory.defaultTextColor);
            }
        }
        else
        {
            container.DestroyAccessory(accessory);

            // Toggling off the owned accessory adds a refund item; any other accessory is removed
            // from the cart by its purchase ID.
            if (accessoryPurchaseID == currentInstallID)
            {
                RemoveAccessory(accessory, container, currentInstallID, isToggleOn);
            }
            else
            {
                EventManager.TriggerEvent(new CartUpdate(accessoryPurchaseID));
            }

            EventManager.TriggerEvent(new CosmeticQueueRemoval(container.ID));

            Bus bus = Database.GetBus(playerBusID);
            string defaultAccessoryPurchaseID = bus.GetPurchaseID(container.ID);
            
            if (!string.IsNullOrEmpty(defaultAccessoryPurchaseID))
            {
                // The part before the first '-' is the accessory id; for example, "A-C1" gives
                // "A".
                var defaultID = defaultAccessoryPurchaseID.Split('-')[0];
                var defaultAccessory = database.accessoryList.GetAccessory(defaultID);

                if (defaultAccessory != null)
                {
                    container.SpawnAccessory(defaultAccessory);
                    
                    if (defaultAccessory.customizableColor)
                        container.SetColor(defaultAccessory.defaultColor);
                    
                    if (defaultAccessory.customizableText)
                        container.SetText(defaultAccessory.defaultText, defaultAccessory.defaultTextColor);
                }
                else
                {
                    Debug.LogError("NO ACCESSORY FOUND");
                }
            }
        }

        EventManager.TriggerEvent(new OnAccessorySelected(accessory.id, container, isToggleOn));
    }

    /// <summary>
    /// Does nothing when nothing is installed. With isToggleOn it posts the installed ID alone;
    /// otherwise it adds a refund item.
    /// </summary>
    private void RemoveAccessory(Accessory accessory, AccessoryContainer container, string currentInstallID, bool isToggleOn)
    {
        if (!string.IsNullOrEmpty(currentInstallID))
        {
            if (isToggleOn)
            {
                EventManager.TriggerEvent(new CartUpdate(currentInstallID));
            }
            else
            {
                //Add Refund Item
                var id = currentInstallID.Split('-')[0];

                var purchasedAccessory = database.accessoryList.GetAccessory(id);


                var cartItem = new CartItem
                {
                    id = currentInstallID,
                    purchaseType = CartItem.Type.Refund,
                    name = purchasedAccessory.name,
                    priceID = accessory.priceID,
                    price = -(int)(database.accessoryList.accessoryPrice.refundRate * Database.GetAccessoryPrice(purchasedAccessory.priceID)),
                    icon = purchasedAccessory.icon
                };

                EventManager.TriggerEvent(new CartUpdate(cartItem));
            }
        }
    }
    
    void RefreshUI()
    {
        // Redraws the list for the last pin shown.
        ShowAccessoryListView(latestPinAccessed);
    }
}
