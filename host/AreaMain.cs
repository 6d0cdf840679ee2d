// Scene Main in the start program: the GameController object (kept across scene loads) with the
// multiplayer objects, the title screen with its menus (title menu, map, garage) and the popup and
// loading panels, and the UIController prefab that GameController instantiates for a driving session
// (driving HUD with the ping text, the career popups, the fuel menu, popup and loading panels). Other
// parts put their own objects in through the hooks at the end.
using BusSimulator.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The prefab GameController.uiControllerPrefab names.</summary>
        public const string UIControllerPrefab = "UIController";

        /// <summary>The day / night prefab GameController.todControllerPrefab names (the route part registers it).</summary>
        public const string DayNightPrefab = "DayNightController";

        static partial void RegisterMain()
        {
            Engine.RegisterPrefab(UIControllerPrefab, BuildUIController);
            Engine.RegisterScene("Main", BuildMain);
        }

        static void BuildMain()
        {
            // The game controller first: the title screen reads GameController.Instance when it wakes.
            var gcObject = new GameObject("GameController");
            var gc = gcObject.AddComponent<GameController>();
            gc.database = Resources.Load<Database>("Database");
            gc.uiControllerPrefab = Resources.Load<GameObject>(UIControllerPrefab);
            gc.todControllerPrefab = Resources.Load<GameObject>(DayNightPrefab);
            var greedy = gcObject.AddComponent<GreedyManager>();
            greedy.units = new[]
            {
                new GreedyManager.Unit { name = "CareerFloat", id = "float-career" },
                new GreedyManager.Unit { name = "HUDFloat", id = "float-hud" },
                new GreedyManager.Unit { name = "SectionNative", id = "native-section", native = true }
            };
            gc.greedyManager = greedy;
            AddToGameController(gc);
            BuildMultiplayer(gc);

            Child<EventSystem>(null, "EventSystem");

            // The title screen: header with the back button, the title menu, the map and the garage.
            var titleObject = new GameObject("TitleScreen");
            titleObject.AddComponent<Canvas>();
            var title = titleObject.AddComponent<TitleScreenController>();
            var holder = titleObject.AddComponent<MenusHolder>();
            title.menuHolder = holder;

            var header = Child(titleObject, "Header");
            holder.navigatorButton = MainButton(header, "Back", "popup_back");
            holder.navigatorButton.gameObject.SetActive(false);
            AddDisplayPicture(header);

            var titleMenu = Child<MenuController>(titleObject, "TitleMenu");
            titleMenu.MenuId = "Title";
            MainText(titleMenu.gameObject, "Title", "title_name");
            MainButton(titleMenu.gameObject, "FreeMode", "title_freemode").onClick.AddListener(title.ChooseFreeMode);
            MainButton(titleMenu.gameObject, "CareerMode", "title_careermode").onClick.AddListener(title.ChooseCareerMode);
            MainButton(titleMenu.gameObject, "MultiplayerMode", "title_multiplayermode").onClick.AddListener(title.ChooseMultiplayerMode);
            MainButton(titleMenu.gameObject, "Garage", "title_garage").onClick.AddListener(title.OpenGarage);
            holder.rootMenu = titleMenu;

            var mapMenu = Child<MenuController>(titleObject, "MapMenu");
            mapMenu.MenuId = "Map";
            AddMapMenu(mapMenu.gameObject);
            mapMenu.gameObject.SetActive(false);
            title.mapMenu = mapMenu;

            MenuController garageMenu = null;
            AddGarageMenu(titleObject, ref garageMenu);
            if (garageMenu == null)
            {
                garageMenu = Child<MenuController>(titleObject, "GarageMenu");
                garageMenu.MenuId = "Garage";
            }
            garageMenu.gameObject.SetActive(false);
            title.garageMenu = garageMenu;

            AddLoadBus(title);

            // The title's own popup and loading panels (no driving HUD here).
            var titleUiObject = new GameObject("TitleUI");
            titleUiObject.AddComponent<Canvas>();
            BuildPanels(titleUiObject.AddComponent<UIController>());
            AddToolsToMain(gcObject, titleUiObject);
        }

        static GameObject BuildUIController()
        {
            var root = new GameObject("UIController");
            root.AddComponent<Canvas>();
            var ui = root.AddComponent<UIController>();
            ui.controllerRig = Child(root, "ControllerRig");
            ui.dashboardCanvas = Child(root, "Dashboard");
            ui.CarInput = ui.controllerRig.AddComponent<CarInput>();
            ui.exitButton = MainButton(ui.dashboardCanvas, "Exit", "popup_exit");
            BuildDrivingHud(ui);
            BuildPingViewer(ui.dashboardCanvas);
            AddCareerInfoMenu(root);
            AddFuelMenu(root);
            BuildPanels(ui);
            return root;
        }

        /// <summary>
        /// The popup (title, message, a button for each action under Buttons, Close) and the loading
        /// panel (message, Cancel), both hidden until their events show them, last so they lie on top.
        /// </summary>
        static void BuildPanels(UIController ui)
        {
            var root = ui.gameObject;

            var popup = Child(root, "Popup");
            ui.popupPanel = popup;
            ui.popupBackground = popup.AddComponent<Image>();
            ui.popupTitle = Child<Text>(popup, "Title");
            ui.popupMessage = Child<Text>(popup, "Message");
            ui.popupButtons = Child(popup, "Buttons").transform;
            ui.popupCloseButton = MainButton(popup, "Close", null, "X");
            popup.SetActive(false);

            var loading = Child(root, "Loading");
            ui.loadingPanel = loading;
            ui.loadingBackground = loading.AddComponent<Image>();
            ui.loadingBackground.color = new Color(0f, 0f, 0f, 0.75f);
            ui.loadingText = Child<Text>(loading, "Message");
            ui.loadingCancelButton = MainButton(loading, "Cancel", "popup_cancel");
            loading.SetActive(false);
        }

        /// <summary>A text showing a language key in the interface language.</summary>
        static Text MainText(GameObject parent, string name, string key)
        {
            var text = Child<Text>(parent, name);
            text.gameObject.AddComponent<MultilanguageText>().key = key;
            return text;
        }

        /// <summary>A button with its label under Label: a language key, or a plain text.</summary>
        static Button MainButton(GameObject parent, string name, string key, string plainLabel = null)
        {
            var g = Child(parent, name);
            var image = g.AddComponent<Image>();
            var button = g.AddComponent<Button>();
            button.targetGraphic = image;
            if (key != null) MainText(g, "Label", key);
            else Child<Text>(g, "Label").text = plainLabel;
            return button;
        }

        // Hooks for the other parts, each implemented (if at all) in its own Area file:
        /// <summary>The back end's listener and other components of the GameController object.</summary>
        static partial void AddToGameController(GameController gc);
        /// <summary>The notification bar, the frame-rate overlay and the test tools of scene Main.</summary>
        static partial void AddToolsToMain(GameObject gameController, GameObject titleUi);
        /// <summary>The map screen's MapMenu and its content, on the map menu's object.</summary>
        static partial void AddMapMenu(GameObject mapMenuObject);
        /// <summary>The garage menu (a MenuController) under the title screen; a blank one stands when none.</summary>
        static partial void AddGarageMenu(GameObject titleScreen, ref MenuController garageMenu);
        /// <summary>The garage's bus display, TitleScreenController.LoadBus.</summary>
        static partial void AddLoadBus(TitleScreenController title);
        /// <summary>The driving HUD under ui.controllerRig and ui.dashboardCanvas, and ui.CarInput's fields.</summary>
        static partial void BuildDrivingHud(UIController ui);
    }
}
