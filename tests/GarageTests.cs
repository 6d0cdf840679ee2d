// The garage, from the title screen: opening it (and a failed shop load), browsing and choosing a bus
// for the next drive, the tabs, fitting and buying accessories, the livery, the links; the rules these rest on.
using System;
using System.IO;
using System.Linq;
using BusSimulator.Core;
using BusSimulator.Modules;
using DeadMosquito.AndroidGoodies;
using Host;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// Expression-bodied properties are evaluated on every access, so each one reads the instances
    /// that World.Start set up for the current test rather than keeping an earlier one.
    /// </summary>
    static GameController GC => GameController.Instance;
    static LoadBusModel LoadBus => TitleScreenController.Instance.LoadBus;
    /// <summary>
    /// The explicit cast throws InvalidCastException if the title screen's garageMenu is not a
    /// GarageMenu.
    /// </summary>
    static GarageMenu Garage => (GarageMenu)TitleScreenController.Instance.garageMenu;
    /// <summary>
    /// includeInactive is true, so the Cart is found even while its object is hidden.
    /// </summary>
    static Cart Cart => Garage.GetComponentInChildren<Cart>(true);
    static string Text(string path) => Ui.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// GameObject.Find only returns active objects, so this means "present and active" rather than
    /// merely present.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;

    static GarageMenu Open()
    {
        // Returns the Garage property whether or not the click opened it, so callers assert on
        // state instead of relying on the return value.
        World.Run("frames 5", "click TitleScreen/TitleMenu/Garage", "frames 5");
        return Garage;
    }

    /// <summary>The model the garage shows (the active child of the bus display).</summary>
    static GameObject Model() =>
        LoadBus.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf && t.name != "LookAt").gameObject;

    /// <summary>
    /// sharedMaterial is read rather than material, so checking the livery never makes a
    /// per-renderer copy of the material.
    /// </summary>
    static string Livery() => Model().GetComponentInChildren<MeshRenderer>(true).sharedMaterial.mainTexture.name;

    /// <summary>
    /// Single throws if the shown model has no mounting spot with this ID or has two of them.
    /// </summary>
    static AccessoryContainer Spot(string id) => Model().GetComponentsInChildren<AccessoryContainer>(true).Single(c => c.ID == id);

    /// <summary>
    /// The null-conditional makes an empty spot read as null instead of throwing.
    /// </summary>
    static string Fitted(string spot) => Spot(spot).SpawnedAccessory?.id;

    [Fact]
    public void OpeningTheGarageLoadsTheShopAndShowsTheSavedBus()
    {
        World.Start();
        var garage = Open();
        // The shop database only holds the bus model after the garage has loaded the catalog.
        Assert.NotNull(GC.database.GetBusModel("CityBus"));
        Assert.Equal("CityBus", garage.ChooseBusMenu.SelectedBusId);
        Assert.Equal("City Bus", Text("ChooseBus/BusName"));
        // The saved bus is already the chosen one, so the Selected marker shows and the Select
        // button is hidden.
        Assert.True(Shown("TitleScreen/GarageMenu/Selected") && !Shown("TitleScreen/GarageMenu/Select"));
        // The display model, not the driven bus: nothing on it drives or answers the driving keys.
        Assert.Equal("BusModel_CityBus(Clone)", Model().name);
        Assert.Null(Model().GetComponentInChildren<BusSimulator.Vehicle.MachineController>(true));
        Assert.Equal("CityBus", Livery());
        Assert.Equal("HornBasic", Fitted("horn"));
        Assert.False(Shown("TitleUI/Loading"));

        // The stock livery outlives a clear and a new default set while it shows.
        var body = Model().GetComponentInChildren<BusTexture>(true);
        // ClearLiveryTexture is a coroutine, so it is started on the body component and given two
        // frames to run before the next calls.
        body.StartCoroutine(body.ClearLiveryTexture());
        World.Run("frames 2");
        body.RevertTexture();
        body.SetDefaultTexture(new Texture2D(2, 2));
        World.Run("frames 1");
        // Both checks are needed: a livery texture must still be held, and the mesh must still
        // show the stock "CityBus" texture rather than the 2x2 default set on the line before.
        Assert.True(body.GetLiveryTexture() != null && Livery() == "CityBus");
    }

    [Fact]
    public void AFailedShopLoadOffersRetryAndCancel()
    {
        World.Start();
        World.Run("frames 5");
        // This is a static setting shared by every test, so the finally block below resets it even
        // when an assertion fails.
        PlayFabSettings.ServerOnline = false;
        try
        {
            Open();
            Assert.Equal("Shop", Text("TitleUI/Popup/Title"));
            Assert.Equal("The catalog could not be loaded.", Text("TitleUI/Popup/Message"));
            // Cancel both closes the garage and returns to the title menu; Retry is covered next.
            World.Run("click popup_cancel", "frames 2");
            Assert.False(Garage.gameObject.activeSelf);
            Assert.True(Shown("TitleScreen/TitleMenu"));

            // The server is still offline on this second open, so the popup appears again and is
            // only answered once the catalog can load.
            Open();
            PlayFabSettings.ServerOnline = true;
            World.Run("click popup_tryagain", "frames 5");
            Assert.False(Shown("TitleUI/Popup"));
            Assert.Equal("City Bus", Text("ChooseBus/BusName"));
        }
        finally
        {
            PlayFabSettings.ServerOnline = true;
        }
    }

    [Fact]
    public void UpAndDownCycleTheBusesAndSelectSavesTheChoiceForTheNextDrive()
    {
        World.Start();
        // A mod file named Shuttle shows up in the chooser as MOD_Shuttle, so its id is the file
        // name with a "MOD_" prefix.
        ModVehicleTests.WriteBus("Shuttle");
        GameMode.FREE_MODE = new FreeMode();
        var chooser = Open().ChooseBusMenu;
        World.Run("click ChooseBus/Up", "frames 3");
        Assert.Equal("MOD_Shuttle", chooser.SelectedBusId);
        Assert.Equal("Shuttle", Text("ChooseBus/BusName"));
        Assert.Equal("MOD_Shuttle", Model().name);
        Assert.True(Shown("TitleScreen/GarageMenu/ModVehicle") && Shown("TitleScreen/GarageMenu/Select"));
        World.Run("click ChooseBus/Down", "frames 3");
        Assert.Equal("CityBus", chooser.SelectedBusId);
        // Coming back to CityBus rebuilds its model with the stock horn fitted again.
        Assert.Equal("HornBasic", Fitted("horn"));
        World.Run("click ChooseBus/Up", "frames 3", "click TitleScreen/GarageMenu/Select", "frames 2");
        Assert.Equal("MOD_Shuttle", GC.player.selectedBusID);
        // A freshly built Player reports the same id, so Select persisted the choice and did not
        // only set it in memory.
        Assert.Equal("MOD_Shuttle", new Player().selectedBusID);
        Assert.True(Shown("TitleScreen/GarageMenu/Selected"));

        // Closed while a bus loads, the overlay goes and the chooser turns again; buses set while one loads show the last.
        World.Run("click ChooseBus/Down", "click Header/Back");
        Assert.False(Shown("TitleUI/Loading"));
        Open();
        // Up is not given frames before SetBuses runs, so both requests are pending at once and
        // the assertion below expects the later one, CityBus, to win.
        World.Run("click ChooseBus/Down", "frames 3", "click ChooseBus/Up");
        chooser.SetBuses(new System.Collections.Generic.HashSet<string> { "CityBus" }, "CityBus");
        World.Run("frames 3");
        Assert.Equal(("CityBus", "BusModel_CityBus(Clone)"), (chooser.SelectedBusId, Model().name));

        // The drive uses the saved MOD_Shuttle choice rather than the chooser's last bus; a
        // NORLANIAVehicle is what a mod loaded for driving carries (see
        // AModLoadsForDrivingWithItsPartsRegistered).
        World.Run("click Header/Back", "click TitleScreen/TitleMenu/FreeMode", "click City_Harbor", "click City_Hillside",
            "click TitleScreen/MapMenu/Play", "frames 100");
        Assert.NotNull(GC.playerBus.GetComponent<NORLANIAVehicle>());
    }

    [Fact]
    public void TabsAskBeforeDroppingTheCartHideWhatModsCantUseAndTheInteriorTurnsTheCameraOff()
    {
        World.Start();
        ModVehicleTests.WriteBus("Shuttle");
        var tabs = Open().GetComponent<GarageTabs>();
        // Fitting HornDouble puts it in the cart, so switching tabs raises the confirmation popup.
        World.Run("click HornTab", "frames 1", "click Pin_horn", "frames 1", "click HornDouble-horn", "frames 1", "click BusSelectionTab", "frames 1");
        Assert.Equal("Your cart has unsaved changes. Leave this tab?", Text("TitleUI/Popup/Message"));
        // The tab does not change until the popup is answered.
        Assert.Equal("Horn", tabs.CurrentTab.name);
        // Answering yes empties the cart and puts the stock HornBasic back on the horn spot.
        World.Run("click popup_yes", "frames 2");
        Assert.Equal("BusSelection", tabs.CurrentTab.name);
        Assert.Equal("HornBasic", Fitted("horn"));
        Assert.True(Cart.IsEmpty());

        // The interior view needs the garage camera off, and any other tab turns it back on.
        var camera = LoadBus.GetComponentInParent<GarageCameraEnabler>().garageCamera;
        World.Run("click InteriorTab", "frames 1");
        Assert.False(camera.activeSelf);
        World.Run("click LiveryTab", "frames 1");
        Assert.True(camera.activeSelf);

        // Once the mod bus is selected, every tab except bus selection and livery is hidden.
        World.Run("click ChooseBus/Up", "frames 3", "click TitleScreen/GarageMenu/Select", "frames 2");
        Assert.Equal(new[] { "BusSelectionTab", "LiveryTab" },
            tabs.tabs.Where(t => t.button.gameObject.activeSelf).Select(t => t.button.name));
        // The lists rebuilt for the mod bus, which has no mounting spots, leave no toggle groups behind.
        Assert.Equal(0, Garage.transform.Find("AccessoryRoot/ToggleGroups").childCount);
    }

    [Fact]
    public void ATabWithoutASubMenuIsLeftOutAndShowTabHidesTheOpenTab()
    {
        World.Start();
        var tabs = Garage.GetComponent<GarageTabs>();
        // The link tab has a button but no subMenu, which is the case this test covers.
        var link = new GarageTabs.Tab { button = new GameObject("LinkTab").AddComponent<Button>() };
        // Inserts the link tab at index 1, between the first tab and all the rest.
        tabs.tabs = tabs.tabs.Take(1).Append(link).Concat(tabs.tabs.Skip(1)).ToArray();
        // Tabs without a subMenu are filtered out first, so looking up by name never dereferences
        // the link tab's null subMenu.
        GarageSubMenu Tab(string name) => tabs.tabs.Single(t => t.subMenu != null && t.subMenu.name == name).subMenu;
        Open();
        World.Run("click HornTab", "frames 1");
        Assert.Equal("Horn", tabs.CurrentTab.name);
        // ShowTab is called directly rather than by a click, and it must hide the Horn tab that is
        // open.
        tabs.ShowTab(Tab("Strobe"));
        Assert.Equal("Strobe", tabs.CurrentTab.name);
        Assert.False(Tab("Horn").gameObject.activeSelf);
        // Back closes the garage and hides the tab that was open.
        World.Run("click Header/Back", "frames 2");
        Assert.False(Tab("Strobe").gameObject.activeSelf);
    }

    [Fact]
    public void AToggledAccessoryIsFittedAndPutInTheCartAndCheckoutBuysItOnceAndKeepsIt()
    {
        World.Start();
        Open();
        int updates = 0;
        // Counts CartUpdate events; the listener is removed before the asserts, so exactly one
        // event must have come from the whole toggle sequence.
        EventManager.DelegateEvent<UIEvent.CartUpdate> count = e => updates++;
        EventManager.AddListener(count);
        World.Run("click StrobeTab", "frames 1", "click Pin_roof", "frames 1", "click StrobeBar-roof", "frames 1");
        EventManager.RemoveListener(count);
        Assert.Equal(1, updates);
        Assert.Equal("StrobeBar", Fitted("roof"));
        Assert.Equal(25000, Cart.GetTotal());
        Assert.Equal("In cart", Text("StrobeBar-roof/InCart"));
        World.Run("click Cart/Checkout", "frames 2");
        Assert.True(Cart.IsEmpty());
        // Cash drops by the 25000 price, so it started at 150000.
        Assert.Equal(125000, GC.player.cash);
        // Purchases are recorded per bus as item id and spot joined by a hyphen.
        Assert.Equal(new[] { "StrobeBar-roof" }, GC.player.busAccessory.GetBusAccessoryModel("CityBus").purchaseIDs);
        Assert.Contains(GC.player.inventory, i => i.ItemId == "StrobeBar");

        World.Run("click Header/Back", "frames 2");
        Open();
        // After closing and reopening, the bought strobe is rebuilt on the roof from the saved
        // purchase.
        Assert.Equal("StrobeBar", Fitted("roof"));

        // Taken off again, the owned strobe is sold back at the refund rate on checkout.
        World.Run("click StrobeTab", "frames 1", "click Pin_roof", "frames 1", "click StrobeBar-roof", "frames 1", "click Cart/Checkout", "frames 2");
        Assert.True(Cart.IsEmpty());
        // 137500 − 125000 = 12500, half of the 25000 price, which is the refund for taking off an
        // owned strobe.
        Assert.Equal(137500, GC.player.cash);
        Assert.Null(Fitted("roof"));
        Assert.Empty(GC.player.busAccessory.GetBusAccessoryModel("CityBus").purchaseIDs);
    }

    [Fact]
    public void CustomColoursTextsAndStrobeColoursApplyAndAnOwnedOneTakenOffIsARefund()
    {
        World.Start();
        var red = new Color(0.8f, 0.1f, 0.1f);
        // A fresh BusAccessoryData holds only the ownership and customisations added below.
        GC.player.busAccessory = new BusAccessoryData();
        var data = GC.player.busAccessory;
        // Owning these ids is what makes the garage spawn them when it opens.
        data.busAccessoryModels.Add(new BusAccessoryModel { busID = "CityBus", purchaseIDs = { "StrobeBar-roof", "DestinationSign-sign", "SeatCover-dash" } });
        data.busAccessoryColors.Add(new BusAccessoryColor { busID = "CityBus", customColors = { new BusAccessoryColor.CustomColor { purchaseID = "SeatCover-dash", color = red } } });
        data.busAccessoryTexts.Add(new BusAccessoryText { busID = "CityBus", customTexts = { new BusAccessoryText.CustomText { purchaseID = "DestinationSign-sign", text = "KOTA", color = Color.green } } });
        data.busStrobeColors.Add(new BusStrobeColor { busID = "CityBus", customColors = { new BusStrobeColor.CustomColor { purchaseID = "StrobeBar-roof", color1 = Color.yellow, color2 = Color.cyan, color3 = Color.magenta } } });
        Open();
        Assert.Equal(red, Spot("dash").spawnedAccessoryObject.GetComponent<MeshRenderer>().sharedMaterial.color);
        var sign = Spot("sign").spawnedAccessoryObject.GetComponentInChildren<TMPro.TMP_Text>();
        Assert.Equal(("KOTA", Color.green), (sign.text, sign.color));
        // The strobe has four lights; the expected list gives the fourth light color1 again after
        // the three saved colours.
        Color[] lamps = { Color.yellow, Color.cyan, Color.magenta, Color.yellow };
        Assert.Equal(lamps, Spot("roof").spawnedAccessoryObject.GetComponent<Strobe>().lights.Select(l => l.color));

        // Taking the owned strobe off puts its refund in the cart; fitting it again takes the refund out and its colours come back.
        World.Run("click StrobeTab", "frames 1", "click Pin_roof", "frames 1");
        Assert.Equal("Owned", Text("StrobeBar-roof/Owned"));
        World.Run("click StrobeBar-roof", "frames 1");
        Assert.Null(Fitted("roof"));
        // A negative total is a refund: −12500, the same half of the 25000 price seen at checkout
        // above.
        Assert.Equal(-12500, Cart.GetTotal());
        World.Run("click StrobeBar-roof", "frames 1");
        // Fitting the owned strobe again cancels the refund, leaving the cart empty rather than
        // showing a purchase.
        Assert.True(Cart.IsEmpty());
        Assert.Equal(lamps, Spot("roof").spawnedAccessoryObject.GetComponent<Strobe>().lights.Select(l => l.color));
    }

    [Fact]
    public void OnlyCompatibleAccessoriesThatAreNotTheBusDefaultAreOffered()
    {
        World.Start();
        // Coach must be in the inventory to be a bus the player can select.
        GC.player.inventory.Add(new PlayFab.ClientModels.ItemInstance { ItemId = "Coach" });
        GC.player.selectedBusID = "Coach";
        Open();
        World.Run("click HornTab", "frames 1", "click Pin_horn", "frames 1");
        var horns = Garage.GetComponentsInChildren<BusSimulator.GarageMode.AccessoryItemView>().Select(v => v.name);
        // Exactly one horn passes the compatibility and default filters for Coach, and the roof
        // spot offers nothing at all.
        Assert.Equal(new[] { "HornBasic-horn" }, horns);
        World.Run("click StrobeTab", "frames 1", "click Pin_roof", "frames 1");
        Assert.Empty(Garage.GetComponentsInChildren<BusSimulator.GarageMode.AccessoryItemView>());
    }

    [Fact]
    public void ClosingTheGarageWhileBrowsingAModKeepsTheAccessoryListsOnTheSelectedBus()
    {
        World.Start();
        ModVehicleTests.WriteBus("Shuttle");
        Open();
        // The chooser browses to the mod with Up but Select is never clicked before Back, so the
        // saved bus stays CityBus.
        World.Run("click HornTab", "frames 1", "click BusSelectionTab", "frames 1", "click ChooseBus/Up", "frames 3", "click Header/Back", "frames 2");
        Open();
        // The horn list still belongs to CityBus, so HornDouble fits there and adds its 15000
        // price to the cart.
        World.Run("click HornTab", "frames 1", "click Pin_horn", "frames 1", "click HornDouble-horn", "frames 1");
        Assert.Equal("HornDouble", Fitted("horn"));
        Assert.Equal(15000, Cart.GetTotal());
    }

    [Fact]
    public void APickedImageBecomesTheLiveryAndTheStockOneComesBackWhenItIsGone()
    {
        // World.Start returns a root directory, and the fake device storage is placed under it.
        string storage = Path.Combine(World.Start(), "storage");
        string picked = Path.Combine(storage, "Pictures", "mine.png"), browsed = Path.Combine(storage, "Download", "other.jpg");
        Directory.CreateDirectory(Path.GetDirectoryName(picked));
        Directory.CreateDirectory(Path.GetDirectoryName(browsed));
        File.WriteAllBytes(picked, new byte[] { 1, 2, 3 });
        File.WriteAllBytes(browsed, new byte[] { 4, 5, 6 });
        // This is the path the device-gallery pick hands back, so the livery below takes this
        // file's name.
        AGGallery.PickedImagePath = picked;
        Open();
        World.Run("click LiveryTab", "frames 1", "click Livery/Browse", "frames 1", "click popup_devicegallery", "frames 1");
        Assert.Equal("mine.png", Livery());
        Assert.Equal("mine.png", GC.CurrentActiveTexture.name);

        World.Run("click Livery/Browse", "frames 1", "click popup_bussidfilemanager", "frames 1");
        // The bus display is hidden while the file manager is open and shown again once a file is
        // chosen.
        Assert.False(LoadBus.gameObject.activeSelf);
        World.Run("click Shortcuts/Download", "click other.jpg", "frames 2");
        Assert.True(LoadBus.gameObject.activeSelf);
        Assert.Equal("other.jpg", Livery());
        // A freshly built Player reads back the browsed file as CityBus's saved livery path.
        Assert.Equal(browsed, new Player().settings.customLivery.GetLivery("CityBus").liveryFile);

        // With the saved livery file deleted, reopening the garage must fall back to the stock
        // texture and must not leave the loading overlay up.
        File.Delete(browsed);
        World.Run("click Header/Back", "frames 2");
        Open();
        Assert.Equal("CityBus", Livery());
        Assert.False(Shown("TitleUI/Loading"));
    }

    [Fact]
    public void TheLinkButtonsOpenTheirAddresses()
    {
        World.Start();
        Open();
        var output = new StringWriter();
        var console = Console.Out;
        // Link clicks are checked through console output; the finally block restores the real
        // writer even if the click throws.
        Console.SetOut(output);
        try
        {
            World.Run("click LiveryTab", "frames 1", "click Livery/Template");
        }
        finally
        {
            Console.SetOut(console);
        }
        // Exactly one OpenURL line is expected from the template click.
        Assert.Equal(new[] { "OpenURL https://example.com/bus/livery-template" },
            output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("OpenURL")));
    }
}
