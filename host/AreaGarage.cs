// The garage in the start program: the garage menu under the title screen of scene Main (bus chooser, tabs, the
// livery tab, the accessory tabs with their cart) and the in-game file browser; the bus display that
// TitleScreenController.LoadBus names, with the garage camera; the stock buses' display models (Bus.prefab,
// "BusModel/<id>"), the accessory prefabs and the stock liveries the garage loads; and the mounting spots
// (AddAccessorySpots) that the display models and the stock bus prefabs carry.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using BusSimulator.GarageMode;
using BusSimulator.Menu;
using DeadMosquito.AndroidGoodies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The accessory types (Accessory.type, AccessoryContainer.type, AccessorySubMenu.AccessoryTypes).</summary>
        public const int AccessoryHorn = 0, AccessoryStrobe = 1, AccessorySign = 2, AccessoryInterior = 3;

        /// <summary>The stock buses whose display model (Bus.prefab, "BusModel/&lt;id&gt;") and stock livery (Bus.defaultLivery,
        /// "Livery/&lt;id&gt;") are registered here.</summary>
        public static readonly string[] GarageLiveryBuses = { "CityBus", "Coach" };

        static partial void RegisterGarage()
        {
            // The device gallery's pick (the native picker stand-in): the image path of BUS_PICK_FILE.
            AGGallery.PickedImagePath = Environment.GetEnvironmentVariable("BUS_PICK_FILE");

            Engine.RegisterPrefab("Accessory/HornBasic", () => HornPrefab("HornBasic", 1f));
            Engine.RegisterPrefab("Accessory/HornDouble", () => HornPrefab("HornDouble", 2f));
            Engine.RegisterPrefab("Accessory/StrobeBar", StrobePrefab);
            Engine.RegisterPrefab("Accessory/DestinationSign", SignPrefab);
            Engine.RegisterPrefab("Accessory/SeatCover", SeatCoverPrefab);
            foreach (string bus in GarageLiveryBuses)
            {
                string id = bus;
                Engine.RegisterAsset("Livery/" + id, () => new Texture2D(4, 4));
                Engine.RegisterPrefab("BusModel/" + id, () => BusModelPrefab(id));
            }
        }

        /// <summary>
        /// The display model of a stock bus (what LoadBusModel shows in the garage): the body with the livery and glass
        /// materials BusTexture swaps, and the mounting spots; nothing that drives, lights or sounds.
        /// </summary>
        static GameObject BusModelPrefab(string id)
        {
            var root = new GameObject("BusModel_" + id);
            LiveryBody(root);
            AddAccessorySpots(root);
            return root;
        }

        static partial void AddGarageMenu(GameObject titleScreen, ref MenuController garageMenu)
        {
            garageMenu = BuildGarage(titleScreen);
        }

        static partial void AddLoadBus(TitleScreenController title)
        {
            title.LoadBus = BuildGarageStage();
        }

        /// <summary>
        /// What `show` tells of the garage while its bus display is up: the shown model and its livery, the garage
        /// camera, what each mounting spot holds (colour, text, strobe colours) and the player's horn.
        /// </summary>
        public static void ShowGarage(StringBuilder sb)
        {
            var title = TitleScreenController.Instance;
            if (title == null || title.LoadBus == null || !title.LoadBus.gameObject.activeInHierarchy) return;
            Transform model = null;
            foreach (Transform t in title.LoadBus.transform)
                if (t.gameObject.activeSelf && t.name != "LookAt") model = t;
            if (model == null) return;
            var inv = CultureInfo.InvariantCulture;
            Func<Color, string> rgb = c => string.Format(inv, "({0:0.##} {1:0.##} {2:0.##})", c.r, c.g, c.b);
            var body = model.GetComponentInChildren<MeshRenderer>(true);
            var livery = body != null && body.sharedMaterial != null ? body.sharedMaterial.mainTexture : null;
            var camera = title.LoadBus.GetComponentInParent<GarageCameraEnabler>();
            sb.Append("garage: model " + model.name + ", livery " + (livery != null ? livery.name : "none")
                + ", camera " + (camera != null && camera.garageCamera.activeSelf ? "on" : "off"));
            foreach (var container in model.GetComponentsInChildren<AccessoryContainer>(true))
            {
                sb.Append("; " + container.ID + ": ");
                var fitted = container.spawnedAccessoryObject;
                if (fitted == null) { sb.Append("-"); continue; }
                sb.Append(fitted.name);
                var renderer = fitted.GetComponentInChildren<MeshRenderer>(true);
                if (renderer != null && renderer.sharedMaterial != null) sb.Append(" " + rgb(renderer.sharedMaterial.color));
                var text = fitted.GetComponentInChildren<TMP_Text>(true);
                if (text != null) sb.Append(" '" + text.text + "' " + rgb(text.color));
                var strobe = fitted.GetComponent<Strobe>();
                if (strobe != null) sb.Append(" lamps " + string.Join(" ", Array.ConvertAll(strobe.lights, l => rgb(l.color))));
            }
            var horn = GameController.Instance != null ? GameController.Instance.PlayerAudio.horn : null;
            sb.AppendLine("; player's horn " + (horn != null ? horn.name : "none"));
        }

        // ---- the bus's mounting spots -----------------------------------------------------------

        /// <summary>
        /// The mounting spots of a stock bus (for its prefab "Bus/&lt;id&gt;"): a VehicleAccessoryController on the
        /// bus and one AccessoryContainer a spot, each with its pin (named "Pin_&lt;spot&gt;", labelled with the spot).
        /// </summary>
        public static void AddAccessorySpots(GameObject bus)
        {
            bus.AddComponent<VehicleAccessoryController>();
            AccessorySpot(bus, "horn", AccessoryHorn, new Vector3(0f, 1f, 5.5f));
            AccessorySpot(bus, "roof", AccessoryStrobe, new Vector3(0f, 3.3f, 4f));
            AccessorySpot(bus, "sign", AccessorySign, new Vector3(0f, 2.8f, 5.6f));
            AccessorySpot(bus, "dash", AccessoryInterior, new Vector3(0f, 1.4f, 4.8f));
        }

        static void AccessorySpot(GameObject bus, string id, int type, Vector3 position)
        {
            var container = Child<AccessoryContainer>(bus, "Accessory_" + id, position);
            container.ID = id;
            container.type = type;
            var pin = Child<AccessoryPin>(container.gameObject, "Pin_" + id, new Vector3(0f, 0.5f, 0f));
            pin.container = container;
            Child<Text>(pin.gameObject, "Label").text = id;
        }

        // ---- accessory prefabs ------------------------------------------------------------------

        static GameObject HornPrefab(string id, float length)
        {
            var g = new GameObject(id);
            g.AddComponent<AudioSource>().clip = new AudioClip(id, length);
            return g;
        }

        static GameObject StrobePrefab()
        {
            var g = new GameObject("StrobeBar");
            AccessoryRenderer(g);
            var strobe = g.AddComponent<Strobe>();
            strobe.lights = new Light[4];
            for (int i = 0; i < strobe.lights.Length; i++)
                strobe.lights[i] = Child<Light>(g, "Lamp" + i, new Vector3(-0.6f + 0.4f * i, 0.1f, 0f));
            strobe.SetDefaultColor();
            return g;
        }

        static GameObject SignPrefab()
        {
            var g = new GameObject("DestinationSign");
            AccessoryRenderer(g);
            Child<TextMeshPro>(g, "Text", new Vector3(0f, 0f, 0.05f));
            return g;
        }

        static GameObject SeatCoverPrefab()
        {
            var g = new GameObject("SeatCover");
            AccessoryRenderer(g);
            return g;
        }

        static void AccessoryRenderer(GameObject g)
        {
            g.AddComponent<MeshFilter>();
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        }

        // ---- the bus display --------------------------------------------------------------------

        /// <summary>
        /// The garage stage: the bus display (LoadBusModel; its models are its children), the garage camera that
        /// turns it (CameraPanRotation, the main camera of scene Main) and the GarageCameraEnabler that turns the
        /// camera off while the interior tab is open.
        /// </summary>
        public static LoadBusModel BuildGarageStage()
        {
            var stage = new GameObject("GarageStage");
            var loadBus = Child<LoadBusModel>(stage, "LoadBus");
            var lookAt = Child(loadBus.gameObject, "LookAt", new Vector3(0f, 1.5f, 0f));

            var cameraObject = Child(stage, "GarageCamera", new Vector3(7f, 2f, -9f));
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            var pan = cameraObject.AddComponent<CameraPanRotation>();
            pan.lookAt = lookAt.transform;
            pan.rotatingObject = loadBus.gameObject;

            stage.AddComponent<GarageCameraEnabler>().garageCamera = cameraObject;
            return loadBus;
        }

        // ---- the garage menu --------------------------------------------------------------------

        /// <summary>
        /// The garage menu under the title screen, hidden until the title menu opens it: the bus chooser (Up, Down,
        /// the bus's name), Select / Selected and the mod label, the tab buttons (Bus, Livery, Horn, Strobe, Sign,
        /// Interior) and their sub-menus, the cart of the accessory tabs, and the in-game file browser.
        /// </summary>
        public static GarageMenu BuildGarage(GameObject parent)
        {
            var root = Child(parent, "GarageMenu");
            root.SetActive(false);
            var garage = root.AddComponent<GarageMenu>();
            garage.MenuId = "Garage";
            var tabs = root.AddComponent<GarageTabs>();

            MainText(root, "Title", "garage_title");

            // The bus chooser stays shown on every tab.
            var chooser = Child<ChooseBus>(root, "ChooseBus");
            garage.ChooseBusMenu = chooser;
            chooser.BusIdText = Child<Text>(chooser.gameObject, "BusName");
            var up = MainButton(chooser.gameObject, "Up", null, ">");
            var down = MainButton(chooser.gameObject, "Down", null, "<");
            up.onClick.AddListener(chooser.Up);
            down.onClick.AddListener(chooser.Down);
            chooser.ChooseBusButtons = new[] { up.gameObject, down.gameObject };

            SetField(garage, "_SelectButton", MainButton(root, "Select", "garage_select"));
            var selected = MainButton(root, "Selected", "garage_selected");
            selected.interactable = false;
            SetField(garage, "_SelectedButton", selected);
            var modLabel = MainText(root, "ModVehicle", "garage_modvehicle").gameObject;
            SetField(garage, "_ModVehicleLabel", modLabel);

            var tabButtons = Child(root, "Tabs");
            SetField(garage, "_TabButtons", tabButtons.AddComponent<CanvasGroup>());

            var fileBrowser = BuildFileBrowser(parent);

            // The accessory tabs' shared part: the cart and the toggle groups of the lists.
            var accessoryRoot = Child(root, "AccessoryRoot");
            accessoryRoot.SetActive(false);
            var cart = Child<Cart>(accessoryRoot, "Cart");
            cart.totalText = Child<Text>(cart.gameObject, "Total");
            cart.countText = Child<Text>(cart.gameObject, "Count");
            cart.checkoutButton = MainButton(cart.gameObject, "Checkout", "garage_checkout");
            var toggleGroups = Child(accessoryRoot, "ToggleGroups").transform;

            var busTab = GarageSubMenuObject<BusSelectionSubMenu>(root, "BusSelection", tabs, cart);
            MainText(busTab.gameObject, "Hint", "garage_choosebus");

            var liveryTab = GarageSubMenuObject<LiverySubMenu>(root, "Livery", tabs, cart);
            MainButton(liveryTab.gameObject, "Browse", "garage_browselivery").onClick.AddListener(liveryTab.ShowFilePickerOptions);
            MainButton(liveryTab.gameObject, "Template", "garage_liverytemplate").onClick.AddListener(garage.OpenDownloadLivery);
            MainButton(liveryTab.gameObject, "Tutorial", "garage_liverytutorial").onClick.AddListener(garage.OpenEditLiveryTutorial);
            liveryTab.fileBrowserFilters = new[]
            {
                new FileBrowser_UI.Filter { name = "Images", extensions = new[] { "png", "jpg", "jpeg" } }
            };
            liveryTab.specialFolders = fileBrowser.specialFolders;
            liveryTab.appBasedFolder = fileBrowser.appFolders;

            var accessories = Child(root, "Accessories");
            var hornTab = AccessoryTab(accessories, "Horn", new[] { AccessoryHorn }, garage, tabs, cart, accessoryRoot, toggleGroups);
            MainButton(hornTab.gameObject, "HornMaker", "garage_hornmaker").onClick.AddListener(garage.OpenDownloadTeloletMaker);
            var strobeTab = AccessoryTab(accessories, "Strobe", new[] { AccessoryStrobe }, garage, tabs, cart, accessoryRoot, toggleGroups);
            var signTab = AccessoryTab(accessories, "Sign", new[] { AccessorySign }, garage, tabs, cart, accessoryRoot, toggleGroups);
            var interiorPanel = Child(root, "InteriorPanel");
            var interiorTab = AccessoryTab(interiorPanel, "Interior", new[] { AccessoryInterior }, garage, tabs, cart, accessoryRoot, toggleGroups);
            interiorTab.MenuId = "InteriorSubMenu";

            // Tab order as the sub-menus expect it: 0-2 leave the accessory tabs, 5 is the interior.
            GarageSubMenu[] subMenus = { busTab, liveryTab, hornTab, strobeTab, signTab, interiorTab };
            string[] labels = { "garage_tab_bus", "garage_tab_livery", "garage_tab_horn", "garage_tab_strobe", "garage_tab_sign", "garage_tab_interior" };
            bool[] modUse = { true, true, false, false, false, false };
            tabs.tabs = new GarageTabs.Tab[subMenus.Length];
            for (int i = 0; i < subMenus.Length; i++)
            {
                var button = MainButton(tabButtons, subMenus[i].name + "Tab", labels[i]);
                var indicator = Child(button.gameObject, "Indicator");
                indicator.SetActive(false);
                subMenus[i].tabIndicator = indicator;
                tabs.tabs[i] = new GarageTabs.Tab { button = button, subMenu = subMenus[i], usedInModVehicle = modUse[i] };
            }

            return garage;
        }

        /// <summary>A garage tab's sub-menu, hidden until its tab shows it.</summary>
        static T GarageSubMenuObject<T>(GameObject parent, string name, GarageTabs tabs, Cart cart) where T : GarageSubMenu
        {
            var g = Child(parent, name);
            g.SetActive(false);
            var subMenu = g.AddComponent<T>();
            subMenu.MenuId = name + "SubMenu";
            subMenu.tabHandler = tabs;
            subMenu.cart = cart;
            subMenu.fileBrowserFilters = new FileBrowser_UI.Filter[0];
            subMenu.specialFolders = new GameObject[0];
            subMenu.appBasedFolder = new AppBasedFolder[0];
            return subMenu;
        }

        /// <summary>
        /// An accessory tab: its hint (shown until a pin is pressed) and its list (one AccessoryItemView a row).
        /// </summary>
        static AccessorySubMenu AccessoryTab(GameObject parent, string name, int[] types, GarageMenu garage, GarageTabs tabs,
            Cart cart, GameObject accessoryRoot, Transform toggleGroups)
        {
            var tab = GarageSubMenuObject<AccessorySubMenu>(parent, name, tabs, cart);
            tab.AccessoryTypes = types;
            tab.garageMenu = garage;
            tab.root = accessoryRoot;
            tab.listToggleGroupParent = toggleGroups;
            tab.defaultPanel = MainText(tab.gameObject, "Hint", "garage_choosepin").gameObject;
            tab.scrollRect = Child<ScrollRect>(tab.gameObject, "List");
            tab.contentParent = Child(tab.scrollRect.gameObject, "Content");
            tab.accessoryItemViewPrefab = Engine.BuildPrefab(AccessoryItemViewPrefab);
            return tab;
        }

        /// <summary>One row of an accessory list: the toggle that fits it, name, icon, price, owned and in-cart labels.</summary>
        static GameObject AccessoryItemViewPrefab()
        {
            var g = new GameObject("AccessoryItem");
            var view = g.AddComponent<AccessoryItemView>();
            view.PurchaseToggle = g.AddComponent<Toggle>();
            view.nameText = Child<Text>(g, "Name");
            view.priceText = Child<Text>(g, "Price");
            view.iconImage = Child<Image>(g, "Icon");
            view.purchasedLabel = MainText(g, "Owned", "garage_owned").gameObject;
            view.purchasedLabel.SetActive(false);
            view.inCartLabel = MainText(g, "InCart", "garage_incart").gameObject;
            view.inCartLabel.SetActive(false);
            return g;
        }

        class GarageFileBrowser
        {
            public GameObject[] specialFolders;
            public AppBasedFolder[] appFolders;
        }

        /// <summary>
        /// The in-game file browser (FileBrowser_UI) with its shortcut folders: Pictures and Download of the storage
        /// folder, and the WhatsApp folder (shown when that app is installed). Shortcuts show while browsing.
        /// </summary>
        static GarageFileBrowser BuildFileBrowser(GameObject parent)
        {
            var g = Child(parent, "FileBrowser");
            var browser = g.AddComponent<FileBrowser_UI>();
            browser.window = Child(g, "Window");
            browser.pathText = Child<Text>(browser.window, "Path");
            var shortcuts = Child(browser.window, "Shortcuts");
            browser.entryParent = Child(browser.window, "Entries").transform;

            var result = new GarageFileBrowser
            {
                specialFolders = new[] { FolderShortcut(shortcuts, "Pictures"), FolderShortcut(shortcuts, "Download") },
                appFolders = new[] { new AppBasedFolder { name = "WhatsApp", folder = FolderShortcut(shortcuts, "WhatsApp") } }
            };
            return result;
        }

        static GameObject FolderShortcut(GameObject parent, string folder)
        {
            var button = MainButton(parent, folder, null, folder);
            button.gameObject.AddComponent<BUSSID_SpecialFolderButton>().customPath =
                Path.Combine(AGEnvironment.ExternalStorageDirectoryPath, folder);
            button.gameObject.SetActive(false);
            return button.gameObject;
        }
    }
}
