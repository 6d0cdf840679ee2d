// The back end in the start program: the BackendListener that answers the back end's requests, on the
// GameController object of scene Main (with CloudscriptTest, the back end's inspector switches), the fuel
// station prefab a city section puts on its lane (AddFuelStation), the fuel menu of the driving interface
// (AddFuelMenu) and the profile picture in the title screen's header (AddDisplayPicture). The back end itself
// is the PlayFab stand-in's in-process server; its settings: BUS_BACKEND_OFFLINE=1 switches it off,
// BUS_FB_USER / BUS_FB_ID name the local Facebook user.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The fuel station (SPBU): a trigger area across the lane that opens the fuel menu.</summary>
        public const string FuelStationPrefab = "Backend/FuelStation";

        static partial void RegisterBackend()
        {
            Engine.RegisterPrefab(FuelStationPrefab, BuildFuelStation);
        }

        static partial void AddToGameController(GameController gc)
        {
            gc.backendListener = gc.gameObject.AddComponent<BackendListener>();
            gc.gameObject.AddComponent<CloudscriptTest>();
        }

        /// <summary>An area 8 m wide, 16 m long across the road, the bus drives into it on its lane.</summary>
        static GameObject BuildFuelStation()
        {
            var root = new GameObject("FuelStation");
            var area = root.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0f, 2f, 0f);
            area.size = new Vector3(8f, 4f, 16f);
            root.AddComponent<FuelStationTrigger>();
            Child(root, "Pump", new Vector3(5f, 0f, 0f));
            Child(root, "Canopy", new Vector3(0f, 5f, 0f));
            return root;
        }

        /// <summary>
        /// Puts a fuel station under a route section's root at a local position (on the lane, for example
        /// new Vector3(LaneX, 0f, 300f)). Call it from a section's scene builder.
        /// </summary>
        public static GameObject AddFuelStation(GameObject sectionRoot, Vector3 localPosition)
        {
            var station = Object.Instantiate(Resources.Load<GameObject>(FuelStationPrefab), sectionRoot.transform);
            station.name = "FuelStation";
            station.transform.localPosition = localPosition;
            station.transform.localRotation = Quaternion.identity;
            return station;
        }

        /// <summary>
        /// The fuel menu under the driving interface's root (call it from the UIController prefab's builder),
        /// hidden until a fuel station opens it: the slider of the fuel level to buy up to, the litres and the
        /// price, and the Cancel, Pay and ad buttons.
        /// </summary>
        public static FuelMenu AddFuelMenu(GameObject uiRoot)
        {
            var g = Child(uiRoot, "FuelMenu");
            g.SetActive(false);
            g.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.75f);
            var menu = g.AddComponent<FuelMenu>();
            menu.slider = Child<Slider>(g, "Slider");
            menu.slider.minValue = 0f;
            menu.slider.maxValue = 1f;
            menu.totalFuelText = Child<Text>(g, "TotalFuel");
            menu.totalPriceText = Child<Text>(g, "TotalPrice");
            menu.cancelButton = MainButton(g, "Cancel", "popup_cancel");
            menu.payButton = MainButton(g, "Pay", "popup_paymentalt_money");
            menu.adButton = MainButton(g, "Ad", "popup_paymentalt_ad");
            return menu;
        }

        /// <summary>
        /// The player's profile picture under a parent of the interface (the title screen's header, for
        /// example): the default blank picture until the Facebook picture or the saved one is known.
        /// </summary>
        public static DisplayPicture AddDisplayPicture(GameObject parent)
        {
            var g = Child(parent, "ProfilePicture");
            g.SetActive(false);
            var picture = g.AddComponent<DisplayPicture>();
            picture.DisplayPhoto = g.AddComponent<Image>();
            var blank = new Texture2D(2, 2) { name = "DefaultPhoto" };
            picture.DefaultPhoto = Sprite.Create(blank, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            picture.DefaultPhoto.name = "DefaultPhoto";
            picture.DisplayPhoto.sprite = picture.DefaultPhoto;
            g.SetActive(true);
            return picture;
        }
    }
}
