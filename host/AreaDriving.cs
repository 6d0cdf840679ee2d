// Driving in the start program: the stock bus prefabs "Bus/<id>" (one for each bus of the database: the drive,
// its controls, lights, doors, wipers, mirrors, sounds, pause, fuel and trip figures, the door and stair points,
// with blank art), what driving puts on the mod vehicle prefab, the main camera of the gameplay scene (following
// the player's bus in its five views) and the driving HUD (the touch rig's axes and the HUD's buttons). ShowDriving
// tells the state of the player's bus.
using System.Globalization;
using System.Text;
using BusSimulator.CustomEVP;
using BusSimulator.Vehicle;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The stock buses (the ids of the database's buses) and their series.</summary>
        public static readonly (string id, MachineController.Series series, bool deckView)[] StockBuses =
        {
            ("CityBus", MachineController.Series.New, true),
            ("Coach", MachineController.Series.Old, false),
        };

        /// <summary>The HUD's floating ad unit (CarInput.floatUnitName), a unit GreedyManager must list.</summary>
        public const string HudFloatUnit = "HUDFloat";

        /// <summary>
        /// Registers one prefab factory for each StockBuses entry under the key "Bus/" + id. For
        /// example, the entry ("Coach", Old, false) becomes "Bus/Coach", which builds
        /// BuildStockBus("Coach", Series.Old, false): a coach with no deck view point.
        /// </summary>
        static partial void RegisterDriving()
        {
            foreach (var bus in StockBuses)
            {
                // The lambda captures b, a copy made on each pass, so each registered factory
                // keeps its own entry's id, series and deck flag no matter when the factory later
                // runs.
                var b = bus;
                // The factory runs BuildStockBus again on each call, so every build yields a fresh
                // root object with its own children and components.
                Engine.RegisterPrefab("Bus/" + b.id, () => BuildStockBus(b.id, b.series, b.deckView));
            }
        }

        // ---- the stock bus ------------------------------------------------------------------------

        /// <summary>
        /// A stock bus: 12 m long, its front along +Z, the driver on the right; body, wheels, lights, doors
        /// on the left side, wipers, mirrors, sounds and the components that drive it.
        /// </summary>
        public static GameObject BuildStockBus(string id, MachineController.Series series, bool deckView)
        {
            // The root is named "Bus_" + id, for example "Bus_CityBus". It carries the Player tag
            // and layer that the bus's own components and ShowDriving look for through
            // GameController.playerBus.
            var root = new GameObject("Bus_" + id);
            root.tag = "Player";
            root.layer = LayerMask.NameToLayer("Player");

            // A 12 t rigidbody with one box for the whole body. The box is 2.5 m wide, 3.2 m tall
            // and 12 m long, centred 1.7 m up, so its underside sits 0.1 m above the root (1.7 −
            // 3.2 / 2) and its ends sit at z ±6.
            var body = root.AddComponent<Rigidbody>();
            body.mass = 12000f;
            var box = root.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 1.7f, 0f);
            box.size = new Vector3(2.5f, 3.2f, 12f);

            // Speeds are in metres per second: 27.78 m/s × 3.6 gives a top speed of 100 km/h
            // forward, and 5 m/s gives 18 km/h in reverse. The brake force, 48000, is well above
            // the drive force, 18000.
            var controller = root.AddComponent<EVP.VehicleController>();
            controller.maxSpeedForward = 27.78f;
            controller.maxSpeedReverse = 5f;
            controller.maxDriveForce = 18000f;
            controller.maxBrakeForce = 48000f;
            controller.maxSteerAngle = 35f;
            // The wheels are 2.1 m apart across the axle (±1.05) and 6 m apart along the bus (z
            // 3.6 to −2.4). The front pair steers; the rear pair drives and holds the handbrake;
            // every wheel brakes.
            controller.wheels = new[]
            {
                StockWheel(root, "WheelFL", new Vector3(-1.05f, 0.5f, 3.6f), steer: true, drive: false, handbrake: false),
                StockWheel(root, "WheelFR", new Vector3(1.05f, 0.5f, 3.6f), steer: true, drive: false, handbrake: false),
                StockWheel(root, "WheelRL", new Vector3(-1.05f, 0.5f, -2.4f), steer: false, drive: true, handbrake: true),
                StockWheel(root, "WheelRR", new Vector3(1.05f, 0.5f, -2.4f), steer: false, drive: true, handbrake: true),
            };

            // The driver view point sits on the right (x 0.75), 2.3 m up, near the front at z 4.9.
            // Only a bus whose deckView flag is set gets a deck view point; for the Coach entry it
            // stays unset.
            var view = root.AddComponent<EVP.VehicleViewConfig>();
            view.driverView = Child(root, "DriverView", new Vector3(0.75f, 2.3f, 4.9f)).transform;
            if (deckView)
            {
                view.deckView = Child(root, "DeckView", new Vector3(0f, 2.9f, 2f)).transform;
            }

            // The sound sources go on first, then the visual effects, whose lamps, doors and
            // points BuildStockEffects fills in on the same component.
            AddBusAudio(root);
            var effects = root.AddComponent<BUSSIDVehicleVisualEffects>();
            BuildStockEffects(root, effects);

            // The standard input drives the VehicleController built above. SetMachine gives the
            // machine the settings that stock and mod buses share, with the series this entry
            // names.
            root.AddComponent<BUSSIDRigidbodyPause>();
            root.AddComponent<BUSSIDVehicleStandardInput>().target = controller;
            var machine = root.AddComponent<MachineController>();
            SetMachine(machine, series);

            // BusSpeedAnalyzer supplies the trip figures, average and top speed, that ShowDriving
            // prints. AddStockLod adds the four detail objects.
            root.AddComponent<BusSpeedAnalyzer>();
            AddStockLod(root);

            // The route's parts of the bus: TriggerMonitor is off until the game turns it on.
            root.AddComponent<TriggerMonitor>().enabled = false;
            // Unlike the mod vehicle, the stock bus also gets a player sign, sized by the body
            // box's length (12 m).
            root.AddComponent<BUSSIDPlayerReservePoints>();
            root.AddComponent<BUSSIDPlayerFinder>();
            AddPlayerSign(root, box.size.z);
            AddNativeAdTrigger(root);
            // Multiplayer: ghosting of a bus that keeps pushing (PlayerNetworkCar marks the local player's).
            root.AddComponent<NetworkCollisionPenalty>();

            // The livery: the body's renderer with the livery and glass materials BusTexture swaps.
            LiveryBody(root, LayerMask.NameToLayer("Exterior"));

            // The accessory spots come last, after the livery body, and the finished root returns
            // to the prefab factory.
            AddAccessorySpots(root);
            return root;
        }

        /// <summary>
        /// Each wheel gets its own child transform at the given local position. Every wheel brakes;
        /// only the flags passed in tell steering, drive and handbrake apart.
        /// </summary>
        static EVP.Wheel StockWheel(GameObject root, string name, Vector3 position, bool steer, bool drive, bool handbrake)
        {
            return new EVP.Wheel
            {
                wheelTransform = Child(root, name, position).transform,
                steer = steer,
                drive = drive,
                brake = true,
                handbrake = handbrake,
            };
        }

        /// <summary>
        /// Shared by the stock bus and the mod vehicle; MachineControllerModVehicle can be passed
        /// here because it derives from MachineController.
        /// </summary>
        static void SetMachine(MachineController machine, MachineController.Series series)
        {
            // The tank holds 200 litres; at 3000 m a litre a full tank lasts about 600 km (200 ×
            // 3000 m).
            machine.busSeries = series;
            machine.capacity = 200f;
            // About 3 km a litre; the usage is counted each second.
            machine.meterPerLiter = 3000f;
            machine.updateInSeconds = 1f;
        }

        /// <summary>The bus's sounds: the engine's running sound, the controls' sounds and the signal tick.</summary>
        static BUSSIDVehicleAudio AddBusAudio(GameObject root)
        {
            // The engine source sits at the rear (z −5) and loops its running clip. The start and
            // stop clips are kept as separate clips for the audio component to play.
            var audio = root.AddComponent<BUSSIDVehicleAudio>();
            audio.engineAudio = Child<AudioSource>(root, "EngineAudio", new Vector3(0f, 1f, -5f));
            audio.engineAudio.clip = new AudioClip("engine_running", 2f);
            audio.engineAudio.loop = true;
            // playOnAwake is off, so no source sounds when the bus spawns; the audio component has
            // to start each one.
            audio.engineAudio.playOnAwake = false;
            audio.engineStartClip = new AudioClip("engine_start", 2.5f);
            audio.engineStopClip = new AudioClip("engine_stop", 1.5f);

            // The effects source sits at the front and carries the short control sounds: dimmer,
            // gear change, air brake and handbrake.
            audio.effectsAudio = Child<AudioSource>(root, "EffectsAudio", new Vector3(0f, 1.5f, 4f));
            audio.effectsAudio.playOnAwake = false;
            audio.dimmerClip = new AudioClip("dimmer", 0.2f);
            audio.gearChangeClip = new AudioClip("gear_change", 0.4f);
            audio.airBrakeClip = new AudioClip("air_brake", 0.8f);
            audio.handbrakeClip = new AudioClip("handbrake", 0.6f);

            // The signal tick comes from its own looping source near the driver, so it can run
            // alongside the one-shot effects sounds.
            audio.signalAudio = Child<AudioSource>(root, "SignalAudio", new Vector3(0.5f, 1.5f, 4.5f));
            audio.signalAudio.clip = new AudioClip("signal_tick", 0.8f);
            audio.signalAudio.loop = true;
            audio.signalAudio.playOnAwake = false;
            return audio;
        }

        /// <summary>
        /// The stock bus's lights, indicators, doors, wipers, mirrors and glass, and the door and stair
        /// points, each a blank object in its place; the lamps start off.
        /// </summary>
        static void BuildStockEffects(GameObject root, BUSSIDVehicleVisualEffects effects)
        {
            // Every lamp is a child of "Lights" and starts inactive. The front lamps stand at z
            // 6.05, just beyond the body's front face at z 6, and the rear lamps at −6.05. The
            // signals sit at x ±1.2, inside the 1.25 m half-width.
            var lights = Child(root, "Lights");
            effects.nearLight = Lamp(lights, "NearLight", new Vector3(0f, 1f, 6.05f), LightType.Spot);
            effects.farLight = Lamp(lights, "FarLight", new Vector3(0f, 1f, 6.05f), LightType.Spot);
            effects.brakeLights = Lamp(lights, "BrakeLights", new Vector3(0f, 1f, -6.05f), LightType.Point);
            effects.tailLights = Lamp(lights, "TailLights", new Vector3(0f, 1f, -6.05f), LightType.Point);
            effects.cityLights = Lamp(lights, "CityLights", new Vector3(0f, 3f, 6.05f), LightType.Point);
            effects.reverseLights = Lamp(lights, "ReverseLights", new Vector3(0f, 0.8f, -6.05f), LightType.Point);
            effects.leftSignalLights = Lamp(lights, "LeftSignal", new Vector3(-1.2f, 1f, 6.05f), LightType.Point);
            effects.rightSignalLights = Lamp(lights, "RightSignal", new Vector3(1.2f, 1f, 6.05f), LightType.Point);
            effects.strobeLights = Lamp(lights, "Strobes", new Vector3(0f, 3.3f, 5.8f), LightType.Point);

            // The dashboard stands in front of the driver (x 0.75, z 5.4). Its indicators start
            // inactive; the GPS sits 0.4 m to the left and stays active.
            var dashboard = Child(root, "Dashboard", new Vector3(0.75f, 1.6f, 5.4f));
            effects.nearLightIndicator = Indicator(dashboard, "NearLightIndicator");
            effects.farlightIndicator = Indicator(dashboard, "FarLightIndicator");
            effects.fuelIndicator = Indicator(dashboard, "FuelIndicator");
            effects.hazardIndicator = Indicator(dashboard, "HazardIndicator");
            effects.doorIndicator = Indicator(dashboard, "DoorIndicator");
            effects.parkIndicator = Indicator(dashboard, "ParkIndicator");
            effects.gps = Child(dashboard, "GPS", new Vector3(-0.4f, 0f, 0f));

            // The doors are on the left (kerb) side; they open outward about their front edge.
            effects.doors = new[]
            {
                Child(root, "FrontDoor", new Vector3(-1.25f, 1.3f, 5.2f)).transform,
                Child(root, "RearDoor", new Vector3(-1.25f, 1.3f, -0.5f)).transform,
            };
            // Each door swings −90° about Y when open. The door points (x −1.8) lie 0.55 m outside
            // the left face at −1.25. The stair points (x −0.6, 0.4 m up) lie inside. The front
            // pair is at z 4.6 and the rear pair at −1.1.
            effects.doorOpenAngles = new Vector3(0f, -90f, 0f);
            effects.frontDoorPoint = Child(root, "FrontDoorPoint", new Vector3(-1.8f, 0f, 4.6f));
            effects.frontStairPoint = Child(root, "FrontStairPoint", new Vector3(-0.6f, 0.4f, 4.6f));
            effects.rearDoorPoint = Child(root, "RearDoorPoint", new Vector3(-1.8f, 0f, -1.1f));
            effects.rearStairsPoint = Child(root, "RearStairsPoint", new Vector3(-0.6f, 0.4f, -1.1f));

            // Two wiper transforms stand on the windscreen line at z 6, 0.6 m either side of the
            // centre.
            effects.wipers = new[]
            {
                Child(root, "WiperLeft", new Vector3(-0.6f, 1.4f, 6f)).transform,
                Child(root, "WiperRight", new Vector3(0.6f, 1.4f, 6f)).transform,
            };

            // The mirrors stand at x ±1.45, just outside the body, both near the front. The rain
            // glass sits just before the windscreen and stays hidden until it is switched on.
            effects.leftMirror = MirrorCameraObject(root, "LeftMirror", new Vector3(-1.45f, 2.2f, 5.9f));
            effects.rightMirror = MirrorCameraObject(root, "RightMirror", new Vector3(1.45f, 2.2f, 5.9f));
            effects.rainGlass = Child(root, "RainGlass", new Vector3(0f, 2f, 6.02f));
            effects.rainGlass.SetActive(false);

            // The stock bus has no separate model, so the collider and the model are both the root
            // itself.
            effects.vehicleCollider = root;
            effects.vehicleModel = root;
        }

        /// <summary>
        /// A Light child of the requested type, deactivated. It returns the GameObject rather than
        /// the Light, because lamps are switched on by their active state, which LitLamps reads
        /// through activeSelf.
        /// </summary>
        static GameObject Lamp(GameObject parent, string name, Vector3 position, LightType type)
        {
            var light = Child<Light>(parent, name, position);
            light.type = type;
            light.gameObject.SetActive(false);
            return light.gameObject;
        }

        /// <summary>
        /// A blank, inactive marker at the dashboard's origin; like a lamp, it lights by becoming
        /// active.
        /// </summary>
        static GameObject Indicator(GameObject parent, string name)
        {
            var g = Child(parent, name);
            g.SetActive(false);
            return g;
        }

        /// <summary>A rear-view mirror: a camera looking back, its picture flipped; off until the driver view shows it.</summary>
        static GameObject MirrorCameraObject(GameObject parent, string name, Vector3 position)
        {
            // The mirror camera is turned 180° about Y so it looks back along −Z. It has a 40°
            // field of view and renders into its own 128×128 texture with a 16-bit depth buffer;
            // the object starts inactive.
            var g = Child(parent, name, position);
            g.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            var camera = g.AddComponent<Camera>();
            camera.fieldOfView = 40f;
            camera.targetTexture = new RenderTexture(128, 128, 16);
            g.AddComponent<MirrorCamera>();
            g.SetActive(false);
            return g;
        }

        /// <summary>The interior and exterior detail VehicleLODController switches with the camera view.</summary>
        static void AddStockLod(GameObject root)
        {
            // Four detail objects, one for each LOD flag, so VehicleLODController has a high and a
            // low version of both the exterior and the interior to switch between.
            var lod = root.AddComponent<VehicleLODController>();
            lod.items.Add(LodItem(root, "ExteriorHigh", highExterior: true));
            lod.items.Add(LodItem(root, "ExteriorLow", lowExterior: true));
            lod.items.Add(LodItem(root, "InteriorHigh", highInterior: true));
            lod.items.Add(LodItem(root, "InteriorLow", lowInterior: true));
        }

        /// <summary>
        /// Every flag defaults to false, and each call here sets just one. Exterior items go on the
        /// "Exterior" layer; interior items keep the layer Child gives them.
        /// </summary>
        static VehicleLODController.LODItem LodItem(GameObject root, string name, bool highExterior = false, bool lowExterior = false, bool highInterior = false, bool lowInterior = false)
        {
            var g = Child(root, name);
            if (highExterior || lowExterior) g.layer = LayerMask.NameToLayer("Exterior");
            return new VehicleLODController.LODItem
            {
                Object = g.transform,
                HighExterior = highExterior,
                LowExterior = lowExterior,
                HighInterior = highInterior,
                LowInterior = lowInterior,
            };
        }

        /// <summary>The GreedyGame native-ad trigger box, which GameController sizes when the bus spawns.</summary>
        static void AddNativeAdTrigger(GameObject root)
        {
            // The trigger box keeps its default size here; BoxCollider's default is a 1 m cube at
            // the child's origin.
            var g = Child(root, "GreedyNativeTrigger");
            g.AddComponent<BoxCollider>().isTrigger = true;
            g.AddComponent<GreedyNativeTrigger>();
        }

        // ---- the mod vehicle ----------------------------------------------------------------------

        /// <summary>
        /// Driving's components on the mod vehicle prefab (the visual effects before the machine, which
        /// requires them): the view points, sounds, pause, input, machine, trip figures and the route's parts.
        /// </summary>
        static partial void AddModVehicleDriving(GameObject root)
        {
            // The mod vehicle prefab must already carry NORLANIAVehicle with its controller set,
            // since the next line dereferences both.
            var vehicle = root.GetComponent<NORLANIAVehicle>();
            // The brakes of a 12 t bus, as the stock bus's (a mod's own parameters may set others).
            vehicle.controller.maxBrakeForce = 48000f;
            // The driver view comes from the mod vehicle's own view point. No deck view is set,
            // whatever the mod contains.
            var view = root.AddComponent<EVP.VehicleViewConfig>();
            view.driverView = vehicle.driverViewPoint;

            AddBusAudio(root);
            // Mod buses use the mod variants of the visual effects and the machine, but take the
            // same audio, pause, input and SetMachine settings (Series.Mod) as the stock bus.
            root.AddComponent<BUSSIDVehicleVisualEffectsModVehicle>();
            root.AddComponent<BUSSIDRigidbodyPause>();
            root.AddComponent<BUSSIDVehicleStandardInput>().target = vehicle.controller;
            var machine = root.AddComponent<MachineControllerModVehicle>();
            SetMachine(machine, MachineController.Series.Mod);

            root.AddComponent<BusSpeedAnalyzer>();
            // The same route parts as the stock bus, with TriggerMonitor also off. No LOD, player
            // sign, livery body, collision penalty or accessory spots are added here.
            root.AddComponent<TriggerMonitor>().enabled = false;
            root.AddComponent<BUSSIDPlayerReservePoints>();
            root.AddComponent<BUSSIDPlayerFinder>();
            AddNativeAdTrigger(root);
        }

        // ---- the main camera ------------------------------------------------------------------------

        static partial void AddGameplayCamera()
        {
            // The camera controller that BuildMainCamera returns is not kept; GameController sets
            // the camera's target later.
            BuildMainCamera();
        }

        /// <summary>
        /// The main camera of the gameplay scene: it follows the player's bus (GameController sets its target)
        /// in smooth follow, driver view, deck view, top view or orbit; C changes the view.
        /// </summary>
        public static BUSSIDVehicleCameraController BuildMainCamera()
        {
            // The camera starts 5 m up and 10 m back from the world origin until it has a target.
            // The MainCamera tag is what lets Camera.main find it, which ShowDriving relies on.
            var g = new GameObject("MainCamera");
            g.tag = "MainCamera";
            g.transform.position = new Vector3(0f, 5f, -10f);
            var camera = g.AddComponent<Camera>();
            camera.fieldOfView = 60f;
            camera.farClipPlane = 2000f;
            // The AudioListener goes on the camera, so the bus's 3D sources are heard from the
            // camera's position.
            g.AddComponent<AudioListener>();
            var cameraController = g.AddComponent<BUSSIDVehicleCameraController>();
            // It starts in smooth follow, 14 m behind and 5 m above the target; the orbit view
            // keeps 16 m away, and the top view hovers 35 m up.
            cameraController.mode = BUSSIDVehicleCameraController.Mode.SmoothFollow;
            cameraController.followCenterOfMass = true;
            cameraController.smoothFollow.distance = 14f;
            cameraController.smoothFollow.height = 5f;
            cameraController.mouseOrbit.distance = 16f;
            cameraController.followTop.height = 35f;
            return cameraController;
        }

        // ---- the driving HUD --------------------------------------------------------------------------

        /// <summary>
        /// The touch rig's axes (steering, the combined pedal axis the reverse gear turns round, the two
        /// pedals) on the controller rig, and the HUD's buttons under it: gear, headlamp, signals, camera
        /// (its text the view number), the touch steering wheel and the floating ad button.
        /// </summary>
        static partial void BuildDrivingHud(UIController ui)
        {
            // The input rig goes on the UIController's controller rig object. The four axes are
            // added in a fixed order, each with scale 1.
            var rigObject = ui.controllerRig;
            var rig = rigObject.AddComponent<ControlFreak2.InputRig>();
            foreach (string axis in new[] { "Horizontal", "Vertical", "Fire2", "Fire3" })
            {
                rig.axes.Add(new ControlFreak2.InputRig.AxisConfig { name = axis, scale = 1f });
            }

            // The HUD's buttons are children of the same rig object. The head lamp has four
            // sprites, in the order off, near, far and dim.
            var hud = ui.CarInput;
            hud.gearAnimator = HudButton(rigObject, "Gear");
            hud.forwardGearSprite = HudSprite("gear_forward");
            hud.reverseGearSprite = HudSprite("gear_reverse");
            hud.headlampAnimator = HudButton(rigObject, "Headlamp");
            hud.headLampSprite = new[] { HudSprite("headlamp_off"), HudSprite("headlamp_near"), HudSprite("headlamp_far"), HudSprite("headlamp_dim") };
            hud.signalOnColor = new Color(0.2f, 1f, 0.2f, 1f);
            hud.signalOffColor = Color.white;
            hud.signalLeftAnimator = HudButton(rigObject, "SignalLeft");
            hud.signalRightAnimator = HudButton(rigObject, "SignalRight");
            hud.signalHazardAnimator = HudButton(rigObject, "SignalHazard");
            // cameraTotal, 5, matches the camera controller's five views, and the label starts at
            // "1/5" for the first view.
            hud.cameraTotal = 5;
            var cameraButton = HudButton(rigObject, "Camera");
            hud.cameraButtonText = Child<Text>(cameraButton.gameObject, "Label");
            hud.cameraButtonText.text = "1/5";

            // The touch steering wheel sits under the dynamic controller object, so it shows or
            // hides along with that object.
            hud.dynamicController = Child(rigObject, "TouchControls");
            hud.touchSteeringWheel = Child<ControlFreak2.TouchSteeringWheel>(hud.dynamicController, "SteeringWheel");

            // The floating ad button starts hidden and carries the unit name HudFloatUnit, which
            // the summary above ties to GreedyManager's list.
            var floatObject = Child(rigObject, "FloatUnit");
            floatObject.AddComponent<Image>();
            hud.floatUnitButton = floatObject.AddComponent<Button>();
            hud.floatUnitName = HudFloatUnit;
            floatObject.SetActive(false);
        }

        /// <summary>
        /// Each HUD button is a named child with an Image for the animator to drive; the animator
        /// component is what the HUD fields hold.
        /// </summary>
        static ControlFreak2.TouchButtonSpriteAnimator HudButton(GameObject parent, string name)
        {
            var g = Child(parent, name);
            g.AddComponent<Image>();
            return g.AddComponent<ControlFreak2.TouchButtonSpriteAnimator>();
        }

        /// <summary>
        /// A blank 4×4 sprite pivoted at its centre. Both the texture and the sprite carry the
        /// given name, so the art can be told apart by name.
        /// </summary>
        static Sprite HudSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // ---- show ---------------------------------------------------------------------------------

        /// <summary>The player's bus state for the start program's show: its controls, fuel, speed, trip figures and the camera view.</summary>
        public static void ShowDriving(StringBuilder sb)
        {
            // Without a GameController or a player bus, nothing is appended. Each component below
            // may be missing and is checked before it is read.
            GameController gc = GameController.Instance;
            GameObject bus = gc != null ? gc.playerBus : null;
            if (bus == null) return;

            var inv = CultureInfo.InvariantCulture;
            // GetComponent<MachineController> also finds a mod bus's MachineControllerModVehicle,
            // which derives from it.
            var machine = bus.GetComponent<MachineController>();
            var controller = bus.GetComponent<EVP.VehicleController>();
            var pause = bus.GetComponent<BUSSIDRigidbodyPause>();
            var analyzer = bus.GetComponent<BusSpeedAnalyzer>();
            var effects = bus.GetComponent<BUSSIDVehicleVisualEffects>();
            var audio = bus.GetComponent<BUSSIDVehicleAudio>();

            var p = bus.transform.position;
            // controller.speed is in m/s and × 3.6 turns it into km/h, so 27.78 shows as 100.0.
            // The heading is eulerAngles.y, from 0 to 360.
            sb.AppendLine(string.Format(inv, "bus {0}: position {1:0.0} {2:0.0} {3:0.0}, heading {4:0}, speed {5:0.0} km/h{6}",
                bus.name, p.x, p.y, p.z, bus.transform.eulerAngles.y, controller != null ? controller.speed * 3.6f : 0f,
                pause != null && pause.PausedState ? ", paused" : ""));
            if (machine != null)
            {
                // FuelLevel is cast to float for the format. A tank at 150 of 200 litres prints
                // "fuel: 150.0/200 l".
                sb.AppendLine(string.Format(inv, "bus engine: {0}{1}, gear: {2}, fuel: {3:0.0}/{4:0} l, parking brake: {5}",
                    machine.isEngineOn ? "on" : "off",
                    audio != null && audio.engineAudio != null && audio.engineAudio.isPlaying ? " (running sound)" : "",
                    machine.gearStateForward ? "forward" : "reverse",
                    (float)machine.FuelLevel, machine.capacity, machine.isParkingBrakeOn ? "on" : "off"));
                // Rear, signal and wiper states print as the runtime class name of their state
                // object, or "none" when there is none.
                sb.AppendLine(string.Format(inv, "bus lights: headlamp {0}, rear {1}, signal {2}, strobes {3}",
                    machine.headlamp, StateName(machine.rearStates), StateName(machine.signalStates), machine.isStrobesOn ? "on" : "off"));
                // The doors read "open" only when doorStates equals VehicleState.DOOR_OPEN; any
                // other state prints "closed".
                sb.AppendLine(string.Format(inv, "bus doors: {0}, wipers: {1}, throttle {2:0.##}, brake {3:0.##}, steer {4:0.##}, handbrake {5:0.##}",
                    machine.doorStates == VehicleState.DOOR_OPEN ? "open" : "closed", StateName(machine.wiperState),
                    Input(controller, x => x.throttleInput), Input(controller, x => x.brakeInput),
                    Input(controller, x => x.steerInput), Input(controller, x => x.handbrakeInput)));
            }
            if (effects != null)
            {
                sb.AppendLine("bus lamps lit: " + LitLamps(effects));
            }
            // The mod parts print only for a bus carrying NORLANIAVehicle, so a stock bus shows no
            // mod lines.
            var mod = bus.GetComponent<NORLANIAVehicle>();
            if (mod != null)
            {
                ShowModVehicle(sb, mod);
            }
            if (analyzer != null)
            {
                sb.AppendLine(string.Format(inv, "bus trip: average {0:0.0} km/h, top {1:0.0} km/h", analyzer.AverageSpeed, analyzer.MaxSpeed));
            }
            // Mathf.DeltaAngle maps the camera's eulerAngles.x into −180..180, so 350 prints as
            // pitch −10. With a LOD controller present, the line lists the detail objects active
            // in themselves and shows "detail: " even when none is active.
            var cam = Camera.main != null ? Camera.main.GetComponent<BUSSIDVehicleCameraController>() : null;
            if (cam != null)
            {
                var c = cam.transform.position;
                var lod = bus.GetComponent<VehicleLODController>();
                var detail = new System.Collections.Generic.List<string>();
                if (lod != null)
                {
                    foreach (var item in lod.items)
                    {
                        if (item.Object != null && item.Object.gameObject.activeSelf) detail.Add(item.Object.name);
                    }
                }
                sb.AppendLine(string.Format(inv, "camera: {0} at {1:0.0} {2:0.0} {3:0.0}, heading {4:0}, pitch {5:0}{6}",
                    cam.mode, c.x, c.y, c.z, cam.transform.eulerAngles.y, Mathf.DeltaAngle(0f, cam.transform.eulerAngles.x),
                    lod != null ? ", detail: " + string.Join(", ", detail) : ""));
            }
        }

        /// <summary>A mod bus's own parts: engine and gauges, gearbox, steering wheel, lamps, lights, doors, wipers, mirrors and sound.</summary>
        static void ShowModVehicle(StringBuilder sb, NORLANIAVehicle v)
        {
            var inv = CultureInfo.InvariantCulture;
            // The gearbox reported is the manual one when the vehicle is set to manual, otherwise
            // the automatic one.
            var gearbox = v.IsManualTransmission ? v.manualTransmission : v.autoTransmission;
            // The rpm gauge value comes from the delta function of the first Arrow_RPM part's
            // animator; it reads 0 when there is no such part or function.
            var rpmArrow = FindPart(v, VehiclePart.PartType.Arrow_RPM);
            var wheel = v.GetComponentInChildren<VehicleSteeringWheel>();
            // "starter" takes precedence over "running". The steering wheel's angle comes from
            // Quaternion.Angle, so it runs from 0 to 180 with no sign: left and right turns look
            // the same.
            sb.AppendLine(string.Format(inv, "mod engine: {0}, rpm {1:0}, rpm gauge {2:0.00}, gear {3} ({4}{5}), steering wheel {6:0}",
                v.engine.isStarterRunning ? "starter" : v.engine.isEngineRunning ? "running" : "off", v.engine.RPM,
                rpmArrow != null && rpmArrow.GetDeltaFunc != null ? rpmArrow.GetDeltaFunc() : 0f, gearbox.currentGearName,
                v.IsManualTransmission ? "manual" : "automatic", gearbox.isShifting ? ", shifting" : "",
                wheel != null ? Quaternion.Angle(Quaternion.identity, wheel.transform.localRotation) : 0f));
            // The hazard (alarm) lists both signals as well as "hazard". Lit or dark follows the
            // shared turn relay, so hazard with the relay off prints "left signal (dark), right
            // signal (dark), hazard".
            var on = v.lamps.isOn;
            var lit = new System.Collections.Generic.List<string>();
            if (on.headlightNear) lit.Add("near");
            if (on.headlightFar) lit.Add("far");
            if (on.dim) lit.Add("dim");
            if (on.leftSignal || on.alarm) lit.Add(v.lamps.TurnRelayIsOn ? "left signal (lit)" : "left signal (dark)");
            if (on.rightSignal || on.alarm) lit.Add(v.lamps.TurnRelayIsOn ? "right signal (lit)" : "right signal (dark)");
            if (on.alarm) lit.Add("hazard");
            var mirrors = new System.Collections.Generic.List<string>();
            // Only mirrors whose camera exists and is enabled are listed, by their type name.
            foreach (var m in v.mirrors.mirrors)
            {
                if (m.camera != null && m.camera.enabled) mirrors.Add(m.type.ToString());
            }
            // The engine sound is looked up under the sounds object, with "silent" when none is
            // found. Without a rain material copy, the swept range prints 0.00-0.00.
            var sound = v.sounds.GetComponentInChildren<RealisticEngineSound>();
            var rain = v.wipers._rainDropMaterialCopy;
            // The doors print "open" when fully open, "opening" when opened but not yet full, and
            // otherwise "closed".
            sb.AppendLine(string.Format(inv, "mod lamps: {0}; headlights near {1}, far {2}; doors {3}; wipers {4} (speed {5:0.##}, pause {6:0.##}), rain {7}, swept {8:0.00}-{9:0.00}; mirror cameras rendering: {10}; sound {11}",
                lit.Count == 0 ? "none" : string.Join(", ", lit), v.lights.near.enabled ? "on" : "off", v.lights.far.enabled ? "on" : "off",
                v.doors.isFullOpened ? "open" : v.doors.opened ? "opening" : "closed", v.wipers.isOn ? "on" : "off", v.wipers.speed, v.wipers.pause,
                v.wipers.rainIsOn ? "on" : "off", rain != null ? rain.GetFloat("_RWiperFrom") : 0f, rain != null ? rain.GetFloat("_RWiperTo") : 0f,
                mirrors.Count == 0 ? "none" : string.Join(", ", mirrors),
                sound != null ? string.Format(inv, "{0:0} rpm", sound.engineCurrentRPM) : "silent"));
        }

        /// <summary>
        /// Inactive children are searched too. The first part of the requested type wins, and its
        /// TransformAnimator may itself be null.
        /// </summary>
        static TransformAnimator FindPart(NORLANIAVehicle v, VehiclePart.PartType type)
        {
            foreach (var part in v.GetComponentsInChildren<VehiclePart>(true))
            {
                if (part.partType == type) return part.GetComponent<TransformAnimator>();
            }
            return null;
        }

        // An input as shown: 0 for none (never "-0").
        static float Input(EVP.VehicleController controller, System.Func<EVP.VehicleController, float> input) =>
            controller == null ? 0f : input(controller) + 0f;

        /// <summary>
        /// Any non-null state prints as its class name, which is how rear, signal and wiper states
        /// read in the show.
        /// </summary>
        static string StateName(VehicleState state) => state == null ? "none" : state.GetType().Name;

        /// <summary>
        /// Fifteen objects are checked: nine lamps and six indicators. A lamp counts as lit when it
        /// is active in itself, even if a parent is inactive; stock bus names come out as built,
        /// for example "NearLight".
        /// </summary>
        static string LitLamps(BUSSIDVehicleVisualEffects e)
        {
            var lit = new System.Collections.Generic.List<string>();
            foreach (var g in new[] { e.nearLight, e.farLight, e.brakeLights, e.tailLights, e.cityLights, e.reverseLights,
                e.leftSignalLights, e.rightSignalLights, e.strobeLights, e.nearLightIndicator, e.farlightIndicator,
                e.fuelIndicator, e.hazardIndicator, e.doorIndicator, e.parkIndicator })
            {
                if (g != null && g.activeSelf) lit.Add(g.name);
            }
            return lit.Count == 0 ? "none" : string.Join(", ", lit);
        }
    }
}
