/*
 * Drives the garage screen. On each enable it reloads the shop, then fills ChooseBusMenu with the
 * buses the player owns and preselects the saved bus. The Select button saves the browsed bus
 * through BackendEvent.SetPlayerBus; on success it updates player data, livery, horn and UI, then
 * notifies onBusSet. SetUIByBusID runs on every bus change in the chooser and on a successful
 * save. Shop load errors offer a retry or close the menu.
 */
using BusSimulator.Core;
using BusSimulator.Menu;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BusSimulator.Shop;
using UnityEngine.UI;
using PlayFab.ClientModels;

public class GarageMenu : MenuController {
    private Database _database;

    public ChooseBus ChooseBusMenu;

    [SerializeField] private Button _SelectButton;
    [SerializeField] private Button _SelectedButton;
    [SerializeField] private CanvasGroup _TabButtons;

    [SerializeField] private GameObject _ModVehicleLabel;

    public Action<string> onBusSet;

    List<ShopBusModel> _busModels = new List<ShopBusModel>();

    private void Start() {
        // Each bus change in the chooser refreshes the buttons and tab bar for that id.
        ChooseBusMenu.OnBusChanged += SetUIByBusID;
    }

    private void Awake() {
        // Cached in Awake, which runs before OnEnable, so LoadShopDatabase can use it.
        _database = GameController.Instance.database;

        _SelectButton.onClick.AddListener(SelectButton_OnClick);
    }

    private void OnEnable() {
        print("::: Garage menu open");
        _ModVehicleLabel.SetActive(false);

        // The shop is reloaded every time the menu is enabled.
        LoadShopDatabase();
    }

    private void LoadShopDatabase() { 
        // DisplayBus runs after loading; the catalog and store completion handlers do nothing, and
        // the error handlers show retry popups.
        _database.LoadShop(
            delegate () {
                DisplayBus();
            },
            OnCompleteLoadCatalogItem, OnErrorLoadCatalogItem,
            OnCompleteLoadStoreItem, OnErrorLoadStoreItem
        );
    }

    private void DisplayBus() {
        string selectedBusId = GameController.Instance.player.selectedBusID;

        print("::: DisplayBus: " + selectedBusId);

        Bus bus = Database.GetBus(selectedBusId);

        List<ItemInstance> playerInventory = GameController.Instance.player.inventory;
        // Owned bus ids come from the inventory's item ids and are put in a set.
        HashSet<string> ownedBuses = Util.ToHashSet(playerInventory.Select(i => i.ItemId));

        ShopBusModel builtinBusModel = _database.GetBusModel(selectedBusId);
        var isModVehicleId = ModSystem.IsModVehicleId(selectedBusId);
        
        // A built-in model uses its BusId, a mod id is used as is, and anything else falls back to
        // the first owned item, where First() throws if the inventory is empty.
        if(builtinBusModel != null) {
            print("::: Show current BUILTIN selected bus");
            ChooseBusMenu.SetBuses(ownedBuses, builtinBusModel.BusId);
        } else if(isModVehicleId) {
            print("::: Show current MOD selected bus");
            ChooseBusMenu.SetBuses(ownedBuses, selectedBusId);
        } else {
            ChooseBusMenu.SetBuses(ownedBuses, ownedBuses.First());
        }
    }

    /// <summary>
    /// Each link is looked up by key in Database and opened with Application.OpenURL.
    /// </summary>
    public void OpenDownloadLivery() {
        Application.OpenURL(Database.GetExternalLink("LiveryTemplate").BrowserLink);
    }
    public void OpenEditLiveryTutorial() {
        Application.OpenURL(Database.GetExternalLink("EditLiveryTutorial").BrowserLink);
    }
    public void OpenDownloadTeloletMaker() {
        Application.OpenURL(Database.GetExternalLink("TeloletMaker").BrowserLink);
    }

    private void SelectButton_OnClick() {
        SaveCurrentBus();
    }

    private void OnCompleteLoadStoreItem(List<StoreItem> storeItems) { }
    private void OnErrorLoadStoreItem(string error) {
        // The overlay is hidden before the popup; Try again reruns LoadShopDatabase and Cancel
        // closes the menu through Finish.
        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
        EventManager.TriggerEvent(new UIEvent.ShowPopup {
            mode = PopupMode.Error,
            title = "popuptitle_shop",
            message = "popup_loadshop_error",
            actions = new List<PopupAction>() {
                new PopupAction {
                    text = "popup_tryagain",
                    function = LoadShopDatabase,
                    isAutoCloseOnCLick = true
                }, new PopupAction {
                    text = "popup_cancel",
                    function = CloseShop,
                    isAutoCloseOnCLick = true
                }
            }
        });
    }

    private void OnCompleteLoadCatalogItem(Database.ShopCatalogResult result, List<CatalogItem> catalogItemArr) { }
    private void OnErrorLoadCatalogItem(string error) {
        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
        EventManager.TriggerEvent(new UIEvent.ShowPopup {
            mode = PopupMode.Error,
            title = "popuptitle_shop",
            message = "popup_loadcatalog_error",
            actions = new List<PopupAction>() {
                new PopupAction {
                    text = "popup_tryagain",
                    function = LoadShopDatabase,
                    isAutoCloseOnCLick = true
                }, new PopupAction {
                    text = "popup_cancel",
                    function = CloseShop,
                    isAutoCloseOnCLick = true
                }
            }
        });
    }

    void CloseShop() {
        Finish();
    }

    void SaveCurrentBus() {
        // The overlay stays up until the horn has loaded or the save fails.
        EventManager.TriggerEvent(new UIEvent.ShowLoading("savebus_title"));

        // The id is captured before the backend call, so the callbacks use it even if the chooser
        // changes meanwhile.
        string busId = ChooseBusMenu.SelectedBusId;
        EventManager.TriggerEvent(new BackendEvent.SetPlayerBus(busId, delegate () {
            // Local player data changes only after the backend confirms.
            GameController.Instance.player.selectedBusID = busId;
            GameController.Instance.player.SaveToPlayerPref();

            ChooseBusMenu.BusGarage.SetActiveLivery(busId);
            // The UI update waits until the horn has loaded.
            ChooseBusMenu.BusGarage.LoadPlayerHorn(delegate () {
                EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                // Passing the saved id makes SetUIByBusID take its selected branch.
                SetUIByBusID(GameController.Instance.player.selectedBusID);
                Debug.Log("Bus changed");
                PlayerPrefs.SetInt("liveryChanged", 1);
                if(onBusSet != null) {
                    onBusSet(GameController.Instance.player.selectedBusID);
                }
            });
        }, delegate () {
            // On failure the local selection is left unchanged.
            EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
            EventManager.TriggerEvent(new UIEvent.ShowPopup {
                mode = PopupMode.Error,
                title = "savebus_title",
                message = "savebus_error",
                actions = new List<PopupAction>() {
                    new PopupAction {
                        text = "popup_yes",
                        isAutoCloseOnCLick = true
                    }
                }
            });
        }));
    }

    /// <summary>
    /// A match with the saved bus shows Selected, enables the tab bar and filters tabs for mod
    /// vehicles; otherwise it shows Select and hides the tab bar with alpha 0, making it
    /// non-interactive.
    /// </summary>
    private void SetUIByBusID(string selectedBusId) {
        var isModVehicleId = ModSystem.IsModVehicleId(selectedBusId);
        
        if (GameController.Instance.player.selectedBusID == selectedBusId) {
            _SelectButton.gameObject.SetActive(false);
            _SelectedButton.gameObject.SetActive(true);
            _TabButtons.interactable = true;
            _TabButtons.alpha = 1f;
            // Requires a GarageTabs component on the same GameObject.
            var tabs = GetComponent<GarageTabs>();
            tabs.UpdateModVehicleUsageVisibility(isModVehicleId);
            
            _ModVehicleLabel.SetActive(isModVehicleId);
        } else {
            _SelectButton.gameObject.SetActive(true);
            _SelectedButton.gameObject.SetActive(false);
            _TabButtons.interactable = false;
            _TabButtons.alpha = 0f;
            _ModVehicleLabel.SetActive(isModVehicleId);
        }
    }

    public override void Show() {
        // The navigator is set to Back before activation, and activation then runs OnEnable's shop
        // reload.
        Holder.SetupNavigator(MenusHolder.NavigatorType.Back);
        this.gameObject.SetActive(true);
    }

    public override void Hide() {
        this.gameObject.SetActive(false);
    }
}
