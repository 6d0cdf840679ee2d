// Mod vehicles: listing the installed ones, loading one for the garage and for driving.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModVehicleTests
{
    /// <summary>
    /// Path.Combine with the default empty subFolder gives this folder itself.
    /// </summary>
    public static string ModsFolder => Path.Combine(DeadMosquito.AndroidGoodies.AGEnvironment.ExternalStorageDirectoryPath, "BUSSID/Mods");

    /// <summary>
    /// Each part is a one-triangle mesh that shares the parent's material, so the parent must carry
    /// a MeshRenderer and every part shows the same livery texture.
    /// </summary>
    static GameObject Part(GameObject parent, string name, Vector3 pos)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = pos;
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
        g.AddComponent<MeshFilter>().sharedMesh = mesh;
        g.AddComponent<MeshRenderer>().sharedMaterial = parent.GetComponent<MeshRenderer>().sharedMaterial;
        return g;
    }

    /// <summary>Writes a small bus as the mod tool does: body, wheels, lamps, a door, a wiper, glass, a mirror, a steering wheel and gauges.</summary>
    public static string WriteBus(string name, string subFolder = "", bool collider = true)
    {
        // The first child of this model is renamed Wheel_FL below, so the model must have at least
        // one child or GetChild throws.
        var model = VehicleFileTests.Model("livery");
        // Maps each child's name to its role; the keys must match the names of the meshes created
        // below.
        var types = new Dictionary<string, VehiclePart.PartType>
        {
            { "Body", VehiclePart.PartType.Collider }, { "Wheel_FL", VehiclePart.PartType.Wheel }, { "Wheel_FR", VehiclePart.PartType.Wheel },
            { "Wheel_RL", VehiclePart.PartType.Wheel }, { "Wheel_RR", VehiclePart.PartType.Wheel }, { "BrakeLamp", VehiclePart.PartType.Lamp_Brake },
            { "TurnLeft", VehiclePart.PartType.Lamp_Turn_Left }, { "TurnRight", VehiclePart.PartType.Lamp_Turn_Right }, { "Door", VehiclePart.PartType.Door_Front },
            { "WiperLeft", VehiclePart.PartType.Wiper_Left }, { "Windscreen", VehiclePart.PartType.RainGlass }, { "MirrorLeft", VehiclePart.PartType.Mirror_Left },
            { "SteeringWheel", VehiclePart.PartType.SteeringWheel }, { "RpmArrow", VehiclePart.PartType.Arrow_RPM }, { "SpeedArrow", VehiclePart.PartType.Arrow_Speed },
        };
        // Without a collider only the Body's type entry goes; the Body mesh is still added, just
        // untyped.
        if (!collider) types.Remove("Body");
        model.transform.GetChild(0).name = "Wheel_FL";
        Part(model, "Body", Vector3.zero);
        Part(model, "Wheel_FR", new Vector3(-1, 0, 2));
        Part(model, "Wheel_RL", new Vector3(1, 0, -2));
        Part(model, "Wheel_RR", new Vector3(-1, 0, -2));
        foreach (var n in new[] { "BrakeLamp", "TurnLeft", "TurnRight", "Door", "WiperLeft", "Windscreen", "MirrorLeft", "SteeringWheel", "RpmArrow", "SpeedArrow" })
            Part(model, n, Vector3.zero);
        var parts = new List<VehiclePart>();
        foreach (var kv in types)
        {
            var p = VehiclePart.AddPartComponentMatchedType(new GameObject(kv.Key), kv.Value);
            p.partType = kv.Value;
            p.lodType = VehiclePart.LODType.ExteriorHiRes;
            // Only names containing "_F" steer: Wheel_FL and Wheel_FR steer, while Wheel_RL and
            // Wheel_RR drive and hold the handbrake.
            if (p is WheelVehiclePart w) { w.steer = kv.Key.Contains("_F"); w.drive = w.handbrake = !w.steer; }
            if (p is DoorVehiclePart d) d.RotationShift = new Vector3(0, 90, 0);
            if (p is IndicatorArrowVehiclePart a) a.RotationShift = new Vector3(0, 0, -180);
            if (p is WiperVehiclePart wp) wp.RotationShift = new Vector3(0, 0, 80);
            parts.Add(p);
        }
        // The texture name matches the "livery" texture the model was built with, which is what
        // the preview and drive assertions check.
        var livery = new GameObject("_LiveryTexture").AddComponent<VehicleLiveryTexture>();
        livery.liveryTextureName = "livery";
        parts.Add(livery);
        string path = Path.Combine(ModsFolder, subFolder, name + ".bussidvehicle");
        // parts is keyed by GameObject name, and Dictionary.Add throws on a duplicate, so every
        // part name must be unique.
        var data = new VehicleData { partTypes = types, parts = new Dictionary<string, EditableFieldGroup>() };
        foreach (var p in parts)
        {
            var group = new EditableFieldGroup();
            group.AddObjectFields(p);
            data.parts.Add(p.name, group);
        }
        var mf = new ModelFile.MFModel();
        mf.AddGameObject(model);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        ByteFile.SeriliazeToFile(path, 1, 1, ByteSeriliazer.Seriliaze(data), ByteSeriliazer.Seriliaze(mf));
        // The file now holds the model and part data, so the scene objects built here are
        // destroyed at once and the scene keeps none of them.
        Object.DestroyImmediate(model);
        foreach (var p in parts) Object.DestroyImmediate(p.gameObject);
        return path;
    }

    [Fact]
    public void InstalledModsAreListedAndDamagedOnesLeftOut()
    {
        World.Start();
        // Nothing is installed yet: either the folder does not exist or it has no files.
        Assert.False(Directory.Exists(ModsFolder) && Directory.GetFiles(ModsFolder).Length > 0);
        ModSystem.LoadInstalledVehicleNames();
        Assert.True(Directory.Exists(ModsFolder));
        WriteBus("Shuttle");
        // A bus in a subfolder is still listed, so listing looks below the top folder.
        WriteBus("Coach2", "More");
        File.WriteAllBytes(Path.Combine(ModsFolder, "Broken.bussidvehicle"), new byte[] { 1, 2, 3 });
        ModSystem.LoadInstalledVehicleNames();
        // Sorted before comparing because the listing order is not what is checked; the three-byte
        // Broken file must be absent.
        Assert.Equal(new[] { "Coach2", "Shuttle" }, ModSystem.I.installedVehicles.Select(v => v.fileName).OrderBy(n => n));
        // A mods folder that is gone and cannot be made again lists nothing.
        string bussid = Path.GetDirectoryName(ModsFolder);
        Directory.Delete(bussid, true);
        // A file now takes the BUSSID folder's place, so the mods folder cannot be created again.
        File.WriteAllText(bussid, "not a folder");
        ModSystem.LoadInstalledVehicleNames();
        Assert.Empty(ModSystem.I.installedVehicles);
        Assert.True(ModSystem.IsModVehicleId("MOD_Shuttle"));
        Assert.False(ModSystem.IsModVehicleId("CityBus"));
        // The prefix alone is not enough: "MOD_" with no name after it is not a mod id.
        Assert.False(ModSystem.IsModVehicleId("MOD_"));
    }

    [Fact]
    public void AModLoadsAsAGaragePreviewWithItsLivery()
    {
        World.Start();
        WriteBus("Coach2", "More");
        var preview = ModSystem.LoadVehicle("MOD_Coach2");
        Assert.NotNull(preview);
        // Without the driving flag the load returns only a preview, with no NORLANIAVehicle on it.
        Assert.Null(preview.GetComponent<NORLANIAVehicle>());
        Assert.NotNull(preview.transform.Find("Door"));
        var renderer = preview.GetComponent<MeshRenderer>();
        Assert.Equal("livery", renderer.sharedMaterial.mainTexture.name);
        var texture = preview.GetComponent<BusTextureModVehicle>();
        var custom = new Texture2D(4, 4) { name = "custom" };
        texture.SetLiveryTexture(custom);
        // The custom texture object itself goes on the shared material, and RevertTexture restores
        // the mod's own livery.
        Assert.Same(custom, renderer.sharedMaterial.mainTexture);
        texture.RevertTexture();
        Assert.Equal("livery", renderer.sharedMaterial.mainTexture.name);
    }

    [Fact]
    public void AnInactivePartOfTheModelIsTypedToo()
    {
        World.Start();
        var model = new GameObject("Prefab");
        var door = new GameObject("Door");
        door.transform.SetParent(model.transform, false);
        // The door starts inactive, and Create must still give it its typed part component.
        door.SetActive(false);
        var data = new VehicleData { partTypes = new Dictionary<string, VehiclePart.PartType> { { "Door", VehiclePart.PartType.Door_Front } }, parts = new Dictionary<string, EditableFieldGroup>() };
        NORLANIAVehicle.Create(new VehicleCreationContent { name = "Van", prefab = model, usePrefabAsModel = true, vehicleData = data });
        Assert.IsType<DoorVehiclePart>(door.GetComponent<VehiclePart>());
    }

    [Fact]
    public void AModLoadsForDrivingWithItsPartsRegistered()
    {
        World.Start();
        WriteBus("Shuttle");
        var go = ModSystem.LoadVehicle("MOD_Shuttle", true);
        var vehicle = go.GetComponent<NORLANIAVehicle>();
        Assert.NotNull(vehicle);
        Assert.IsType<DoorVehiclePart>(vehicle.model.transform.Find("Door").GetComponent<VehiclePart>());
        // Four wheels are registered, two of them steering: the front pair, per WriteBus's "_F"
        // rule.
        Assert.Equal(4, vehicle.controller.wheels.Length);
        Assert.True(vehicle.controller.enabled);
        Assert.False(vehicle.rigidBody.isKinematic);
        Assert.Equal(2, vehicle.controller.wheels.Count(w => w.steer));
        Assert.Single(vehicle.lamps.brake.renderers);
        Assert.Single(vehicle.mirrors.mirrors);
        var door = vehicle.model.transform.Find("Door").GetComponent<TransformAnimator>();
        Assert.NotNull(door.GetDeltaFunc);
        // The door's rotation shift is the one WriteBus stored in the file, read back for driving.
        Assert.Equal(new Vector3(0, 90, 0), door.RotationShift);
        Assert.NotNull(vehicle.model.transform.Find("WiperLeft").GetComponent<TransformAnimator>().GetDeltaFunc);
        Assert.Equal("livery", go.GetComponentInChildren<BusTextureModVehicle>().liveryTextureName);
        go.transform.position = new Vector3(10, 0, 10);
        // ResetPosition moves the bus from (10, 0, 10) back to the origin.
        vehicle.ResetPosition();
        Assert.Equal(Vector3.zero, go.transform.position);
        // The door is an ExteriorHiRes part: at level 0 its renderer is off and at level 1 it is
        // on again.
        vehicle.UpdateLodVisibility(true, 0);
        Assert.False(vehicle.model.transform.Find("Door").GetComponent<MeshRenderer>().enabled);
        vehicle.UpdateLodVisibility(true, 1);
        Assert.True(vehicle.model.transform.Find("Door").GetComponent<MeshRenderer>().enabled);
    }
}
