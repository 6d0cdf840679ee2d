// The vehicle file format: writing, reading back, damaged files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModelFile;
using UnityEngine;
using Xunit;

public class VehicleFileTests
{
    /// <summary>A part with a Vector2 field.</summary>
    public class TilingPart : VehiclePart
    {
        /// <summary>
        /// EditableField marks the field for AddObjectFields to write and LoadObjectFields to read.
        /// A Vector2 exercises a field type other than the view point's Vector3.
        /// </summary>
        [EditableField]
        public Vector2 tiling;
    }

    /// <summary>A PNG header of the given size and colour type, then some bytes.</summary>
    public static byte[] Png(int w, int h, byte colourType = 6)
    {
        var b = new List<byte> { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
        // Width and height go in as four bytes each, highest byte first, so w = 8 gives 0, 0, 0,
        // 8. Two bytes follow: 8 and the colour type.
        b.AddRange(new[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, (byte)8, colourType });
        // Twenty bytes counting 0 to 19 follow.
        b.AddRange(Enumerable.Range(0, 20).Select(i => (byte)i));
        return b.ToArray();
    }

    /// <summary>A model tree: a scaled root with a mesh, a material and a texture, and a child.</summary>
    public static GameObject Model(string textureName = "body")
    {
        var root = new GameObject("Bus");
        // The root's position and scale, the child's local pose, the mesh, the colour and the
        // texture are all compared after the read.
        root.transform.position = new Vector3(1, 2, 3);
        root.transform.localScale = new Vector3(2, 2, 2);
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
        mesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back };
        // The texture is created at 2 by 2. Loading the 8 by 4 header gives it the width 8 that
        // the read later checks.
        var tex = new Texture2D(2, 2) { name = textureName };
        tex.LoadImage(Png(8, 4));
        var mat = new Material(Shader.Find("Standard")) { name = "Paint", color = new Color(0.2f, 0.4f, 0.6f, 1f), mainTexture = tex };
        root.AddComponent<MeshFilter>().sharedMesh = mesh;
        root.AddComponent<MeshRenderer>().sharedMaterial = mat;
        var wheel = new GameObject("Wheel_FL");
        // false keeps the child's local values clear of the root's scale of 2, so the child reads
        // back with scale one.
        wheel.transform.SetParent(root.transform, false);
        wheel.transform.localPosition = new Vector3(1, 0, 2);
        wheel.transform.localRotation = Quaternion.Euler(0, 90, 0);
        wheel.AddComponent<MeshFilter>().sharedMesh = mesh;
        // Root and child share one mesh and one material.
        wheel.AddComponent<MeshRenderer>().sharedMaterial = mat;
        return root;
    }

    /// <summary>Writes a vehicle file as the mod tool does: the parts' fields as header, the model as content.</summary>
    public static void Write(string path, GameObject model, Dictionary<string, VehiclePart.PartType> types, params VehiclePart[] parts)
    {
        // Each part becomes a field group keyed by its name. Two parts with one name would make
        // Dictionary.Add throw.
        var data = new VehicleData { partTypes = types, parts = new Dictionary<string, EditableFieldGroup>() };
        foreach (var p in parts)
        {
            var group = new EditableFieldGroup();
            group.AddObjectFields(p);
            data.parts.Add(p.name, group);
        }
        var mf = new MFModel();
        mf.AddGameObject(model);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The parts data is passed as the header and the model as the content, the order in which
        // ReadFile's callback hands back h and c.
        ByteFile.SeriliazeToFile(path, 1, 1, ByteSeriliazer.Seriliaze(data), ByteSeriliazer.Seriliaze(mf));
    }

    [Fact]
    public void WrittenFileReadsBackAsTheSameVehicleAndModel()
    {
        Engine.Reset();
        // A fresh folder keeps each run apart; Write creates it.
        string path = Path.Combine(Path.GetTempPath(), "vf-" + Guid.NewGuid().ToString("N"), "bus.bussidvehicle");
        var partsObject = new GameObject("Parts");
        var wheel = partsObject.AddComponent<WheelVehiclePart>();
        // Setting a component's name renames its GameObject, so this part is keyed Wheel_FL while
        // the others take their own objects' names.
        wheel.name = "Wheel_FL";
        wheel.partType = VehiclePart.PartType.Wheel;
        wheel.lodType = VehiclePart.LODType.ExteriorLowRes;
        wheel.steer = true;
        var view = new GameObject("_DriverViewPoint").AddComponent<DriverViewPointVehiclePart>();
        view.localPosition = new Vector3(-1, 2, 3);
        var livery = new GameObject("_LiveryTexture").AddComponent<VehicleLiveryTexture>();
        livery.liveryTextureName = "body";
        var wheelShape = new GameObject("_Steering").AddComponent<VehicleSteeringWheel>();
        wheelShape.steeringMaxAngle = 45f;
        var tiling = new GameObject("_Tiling").AddComponent<TilingPart>();
        tiling.tiling = new Vector2(2, 0.5f);
        var model = Model();
        // Only Wheel_FL gets an entry in the part-type map.
        Write(path, model, new Dictionary<string, VehiclePart.PartType> { { "Wheel_FL", VehiclePart.PartType.Wheel } }, wheel, view, livery, wheelShape, tiling);

        // Starts at FileNotExist, so a callback that never runs fails the Success check.
        ByteFile.ReadResult result = ByteFile.ReadResult.FileNotExist;
        byte[] header = null, content = null;
        ByteFile.ReadFile(path, true, true, (r, fh, h, c) => { result = r; header = h; content = c; });
        Assert.Equal(ByteFile.ReadResult.Success, result);

        var data = VehicleData.Load(header);
        Assert.Equal(VehiclePart.PartType.Wheel, data.partTypes["Wheel_FL"]);
        // Fields are loaded into new components, so each value must have come from the file.
        var freshWheel = new GameObject("W").AddComponent<WheelVehiclePart>();
        data.parts["Wheel_FL"].LoadObjectFields(freshWheel);
        Assert.Equal(VehiclePart.PartType.Wheel, freshWheel.partType);
        Assert.Equal(VehiclePart.LODType.ExteriorLowRes, freshWheel.lodType);
        Assert.True(freshWheel.steer);
        var freshView = new GameObject("V").AddComponent<DriverViewPointVehiclePart>();
        data.parts["_DriverViewPoint"].LoadObjectFields(freshView);
        Assert.Equal(new Vector3(-1, 2, 3), freshView.localPosition);
        var freshLivery = new GameObject("L").AddComponent<VehicleLiveryTexture>();
        data.parts["_LiveryTexture"].LoadObjectFields(freshLivery);
        Assert.Equal("body", freshLivery.liveryTextureName);
        var freshShape = new GameObject("S").AddComponent<VehicleSteeringWheel>();
        data.parts["_Steering"].LoadObjectFields(freshShape);
        Assert.Equal(45f, freshShape.steeringMaxAngle);
        var freshTiling = new GameObject("T").AddComponent<TilingPart>();
        data.parts["_Tiling"].LoadObjectFields(freshTiling);
        Assert.Equal(new Vector2(2, 0.5f), freshTiling.tiling);

        var mf = ByteSeriliazer.Deseriliaze<MFModel>(content);
        var created = MFModelCreator.Create(mf, new Dictionary<string, Shader> { { "Standard", Shader.Find("Standard") } });
        // Single requires exactly one created root; the wheel comes back as its child.
        var root = created.gameObjects.Single().Value;
        Assert.Equal("Bus", root.name);
        Assert.Equal(new Vector3(1, 2, 3), root.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), root.transform.localScale);
        var child = root.transform.GetChild(0);
        Assert.Equal("Wheel_FL", child.name);
        Assert.Equal(new Vector3(1, 0, 2), child.localPosition);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), child.localRotation) < 0.01f);
        Assert.Equal(Vector3.one, child.localScale);
        var mesh = child.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(new[] { Vector3.zero, Vector3.up, Vector3.right }, mesh.vertices);
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        var mat = root.GetComponent<MeshRenderer>().sharedMaterials.Single();
        Assert.Equal("Standard", mat.shader.name);
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), mat.GetColor("_Color"));
        var tex = (Texture2D)mat.GetTexture("_MainTex");
        Assert.Equal("body", tex.name);
        // The texture must encode back to exactly the bytes that were loaded.
        Assert.Equal(Png(8, 4), tex.EncodeToPNG());
        Assert.Equal(8, tex.width);
    }

    [Fact]
    public void DamagedOrMissingFilesGiveTheErrorResult()
    {
        string dir = Path.Combine(Path.GetTempPath(), "vf-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        ByteFile.ReadResult Read(string p)
        {
            // Starts at Success, so a callback that never runs fails each of the error checks
            // below.
            ByteFile.ReadResult r = ByteFile.ReadResult.Success;
            ByteFile.ReadFile(p, true, true, (res, fh, h, c) => r = res);
            return r;
        }

        Assert.Equal(ByteFile.ReadResult.FileNotExist, Read(Path.Combine(dir, "none.bussidvehicle")));

        string badPrefix = Path.Combine(dir, "prefix.bussidvehicle");
        // A leading int of 100000 followed by sixteen zero bytes is rejected as an unsupported
        // type.
        File.WriteAllBytes(badPrefix, BitConverter.GetBytes(100000).Concat(new byte[16]).ToArray());
        Assert.Equal(ByteFile.ReadResult.FileTypeNotSupported, Read(badPrefix));

        string shortContent = Path.Combine(dir, "short.bussidvehicle");
        ByteFile.SeriliazeToFile(shortContent, 1, 1, new byte[] { 1, 2, 3 }, new byte[50]);
        var bytes = File.ReadAllBytes(shortContent);
        // Cutting the last 10 of the 50 content bytes gives the same result as a bad prefix.
        File.WriteAllBytes(shortContent, bytes.Take(bytes.Length - 10).ToArray());
        Assert.Equal(ByteFile.ReadResult.FileTypeNotSupported, Read(shortContent));

        // A write that fails partway (a full disk) still lets the file go.
        Assert.ThrowsAny<IOException>(() => ByteFile.SeriliazeToFile("/dev/full", 1, 1, new byte[3], new byte[10000]));
        // Opening with FileShare.None throws if an earlier stream still holds the file, so getting
        // here shows the handle was released.
        new FileStream("/dev/full", FileMode.Open, FileAccess.Write, FileShare.None).Dispose();
    }
}
