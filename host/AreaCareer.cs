// Career in the start program: the passenger prefab the spawners place (Resources "Passenger/<name>"),
// the pickup spot a street passenger puts beside the road, the stops that a route section holds
// (AddCareerStops: passenger spawners, a city's terminal with its pickup and drop spots) and the
// career popups of the interface (AddCareerInfoMenu). ShowCareer tells the passengers and the stops.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The passenger prefabs, by name; saved passengers load again from "Passenger/" + name.</summary>
        public static readonly string[] PassengerNames = { "psg_pljr1" };

        /// <summary>The layer passengers stand on; a spawner keeps new passengers apart from the ones on it.</summary>
        public const string PassengerLayer = "Ignore Raycast";

        static partial void RegisterCareer()
        {
            foreach (string name in PassengerNames)
            {
                string n = name;
                Engine.RegisterPrefab("Passenger/" + n, () => BuildPassenger(n));
            }
        }

        static GameObject BuildPassenger(string name)
        {
            var root = new GameObject(name);
            root.layer = LayerMask.NameToLayer(PassengerLayer);
            var body = root.AddComponent<SphereCollider>();
            body.isTrigger = true;
            body.center = new Vector3(0f, 0.9f, 0f);
            body.radius = 0.3f;
            var ai = root.AddComponent<PassengerAI>();
            SetField(ai, "actionTrigger", BuildStreetPickupArea());
            return root;
        }

        /// <summary>The pickup spot of a street spawner: on the road 6 m to the spawner's left, facing along the road.</summary>
        static GameObject BuildStreetPickupArea()
        {
            var g = CareerPickupArea(null);
            g.transform.localPosition = new Vector3(-6f, 0f, 0f);
            return g;
        }

        static GameObject CareerPickupArea(GameObject parent)
        {
            var g = Child(parent, "PickupArea");
            var box = g.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1.5f, 0f);
            box.size = new Vector3(4f, 3f, 14f);
            g.AddComponent<PickupAreaTrigger>();
            return g;
        }

        /// <summary>
        /// Puts a route section's career stops under sectionRoot, whose transform is the road's frame: the
        /// road runs along local +Z from the origin with its lane at x = 3, the stops stand on the right
        /// (+X). city names the city whose terminal the section holds (its drop spot at z 70, the
        /// terminal's spawner and pickup spot at z 100); null or empty for a section between cities. Two
        /// street spawners stand at z 200 and z 300. gates are the ids of the gates through which the bus
        /// enters the section that these spawners serve. Call it from a section's scene builder.
        /// </summary>
        public static void AddCareerStops(GameObject sectionRoot, string city, params string[] gates)
        {
            var stops = Child(sectionRoot, "CareerStops");
            var controller = stops.AddComponent<PassengerSpawnerController>();

            if (!string.IsNullOrEmpty(city))
            {
                var terminal = Child(stops, "Terminal");
                var drop = Child(terminal, "DropArea", new Vector3(3f, 0f, 70f));
                var dropBox = drop.AddComponent<BoxCollider>();
                dropBox.isTrigger = true;
                dropBox.center = new Vector3(0f, 1.5f, 0f);
                dropBox.size = new Vector3(4f, 3f, 14f);
                drop.AddComponent<DropAreaTrigger>();
                SetField(controller, "dropArea", drop);

                var station = CareerSpawner(terminal, "StationSpawner", new Vector3(11f, 0f, 100f), new Vector3(6f, 2f, 10f), PassengerSpawner.Type.Station, gates);
                CareerPickupArea(station.gameObject).transform.localPosition = new Vector3(-8f, 0f, 0f);
            }

            CareerSpawner(stops, "StreetSpawner1", new Vector3(9f, 0f, 200f), new Vector3(4f, 2f, 4f), PassengerSpawner.Type.Street, gates);
            CareerSpawner(stops, "StreetSpawner2", new Vector3(9f, 0f, 300f), new Vector3(4f, 2f, 4f), PassengerSpawner.Type.Street, gates);
        }

        static PassengerSpawner CareerSpawner(GameObject parent, string name, Vector3 position, Vector3 size, PassengerSpawner.Type type, string[] gates)
        {
            var g = Child(parent, name, position);
            var box = g.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, size.y * 0.5f, 0f);
            box.size = size;
            var spawner = g.AddComponent<PassengerSpawner>();
            var prefabs = new List<GameObject>();
            foreach (string n in PassengerNames) prefabs.Add(Resources.Load<GameObject>("Passenger/" + n));
            SetField(spawner, "passengerPrefabs", prefabs.ToArray());
            SetField(spawner, "minDistPassengers", 1f);
            SetField(spawner, "detectLayers", (LayerMask)LayerMask.GetMask(PassengerLayer));
            spawner.gates = gates;
            spawner.spawnLocation = type;
            spawner.passengerList = new List<PassengerAI>();
            return spawner;
        }

        /// <summary>
        /// The income popup, the career-complete summary and the ad loader of the career, under the
        /// interface's root (uiRoot), all hidden until their events show them. Call it from the
        /// interface's builder.
        /// </summary>
        public static CareerInfoMenuContainer AddCareerInfoMenu(GameObject uiRoot)
        {
            var root = Child(uiRoot, "CareerInfoMenu");
            var menu = root.AddComponent<CareerInfoMenuContainer>();

            var income = Child(root, "IncomeMenu");
            SetField(menu, "incomeMenu", income);
            SetField(menu, "titleText", CareerLabel(income, "Title", "Income"));
            SetField(menu, "infoText", CareerText(income, "Info"));
            SetField(menu, "totalPassengerText", CareerText(income, "TotalPassenger"));
            SetField(menu, "totalIncomeText", CareerText(income, "TotalIncome"));
            SetField(menu, "oldIncomeText", CareerText(income, "OldIncome"));
            SetField(menu, "newIncomeText", CareerText(income, "NewIncome"));
            SetField(menu, "rejectButton", CareerButton(income, "RejectButton", "Collect"));
            SetField(menu, "approveButton", CareerButton(income, "ApproveButton", "Double it: watch an ad"));
            // The code wires no action to the continue button: it stays hidden.
            var continueButton = CareerButton(income, "ContinueButton", "Continue");
            continueButton.gameObject.SetActive(false);
            SetField(menu, "continueButton", continueButton);
            income.SetActive(false);

            var complete = Child(root, "CareerCompleteMenu");
            SetField(menu, "careerCompleteMenu", complete);
            SetField(menu, "tableContainer", Child(complete, "Table").transform);
            SetField(menu, "itemPrefab", Engine.BuildPrefab(BuildCareerInfoItem));
            SetField(menu, "okButton", CareerButton(complete, "OkButton", "OK"));
            var floatUnit = CareerButton(complete, "FloatUnitButton", "Ad");
            floatUnit.gameObject.SetActive(false);
            SetField(menu, "floatUnitButton", floatUnit);
            complete.SetActive(false);

            var adLoader = Child(root, "AdLoader");
            CareerLabel(adLoader, "Text", "Loading ad");
            adLoader.SetActive(false);
            SetField(menu, "popupAdLoader", adLoader);
            return menu;
        }

        /// <summary>One row of the career-complete table.</summary>
        static GameObject BuildCareerInfoItem()
        {
            var root = new GameObject("CareerInfoItem");
            var item = root.AddComponent<CareerInfoListComponent>();
            SetField(item, "destination", CareerText(root, "Destination"));
            SetField(item, "passengers", CareerText(root, "Passengers"));
            SetField(item, "income", CareerText(root, "Income"));
            return root;
        }

        /// <summary>A text that the career code fills through its MultilanguageText.</summary>
        static Text CareerText(GameObject parent, string name)
        {
            var g = Child(parent, name);
            var t = g.AddComponent<Text>();
            g.AddComponent<MultilanguageText>();
            return t;
        }

        static Text CareerLabel(GameObject parent, string name, string text)
        {
            var t = Child<Text>(parent, name);
            t.text = text;
            return t;
        }

        static Button CareerButton(GameObject parent, string name, string label)
        {
            var g = Child(parent, name);
            g.AddComponent<Image>();
            CareerLabel(g, "Label", label);
            return g.AddComponent<Button>();
        }

        /// <summary>What `show` tells of a career: the passengers on board by destination, each spawner's waiting passengers and the stops' spots.</summary>
        public static void ShowCareer(StringBuilder sb)
        {
            var pc = GameController.Instance != null ? GameController.Instance.passengerController : null;
            if (pc == null) return;
            var inv = CultureInfo.InvariantCulture;
            string Group(IEnumerable<string> cities) => string.Join(", ", cities.GroupBy(c => c).Select(g => g.Key + " x" + g.Count()));
            sb.AppendLine("career: route " + string.Join(" > ", pc.cities) + ", on board " + pc.passengerOnBus.Count
                + (pc.passengerOnBus.Count > 0 ? " (" + Group(pc.passengerOnBus.Select(p => p.DestinationCity)) + ")" : "")
                + ", dropped " + string.Join(", ", pc.passengerDroppedInfo.Select(d => d.Key + " " + d.Value)));
            foreach (var s in Object.FindObjectsOfType<PassengerSpawner>())
            {
                var pickup = s.GetComponentsInChildren<PickupAreaTrigger>().FirstOrDefault();
                sb.AppendLine(string.Format(inv, "career spawner {0} ({1}): waiting {2}{3}{4}", s.name, s.spawnLocation, s.passengerList.Count,
                    s.passengerList.Count > 0 ? " (" + Group(s.passengerList.Select(p => p.DestinationCity)) + ")" : "",
                    pickup != null ? string.Format(inv, ", pickup spot at {0:0} {1:0}", pickup.transform.position.x, pickup.transform.position.z) : ""));
            }
            foreach (var d in Object.FindObjectsOfType<DropAreaTrigger>())
            {
                sb.AppendLine(string.Format(inv, "career drop spot {0} at {1:0} {2:0}", d.transform.parent.parent.parent.name, d.transform.position.x, d.transform.position.z));
            }
        }
    }
}
