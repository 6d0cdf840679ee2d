// Traffic in the start program: the traffic cars' prefabs (Traffic/Car, Traffic/Police with a siren,
// Traffic/Motorcycle, Traffic/Bus), the cars a route section puts on the lanes of its road network (AddTraffic,
// which the section builders call) and the parts of the player's bus that join it to the traffic (AddPlayerSign,
// which the bus's builder calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    public static partial class Registry
    {
        public const string TrafficCarPrefab = "Traffic/Car";
        public const string TrafficPolicePrefab = "Traffic/Police";
        public const string TrafficMotorcyclePrefab = "Traffic/Motorcycle";
        public const string TrafficBusPrefab = "Traffic/Bus";

        /// <summary>The zone in front of the player's bus whose cars take its horn and flash.</summary>
        public const float SignZoneLength = 60f;
        public const float SignZoneWidth = 16f;

        /// <summary>How far a car at the roadside stays from the road's edge (its half width and a margin).</summary>
        const float RoadsideMargin = 1.25f;

        /// <summary>The cars of a section: the lane (index in its road network), the prefab, metres along the lane.</summary>
        static readonly (int lane, string prefab, float distance)[] TrafficPlan =
        {
            (0, TrafficCarPrefab, 60f),
            (0, TrafficMotorcyclePrefab, 130f),
            (0, TrafficPolicePrefab, 250f),
            (1, TrafficBusPrefab, 100f),
            (1, TrafficCarPrefab, 260f),
        };

        static partial void RegisterTraffic()
        {
            Engine.RegisterPrefab(TrafficCarPrefab, () => BuildTrafficCar("Car", BUSSIDTrafficCar.CarType.CAR, 60f, false));
            Engine.RegisterPrefab(TrafficPolicePrefab, () => BuildTrafficCar("Police", BUSSIDTrafficCar.CarType.CAR, 70f, true));
            Engine.RegisterPrefab(TrafficMotorcyclePrefab, () => BuildTrafficCar("Motorcycle", BUSSIDTrafficCar.CarType.MOTORCYCLE, 40f, false));
            Engine.RegisterPrefab(TrafficBusPrefab, () => BuildTrafficCar("Bus", BUSSIDTrafficCar.CarType.BUS, 50f, false));
        }

        /// <summary>
        /// The traffic of a route section, called by its builder once its road network (TSMainManager) is in
        /// place: each lane learns the lane beside it going the other way (where its cars overtake) and, outside
        /// the cities, its roadside (where they pull over); the cars of TrafficPlan go on the lanes, as root
        /// objects of the section's scene (as the traffic spawner puts them), each moved aside to its lane's
        /// roadside when a horn asks it; and the iTS scene tester, whose switch forces the cars' throttle.
        /// </summary>
        public static void AddTraffic(GameObject sectionRoot)
        {
            TSMainManager manager = sectionRoot.GetComponentInChildren<TSMainManager>();
            RouteSceneData data = sectionRoot.GetComponentInChildren<RouteSceneData>();
            bool roadside = data == null || data.sceneType != RouteSceneData.SceneType.CITY;

            float[] aside = new float[manager.lanes.Length];
            for (int i = 0; i < manager.lanes.Length; i++)
            {
                aside[i] = SetLaneSides(manager, i, roadside);
            }

            foreach (var (lane, prefab, distance) in TrafficPlan)
            {
                if (lane >= manager.lanes.Length) continue;
                GameObject car = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
                var navigation = car.GetComponent<TSNavigation>();
                navigation.manager = manager;
                navigation.currentLane = lane;
                navigation.laneDistance = distance;
                var simpleCar = car.GetComponent<TSSimpleCar>();
                simpleCar.currentSpeed = simpleCar.maxSpeed;
                if (aside[lane] != 0f)
                {
                    car.GetComponent<BUSSIDTrafficCar>().KlaxonedCarOffset = aside[lane];
                }
            }

            new GameObject("iTSSceneTester").AddComponent<iTSSceneTester>();
        }

        /// <summary>
        /// Sets a lane's overtaking lane (the nearest lane going the other way) and, where there is one, its
        /// roadside (on its other side, up to the road's edge); returns the offset of that roadside (0 for a lane
        /// with no lane beside it).
        /// </summary>
        static float SetLaneSides(TSMainManager manager, int index, bool roadside)
        {
            TSLaneInfo lane = manager.lanes[index];
            Vector3 direction = LaneDirection(lane);
            Vector3 right = new Vector3(direction.z, 0f, -direction.x);
            float beside = 0f;
            for (int j = 0; j < manager.lanes.Length; j++)
            {
                TSLaneInfo other = manager.lanes[j];
                if (j == index || Vector3.Dot(LaneDirection(other), direction) >= 0f) continue;
                float lateral = Vector3.Dot(other.points[0].point - lane.points[0].point, right);
                if (beside == 0f || Mathf.Abs(lateral) < Mathf.Abs(beside)) beside = lateral;
            }
            if (beside == 0f) return 0f;

            lane.overtakeOffset = beside;
            float side = -Mathf.Sign(beside) * (RoadWidth / 2f - Mathf.Abs(beside) / 2f - RoadsideMargin);
            lane.melipirOffset = roadside ? side : 0f;
            return side;
        }

        static Vector3 LaneDirection(TSLaneInfo lane) =>
            (lane.points[lane.points.Length - 1].point - lane.points[0].point).normalized;

        /// <summary>
        /// The parts of the player's bus that join it to the traffic: the sign zone in front of the bus
        /// (PlayerSignTrigger on a trigger box on "Ignore Raycast", so the cars' rays pass through it) and
        /// PlayerSign with the bus's own horn. The cars find the bus by its root tagged "Player", its colliders on
        /// the "Player" layer and its BUSSIDPlayerFinder (which the bus's builder adds).
        /// </summary>
        public static PlayerSign AddPlayerSign(GameObject bus, float busLength = 12f)
        {
            var zone = Child(bus, "SignZone");
            zone.layer = LayerMask.NameToLayer("Ignore Raycast");
            var box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1.5f, busLength / 2f + SignZoneLength / 2f);
            box.size = new Vector3(SignZoneWidth, 3f, SignZoneLength);
            var trigger = zone.AddComponent<PlayerSignTrigger>();

            var horn = Child<AudioSource>(bus, "Horn");
            horn.clip = new AudioClip("horn", 1.2f);
            horn.playOnAwake = false;

            var sign = bus.AddComponent<PlayerSign>();
            sign.signTrigger = trigger;
            sign.hornAudio = horn;
            return sign;
        }

        /// <summary>
        /// A traffic car: the traffic system's car and driver, BUSSIDTrafficAI and BUSSIDTrafficCar on a kinematic
        /// body on the "Traffic" layer; its body (collider, AIBody), lamps (each but the brake light with its flare
        /// as first child), side repeaters copying the signals (AdditionalSignal), head light effect, the start of
        /// its rays to the player, its horn with two klaxon sounds, its engine sound; the police car a siren with
        /// its sound, the motorcycle its rider's legs.
        /// </summary>
        static GameObject BuildTrafficCar(string name, BUSSIDTrafficCar.CarType type, float maxSpeed, bool siren)
        {
            bool motorcycle = type == BUSSIDTrafficCar.CarType.MOTORCYCLE;
            bool bus = type == BUSSIDTrafficCar.CarType.BUS;
            Vector3 size = motorcycle ? new Vector3(0.8f, 1.4f, 2f) : bus ? new Vector3(2.5f, 3.2f, 11f) : new Vector3(1.8f, 1.5f, 4.5f);
            int trafficLayer = LayerMask.NameToLayer("Traffic");

            var root = new GameObject(name);
            root.layer = trafficLayer;
            var rigidbody = root.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;

            var engine = root.AddComponent<AudioSource>();
            engine.clip = new AudioClip(name.ToLowerInvariant() + "_engine", 2f);
            engine.loop = true;
            engine.playOnAwake = false;

            var simpleCar = root.AddComponent<TSSimpleCar>();
            simpleCar.maxSpeed = maxSpeed;
            simpleCar.maxAcceleration = bus ? 1.5f : motorcycle ? 3.5f : 3f;

            var navigation = root.AddComponent<TSNavigation>();
            navigation.sensorLayers = LayerMask.GetMask("Traffic", "Player");
            navigation.halfLength = size.z / 2f;

            root.AddComponent<BUSSIDTrafficAI>();

            var car = root.AddComponent<BUSSIDTrafficCar>();
            car.Type = type;
            car.brakeOn = new Color(1f, 0.05f, 0f);
            car.signalOn = new Color(1f, 0.55f, 0f);
            car.cityOn = new Color(0.35f, 0f, 0f);
            car.PlayerLayer = LayerMask.GetMask("Player");

            var body = Child<AIBody>(root, "Body");
            body.gameObject.layer = trafficLayer;
            var collider = body.gameObject.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, size.y / 2f, 0f);
            collider.size = size;

            float front = size.z / 2f, back = -size.z / 2f, side = size.x / 2f;
            car.brakeLight = Lamp(root, "BrakeLight", new Vector3(0f, 0.8f, back), false);
            car.headLight = Lamp(root, "HeadLight", new Vector3(0f, 0.8f, front), true);
            car.leftSignal = Lamp(root, "LeftSignal", new Vector3(-side, 0.8f, front), true);
            car.rightSignal = Lamp(root, "RightSignal", new Vector3(side, 0.8f, front), true);
            if (!bus)
            {
                Lamp(root, "LeftRepeater", new Vector3(-side, 0.9f, 0f), true).gameObject.AddComponent<AdditionalSignal>().parent = car.leftSignal;
                Lamp(root, "RightRepeater", new Vector3(side, 0.9f, 0f), true).gameObject.AddComponent<AdditionalSignal>().parent = car.rightSignal;
            }

            var headLightEffect = Child<Light>(root, "HeadLightEffect", new Vector3(0f, 0.8f, front));
            headLightEffect.type = LightType.Spot;
            car.headLightEffect = headLightEffect.gameObject;
            car.headLightEffect.SetActive(false);

            if (siren)
            {
                car.sirenLight = Lamp(root, "Siren", new Vector3(0f, size.y, 0f), true);
                var sirenAudio = car.sirenLight.gameObject.AddComponent<AudioSource>();
                sirenAudio.clip = new AudioClip("siren", 3f);
                sirenAudio.loop = true;
                sirenAudio.playOnAwake = false;
            }

            // The fan of rays spreads along the start's local z and looks along its local x: x turned forward.
            car.DimRayStartPos = Child(root, "DimRayStart", new Vector3(0f, 1f, front)).transform;
            car.DimRayStartPos.localRotation = Quaternion.Euler(0f, -90f, 0f);

            var klaxon = Child<AudioSource>(root, "Klaxon", new Vector3(0f, 0.8f, front));
            klaxon.playOnAwake = false;
            SetField(car, "KlaxonAudioSource", klaxon);
            SetField(car, "KlaxonSounds", new System.Collections.Generic.List<AudioClip>
            {
                new AudioClip(name.ToLowerInvariant() + "_klaxon_1", 0.8f),
                new AudioClip(name.ToLowerInvariant() + "_klaxon_2", 0.8f),
            });

            if (motorcycle)
            {
                car.legOnTop = Child(root, "LegOnTop", new Vector3(0f, 0.9f, 0f));
                car.legOnBttom = Child(root, "LegOnBottom", new Vector3(0f, 0.3f, 0f));
                car.legOnBttom.SetActive(false);
            }
            return root;
        }

        /// <summary>A lamp: a renderer with its own emissive material, and (flare) an inactive flare as its first child.</summary>
        static Renderer Lamp(GameObject parent, string name, Vector3 localPosition, bool flare)
        {
            var lamp = Child(parent, name, localPosition);
            lamp.AddComponent<MeshFilter>();
            var renderer = lamp.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            if (flare)
            {
                Child(lamp, "Flare").SetActive(false);
            }
            return renderer;
        }

        /// <summary>
        /// The traffic for the start program's show: the player's lane and horn, then each car: its lane, place,
        /// speed, throttle, the lights it reports lit (GetLightStatus), the side repeaters lit, its horn and siren.
        /// </summary>
        public static void ShowTraffic(StringBuilder sb)
        {
            var inv = CultureInfo.InvariantCulture;
            var finder = UnityEngine.Object.FindObjectOfType<BUSSIDPlayerFinder>();
            var sign = finder != null ? finder.GetComponent<PlayerSign>() : null;
            if (finder != null)
            {
                sb.AppendLine("player lane " + finder.laneFound + (sign != null && sign.hornAudio.isPlaying ? ", horn sounding" : ""));
            }
            foreach (BUSSIDTrafficCar car in UnityEngine.Object.FindObjectsOfType<BUSSIDTrafficCar>())
            {
                var nav = car.GetComponent<TSNavigation>();
                var sc = car.GetComponent<TSSimpleCar>();
                var lit = new List<string>();
                foreach (BUSSIDTrafficCar.LightType t in Enum.GetValues(typeof(BUSSIDTrafficCar.LightType)))
                {
                    if ((t != BUSSIDTrafficCar.LightType.Siren || car.sirenLight != null) && car.GetLightStatus(t)) lit.Add(t.ToString());
                }
                foreach (AdditionalSignal repeater in car.GetComponentsInChildren<AdditionalSignal>())
                {
                    if (repeater.GetComponent<Renderer>().materials[0].GetColor("_EmissionColor") == car.signalOn) lit.Add(repeater.name);
                }
                var p = car.transform.position;
                var klaxon = car.transform.Find("Klaxon").GetComponent<AudioSource>();
                var siren = car.sirenLight != null ? car.sirenLight.GetComponent<AudioSource>() : null;
                sb.AppendLine(string.Format(inv, "traffic {0}: lane {1} at {2:0.0} m ({3:0.0} {4:0.0}), {5:0.0} km/h{6}{7}{8}{9}, players ahead {10}; lit: {11}{12}{13}",
                    car.name, nav.currentLane, nav.laneDistance, p.x, p.z, sc.currentSpeed,
                    sc.isForcedThrottle ? string.Format(inv, ", forced throttle {0:0.##}", sc.forcedThrottle) : "",
                    sc.braking ? ", braking" : "", nav.LateralOffset != 0f ? string.Format(inv, ", aside {0:0.0} m", nav.LateralOffset) : "",
                    nav.overTaking ? ", overtaking" : "", car.GetComponent<BUSSIDTrafficAI>().Players.Count,
                    lit.Count == 0 ? "none" : string.Join(", ", lit), klaxon.isPlaying ? "; horn sounding" : "", siren != null && siren.isPlaying ? "; siren sounding" : ""));
            }
        }
    }
}
