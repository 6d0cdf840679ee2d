// Mod vehicles in the start program: the vehicle prefab that VehicleSettings names and the assets it refers to.
using UnityEngine;

namespace Host
{
    public static partial class Registry
    {
        static partial void RegisterVehicles()
        {
            Engine.RegisterPrefab("Vehicle/NORLANIAVehicle", BuildModVehiclePrefab);
            Engine.RegisterAsset("Vehicle/DefaultGlow", () => new Texture2D(4, 4));
            Engine.RegisterAsset("Vehicle/GPS", () => new Texture2D(4, 4));
            // Three rain-drop textures, RainDrops0 to RainDrops2.
            for (int i = 0; i < 3; i++) Engine.RegisterAsset("Vehicle/RainDrops" + i, () => new Texture2D(4, 4));
            // 128×128, with no depth buffer.
            Engine.RegisterAsset("Vehicle/RainDropsBuffer", () => new RenderTexture(128, 128, 0));
            Engine.RegisterAsset("Vehicle/Glass", () => new Material(Shader.Find("BUSSID/Vehicle/Glass")));
            Engine.RegisterAsset("Vehicle/RainDrop", () => new Material(Shader.Find("BUSSID/Vehicle/RainDrop")));
            Engine.RegisterAsset("Vehicle/RainClear", () => new Material(Shader.Find("BUSSID/Vehicle/RainClear")));
            // The two engine sounds loop and carry RealisticEngineSound; the starter is a single
            // clip with neither.
            Engine.RegisterPrefab("Vehicle/Sounds/bus", () => EngineSound("bus"));
            Engine.RegisterPrefab("Vehicle/Sounds/bus_int", () => EngineSound("bus_int"));
            Engine.RegisterPrefab("Vehicle/Sounds/starter", () =>
            {
                var g = new GameObject("starter");
                g.AddComponent<AudioSource>().clip = new AudioClip("starter", 1f);
                return g;
            });
        }

        static GameObject EngineSound(string name)
        {
            var g = new GameObject(name);
            g.AddComponent<AudioSource>().loop = true;
            g.AddComponent<RealisticEngineSound>();
            return g;
        }

        /// <summary>The vehicle that NORLANIAVehicle.Create clones: its systems, physics and controller; the model comes from the mod file.</summary>
        static GameObject BuildModVehiclePrefab()
        {
            var root = new GameObject("NORLANIAVehicle");
            var body = root.AddComponent<Rigidbody>();
            // The same 12 t as the stock bus. The collider keeps its default size, since the model
            // comes from the mod file.
            body.mass = 12000f;
            root.AddComponent<BoxCollider>();
            var controller = root.AddComponent<EVP.VehicleController>();
            var vehicle = root.AddComponent<NORLANIAVehicle>();
            vehicle.rigidBody = body;
            vehicle.controller = controller;
            vehicle.doors = root.AddComponent<VehicleDoors>();
            vehicle.mirrors = root.AddComponent<VehicleMirrors>();
            vehicle.lamps = Child<VehicleLamps>(root, "_Lamps");
            // The near and far lights start disabled; ShowModVehicle reports their enabled flag.
            vehicle.lights = Child<VehicleLights>(root, "_Lights", new Vector3(0f, 1f, 5f));
            vehicle.lights.near = Child<Light>(vehicle.lights.gameObject, "Near");
            vehicle.lights.far = Child<Light>(vehicle.lights.gameObject, "Far");
            vehicle.lights.near.type = vehicle.lights.far.type = LightType.Spot;
            vehicle.lights.near.enabled = vehicle.lights.far.enabled = false;
            vehicle.wipers = Child<VehicleWipers>(root, "_Wipers");
            vehicle.sounds = Child<VehicleSounds>(root, "_Sounds");
            vehicle.autoTransmission = Child<VehicleTransmission>(root, "_AutoTransmission");
            vehicle.manualTransmission = Child<VehicleTransmission>(root, "_ManualTransmission");
            // Only the manual gearbox is switched off automatic; the other keeps its default.
            vehicle.manualTransmission.automatic = false;
            vehicle.engine = Child<VehicleEngine>(root, "_Engine");
            Child<VehicleParameters>(root, "_Parameters");
            var livery = Child(root, "_LiveryTexture");
            livery.AddComponent<VehicleLiveryTexture>();
            livery.AddComponent<BusTextureModVehicle>();
            // The default driver point sits on the left at x -0.8, unlike the stock bus's +0.75.
            vehicle.driverViewPoint = Child<DriverViewPointVehiclePart>(root, "_DriverViewPoint", new Vector3(-0.8f, 2f, 4.5f)).transform;
            // Driving's components go on last because they read the controller and the driver view
            // point set above.
            AddModVehicleDriving(root);
            return root;
        }

        /// <summary>What the driving part of the game puts on the vehicle prefab.</summary>
        static partial void AddModVehicleDriving(GameObject root);
    }
}
