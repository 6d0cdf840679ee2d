// The route in the start program: the gameplay scene that the title loads (the object tagged SceneStreamer
// with its RouteSceneController, the player spawner, the loading screens, the minimap, the flare batcher), a
// scene for every route section of the world map (each city and each section between two cities: its object
// tagged SceneData with the gates, its career stops, its traffic lanes and street lights), the objects a
// section loads beside it (SceneObjects/<section>/<name>), the day / night prefab and the map screen's content.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The scene TitleScreenController.StartGamev2 loads.</summary>
        public const string GameplayScene = "Gameplay";

        /// <summary>The flare material the street lights share and the one TurboFlares batches them into.</summary>
        public const string FlareMaterial = "Materials/Flare";
        public const string BatchedFlareMaterial = "Materials/FlareBatched";

        /// <summary>The object every city section loads beside it ("SceneObjects/" + city + "/" + this).</summary>
        public const string StationPropsObject = "StationProps";

        /// <summary>A section's road runs along +Z from the origin for this length, its lane at x = 3.</summary>
        public const float SectionLength = 400f;
        public const float RoadWidth = 14f;
        public const float LaneX = 3f;

        /// <summary>The world map's data the route sections are made from.</summary>
        static Database routeDatabase;

        static partial void RegisterRoute()
        {
            Engine.RegisterAsset(FlareMaterial, () => new Material(Shader.Find("BUSSID/Flare")));
            Engine.RegisterAsset(BatchedFlareMaterial, () => new Material(Shader.Find("BUSSID/FlareBatched")));
            Engine.RegisterPrefab(DayNightPrefab, BuildDayNight);
            Engine.RegisterScene(GameplayScene, BuildGameplay);

            Database db = Resources.Load<Database>("Database");
            routeDatabase = db;
            if (db == null) return;

            foreach (BusSimulator.Core.City city in db.cities)
            {
                string name = city.name;
                Engine.RegisterScene(name, () => BuildCitySection(db, name));
                Engine.RegisterPrefab("SceneObjects/" + name + "/" + StationPropsObject, () => BuildStationProps(name));
            }

            foreach (Database.Road road in db.roads)
            {
                Database.Road r = road;
                foreach (string section in road.sections)
                {
                    string name = section;
                    Engine.RegisterScene(name, () => BuildBetweenSection(r, name));
                }
            }
        }

        // ---- the gameplay scene ------------------------------------------------------------------

        static void BuildGameplay()
        {
            var spawner = new GameObject("PlayerSpawner");
            spawner.tag = "Spawner";

            AddGameplayCamera();
            AddToolsToGameplay();

            // The interface of the route: minimap and the two loading screens.
            var canvasObject = new GameObject("RouteCanvas", typeof(RectTransform));
            canvasObject.AddComponent<Canvas>();

            var minimapObject = Child(canvasObject, "MinimapCameraUI");
            var minimap = minimapObject.AddComponent<MinimapUI>();
            minimap.mapImage = Child<Image>(minimapObject, "Map");
            minimap.mapImage.rectTransform.sizeDelta = new Vector2(200f, 200f);
            minimap.playerIcon = Child<Image>(minimap.mapImage.gameObject, "PlayerIcon").rectTransform;

            var loadingObject = Child(canvasObject, "Loading");
            var loading = loadingObject.AddComponent<LoadingListener>();
            loading.messageText = Child<Text>(loadingObject, "Message");
            Image firstBar, betweenBar;
            var firstScreen = LoadingScreen(loadingObject, "FirstLoading", out firstBar);
            var betweenScreen = LoadingScreen(loadingObject, "InBetweenLoading", out betweenBar);

            // The streamer: loads the route's sections one after the other.
            var streamerObject = new GameObject("SceneStreamer");
            streamerObject.tag = "SceneStreamer";
            var traffic = Child<TrafficController>(streamerObject, "Traffic");
            traffic.trafficSpawner = Child<TSTrafficSpawner>(traffic.gameObject, "TrafficSpawner");
            traffic.trafficSpawner.enabled = false;

            var controller = streamerObject.AddComponent<RouteSceneController>();
            controller.loadingListener = loading;
            controller.firstLoadingScreen = firstScreen;
            controller.inBetweenLoadingScreen = betweenScreen;
            controller.firstLoadingBar = firstBar;
            controller.inBetweenLoadingBar = betweenBar;
            controller.playerMaxSpeed = 120f;
            controller.licensePlateSetter = streamerObject.AddComponent<LicensePlateSetter>();
            controller.MinimapCameraUI = minimap;
            controller.sceneObjectsToLoad = new[]
            {
                new RouteSceneController.SceneObjectModel { ObjectName = StationPropsObject, FreeMode = true, CareerMode = true, MultiplayerMode = true }
            };

            // Batches the street lights of each section that loads.
            var flares = new GameObject("TurboFlares").AddComponent<TurboFlares>();
            flares.singleFlareMaterial = Resources.Load<Material>(FlareMaterial);
            flares.batchedFlareMaterial = Resources.Load<Material>(BatchedFlareMaterial);
        }

        static GameObject LoadingScreen(GameObject parent, string name, out Image bar)
        {
            var screen = Child(parent, name);
            screen.AddComponent<Image>().color = Color.black;
            bar = Child<Image>(screen, "Bar");
            bar.type = Image.Type.Filled;
            bar.fillMethod = Image.FillMethod.Horizontal;
            bar.fillAmount = 0f;
            screen.SetActive(false);
            return screen;
        }

        /// <summary>The main camera that follows the player's bus in the gameplay scene (the driving part puts it in).</summary>
        static partial void AddGameplayCamera();
        /// <summary>The test tools of the Gameplay scene (the trees switch).</summary>
        static partial void AddToolsToGameplay();

        // ---- route sections ----------------------------------------------------------------------

        /// <summary>
        /// A city: its station (gate S-01, where a route that starts here begins) and a road gate for each
        /// neighbouring city, named after it: the first at the road's start (z 0), the second at its end,
        /// any more at the sides.
        /// </summary>
        static void BuildCitySection(Database db, string city)
        {
            var neighbours = new List<string>();
            var departureMaps = new List<string>();
            foreach (Database.Road road in db.roads)
            {
                string other = road.from == city ? road.to : road.to == city ? road.from : null;
                if (other == null) continue;
                neighbours.Add(other);
                // Leaving towards a neighbour shows the map of the road's first section on that side.
                string firstSection = road.sections.Length == 0 ? null : road.from == city ? road.sections[0] : road.sections[road.sections.Length - 1];
                departureMaps.Add(firstSection != null ? SectionMinimap(firstSection) : MinimapOfCity(db, other));
            }

            var root = new GameObject(city);
            var data = SectionData(root, RouteSceneData.SceneType.CITY);

            var station = Child(data.gameObject, "Gate_" + MapMenu.STATION_GATE, new Vector3(LaneX, 0f, 30f));
            data.gates.Add(new Gate { id = MapMenu.STATION_GATE, portal = station, roadWidth = 0f, departureMapID = MinimapOfCity(db, city) });
            data.entryGate = MapMenu.STATION_GATE;

            var gateIds = new List<string> { MapMenu.STATION_GATE };
            for (int i = 0; i < neighbours.Count; i++)
            {
                Vector3 position;
                float yaw;
                if (i == 0) { position = Vector3.zero; yaw = 0f; }
                else if (i == 1) { position = new Vector3(0f, 0f, SectionLength); yaw = 180f; }
                else if (i % 2 == 0) { position = new Vector3(60f, 0f, SectionLength * 0.5f + 20f * (i - 2)); yaw = 270f; }
                else { position = new Vector3(-60f, 0f, SectionLength * 0.5f + 20f * (i - 3)); yaw = 90f; }
                data.gates.Add(RoadGate(data, neighbours[i], position, yaw, departureMaps[i]));
                gateIds.Add(neighbours[i]);
            }

            SpawnPoints(root, data, 30f);
            AddCareerStops(root, city, gateIds.ToArray());
            AddSectionParts(root);
            AddTraffic(root);
            // The city's fuel station beside the road, 120 m on from the station gate: the bus turns off the lane into it.
            AddFuelStation(root, new Vector3(LaneX + 9f, 0f, 150f));
        }

        /// <summary>A section between two cities: the gate towards the road's first city at z 0, towards its second at the end.</summary>
        static void BuildBetweenSection(Database.Road road, string section)
        {
            var root = new GameObject(section);
            var data = SectionData(root, RouteSceneData.SceneType.GENERAL);
            data.gates.Add(RoadGate(data, road.from, Vector3.zero, 0f, SectionMinimap(section)));
            data.gates.Add(RoadGate(data, road.to, new Vector3(0f, 0f, SectionLength), 180f, SectionMinimap(section)));

            SpawnPoints(root, data, 20f);
            AddCareerStops(root, null, road.from, road.to);
            AddSectionParts(root);
            AddTraffic(root);
        }

        /// <summary>
        /// The object tagged SceneData: RouteSceneData, and a kinematic rigidbody that brings the trigger
        /// messages of the gate portals under it to RouteSceneData (nothing else goes under it).
        /// </summary>
        static RouteSceneData SectionData(GameObject root, RouteSceneData.SceneType type)
        {
            var dataObject = Child(root, "SceneData");
            dataObject.tag = "SceneData";
            var body = dataObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            var data = dataObject.AddComponent<RouteSceneData>();
            data.sceneType = type;
            return data;
        }

        /// <summary>A road gate: its portal faces into the section (yaw) with a trigger across the road.</summary>
        static Gate RoadGate(RouteSceneData data, string towards, Vector3 position, float yaw, string departureMap)
        {
            var portal = Child(data.gameObject, "Gate_" + towards, position);
            portal.transform.eulerAngles = new Vector3(0f, yaw, 0f);
            var trigger = portal.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0f, 3f, 0f);
            trigger.size = new Vector3(RoadWidth, 6f, 2f);
            return new Gate { id = towards, portal = portal, roadWidth = RoadWidth, deadZone = 0f, departureMapID = departureMap };
        }

        static void SpawnPoints(GameObject root, RouteSceneData data, float z)
        {
            var points = new Transform[4];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = Child(root, "MultiplayerSpawn" + i, new Vector3(LaneX, 0f, z + 15f * i)).transform;
            }
            data.multiplayerSpawnPos = points;
        }

        /// <summary>The road's traffic lanes (x 3 along +Z, x -3 back) and four street lights sharing the flare material.</summary>
        static void AddSectionParts(GameObject root)
        {
            var manager = Child<TSMainManager>(root, "TrafficNetwork");
            manager.lanes = new[] { Lane(LaneX, 0f, SectionLength), Lane(-LaneX, SectionLength, 0f) };

            var lights = Child<TFFlaresRoot>(root, "StreetLights");
            Material flare = Resources.Load<Material>(FlareMaterial);
            for (int i = 0; i < 4; i++)
            {
                var lamp = Child(lights.gameObject, "Lamp" + i, new Vector3(9f, 8f, 60f + 90f * i));
                lamp.AddComponent<MeshFilter>();
                lamp.AddComponent<MeshRenderer>().sharedMaterial = flare;
            }
        }

        static TSLaneInfo Lane(float x, float fromZ, float toZ)
        {
            var points = new List<TSPoints>();
            float step = toZ > fromZ ? 5f : -5f;
            for (float z = fromZ; step > 0 ? z <= toZ : z >= toZ; z += step)
            {
                points.Add(new TSPoints { point = new Vector3(x, 0f, z) });
            }
            return new TSLaneInfo { points = points.ToArray() };
        }

        /// <summary>What a city section loads beside it: the station's sign and bench.</summary>
        static GameObject BuildStationProps(string city)
        {
            var root = new GameObject(StationPropsObject);
            Child(root, "StationSign", new Vector3(9f, 0f, 30f));
            Child(root, "Bench", new Vector3(10f, 0f, 34f));
            return root;
        }

        static string MinimapOfCity(Database db, string city)
        {
            foreach (BusSimulator.Core.City c in db.cities)
            {
                if (c.name == city) return c.mapId;
            }
            return string.Empty;
        }

        static MapMenu.MapAreaList mapAreas;

        /// <summary>A section's minimap, as the map's area table (Resources Map/MapAreas) names it.</summary>
        static string SectionMinimap(string section)
        {
            if (mapAreas == null)
            {
                TextAsset text = Resources.Load<TextAsset>("Map/MapAreas");
                mapAreas = text != null ? JsonUtility.FromJson<MapMenu.MapAreaList>(text.text) : new MapMenu.MapAreaList();
            }
            foreach (MapMenu.MapArea area in mapAreas.areas)
            {
                if (area.name == section) return area.minimap;
            }
            return string.Empty;
        }

        // ---- day / night ---------------------------------------------------------------------------

        /// <summary>The time of day with its sun, and the weather with its rain effect and lightning.</summary>
        static GameObject BuildDayNight()
        {
            var root = new GameObject("DayNightController");
            var tod = root.AddComponent<DayNightController>();
            var sun = Child<Light>(root, "Sun");
            sun.type = LightType.Directional;
            tod.sun = sun;

            var weather = Child<RainGenerator>(root, "Weather");
            var rain = Child<BUSSIDRain>(weather.gameObject, "Rain");
            rain.lightRain = Child(rain.gameObject, "LightRain");
            rain.mediumRain = Child(rain.gameObject, "MediumRain");
            rain.heavyRain = Child(rain.gameObject, "HeavyRain");
            rain.lightRain.SetActive(false);
            rain.mediumRain.SetActive(false);
            rain.heavyRain.SetActive(false);
            weather.rain = rain;
            var lightning = Child<Light>(weather.gameObject, "Lightning");
            lightning.type = LightType.Directional;
            lightning.intensity = 4f;
            lightning.enabled = false;
            weather.lightning = lightning;
            tod.rainManager = weather;
            return root;
        }

        // ---- the map screen ------------------------------------------------------------------------

        /// <summary>
        /// The map screen on the map menu's object: a scrolling map (its content holds the city markers
        /// MapMenu puts there), the route's text, the play button, and the edge button that points at the
        /// newest city (NewCityMapManager).
        /// </summary>
        static partial void AddMapMenu(GameObject mapMenuObject)
        {
            // A screen-space map: it covers the screen (its centre at the screen's); its content, twice the
            // screen's size, counts the markers' positions from its bottom-left corner (its pivot) and is
            // scrolled to show that corner.
            var mapRect = mapMenuObject.AddComponent<RectTransform>();
            mapRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            mapRect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            mapMenuObject.AddComponent<Canvas>();
            var scroll = mapMenuObject.AddComponent<ScrollRect>();

            var content = Child(mapMenuObject, "Content");
            var contentRect = content.AddComponent<RectTransform>();
            contentRect.sizeDelta = new Vector2(2f * Screen.width, 2f * Screen.height);
            contentRect.pivot = Vector2.zero;
            contentRect.anchoredPosition = mapRect.rect.min;
            scroll.content = contentRect;

            var map = mapMenuObject.AddComponent<MapMenu>();
            map.mapContent = content;
            map.routeText = Child<Text>(mapMenuObject, "Route");
            var play = Child(mapMenuObject, "Play");
            play.AddComponent<Image>();
            map.playButton = play.AddComponent<Button>();
            Child<Text>(play, "Label").text = "Play";

            var newCityButton = Child(mapMenuObject, "NewCityButton");
            newCityButton.AddComponent<Image>();
            newCityButton.AddComponent<Button>();
            Child<Image>(newCityButton, "Arrow");
            Child<Text>(newCityButton, "Text").text = "New city";
            newCityButton.SetActive(false);

            var newCity = mapMenuObject.AddComponent<NewCityMapManager>();
            newCity.button = newCityButton;
            Database db = routeDatabase;
            newCity.newCity = db != null && db.cities.Length > 0 ? db.cities[db.cities.Length - 1].name : string.Empty;
        }

        // ---- show ----------------------------------------------------------------------------------

        /// <summary>
        /// The route for the start program's show: on the map screen its scroll; while driving the route's
        /// sections (the current one in brackets), the minimap with the player's place on it, the licence
        /// plates' cities, the gates entered and left and the current section's closed ones, the batched flares.
        /// </summary>
        public static void ShowRoute(StringBuilder sb)
        {
            var inv = CultureInfo.InvariantCulture;
            var map = Object.FindObjectOfType<MapMenu>();
            var scroll = map != null ? map.GetComponent<ScrollRect>() : null;
            if (scroll != null)
            {
                sb.AppendLine(string.Format(inv, "map: scrolled to {0:0.00} {1:0.00}", scroll.normalizedPosition.x, scroll.normalizedPosition.y));
            }

            var route = Object.FindObjectOfType<RouteSceneController>();
            if (route == null || route.CurrentTracks == null) return;
            sb.AppendLine("route: " + string.Join(" > ", route.CurrentTracks.Select((t, i) => i == route.TrackIndex ? "[" + t.Label + "]" : t.Label))
                + (route.IsLoading ? " (loading)" : ""));
            var minimap = route.MinimapCameraUI;
            var plates = route.licensePlateSetter;
            if (minimap != null && plates != null)
            {
                sb.AppendLine(string.Format(inv, "minimap {0} (player at {1:0.00} {2:0.00}), plates: previous {3}, here {4}, next {5}",
                    minimap.MinimapId ?? "none", minimap.PlayerPosition.x, minimap.PlayerPosition.y,
                    Or(plates.prevCity), Or(plates.currentCity), Or(plates.nextCity)));
            }
            var data = route.CurrentSceneData;
            var closed = data == null ? new string[0] : data.gates.Where(g => g.portal != null && g.portal.GetComponentsInChildren<Collider>(true).Any(c => !c.isTrigger)).Select(g => g.id).ToArray();
            sb.AppendLine("gates entered: " + Or(string.Join(", ", route.GateVisited.GetEnterGateArray())) + "; left: " + Or(string.Join(", ", route.GateVisited.GetExitGateArray()))
                + "; closed here: " + Or(string.Join(", ", closed)));
            var flares = Object.FindObjectOfType<TurboFlares>();
            var chunks = flares != null ? flares.transform.Find("Chunks") : null;
            if (chunks != null)
            {
                int quads = chunks.GetComponentsInChildren<MeshFilter>().Sum(f => f.sharedMesh != null ? f.sharedMesh.vertexCount / 4 : 0);
                sb.AppendLine("flares: " + quads + " batched in " + chunks.childCount + " chunk(s)");
            }
        }

        static string Or(string s) => string.IsNullOrEmpty(s) ? "-" : s;
    }
}
