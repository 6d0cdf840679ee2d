/*
 * Captures a Unity GameObject hierarchy as serializable data. Meshes, materials, textures and
 * objects each sit in a dictionary keyed by the source object's instance ID. AddGameObject walks
 * the hierarchy depth first, stores each node's name and transform, saves each shared mesh and
 * material once, and nests child nodes inside their parent, so only the root goes into
 * gameObjects. CreateMaterial records a fixed set of properties and encodes the referenced
 * textures through MFTexture. The MFVector types and MFUtil extensions turn Unity vectors,
 * quaternions and colors into plain float structs, and GetShadersNames lists the shaders a loader
 * must supply.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ModelFile
{
    [System.Serializable]
    public class MFModel
    {
        public Dictionary<int, MFTexture> textures = new Dictionary<int, MFTexture>();
        public Dictionary<int, MFMaterial> materials = new Dictionary<int, MFMaterial>();
        public Dictionary<int, MFMesh> meshes = new Dictionary<int, MFMesh>();
        public Dictionary<int, MFGameObject> gameObjects = new Dictionary<int, MFGameObject>();

        /// <summary>
        /// Only the root is registered under its instance ID, and adding the same root twice makes
        /// Dictionary.Add throw.
        /// </summary>
        public MFGameObject AddGameObject(GameObject go)
        {
            var data = CreateGameObjectDataRecursive(go);
            gameObjects.Add(go.GetInstanceID(), data);
            return data;
        }

        /// <summary>
        /// Builds the node for go, attaches it to the parent's children when a parent is given, and
        /// recurses into every child in transform order.
        /// </summary>
        private MFGameObject CreateGameObjectDataRecursive(GameObject go, MFGameObject parent = null)
        {
            int goId = go.GetInstanceID();
            MFGameObject dgo = new MFGameObject();
            dgo.name = go.name;
            // position and rotation are world-space values, while localScale is relative to the
            // parent.
            dgo.position = go.transform.position.ToVector3Data();
            dgo.rotation = go.transform.rotation.ToVector4Data();
            dgo.localScale = go.transform.localScale.ToVector3Data();
            if (parent != null)
            {
                parent.children.Add(dgo);
            }

            MeshFilter mf = go.GetComponent<MeshFilter>();
            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            // A node gets mesh data only when it has a MeshFilter with a shared mesh and a
            // MeshRenderer with a shared material. Otherwise meshId keeps its default of 0 and
            // materialsIds stays null.
            if (mf && mf.sharedMesh && mr && mr.sharedMaterial)
            {
                int meshId = mf.sharedMesh.GetInstanceID();

                //Save mesh
                MFMesh dm = FindMesh(meshId);
                // Meshes are keyed by instance ID, so objects that share one Mesh share one MFMesh
                // entry.
                if (dm == null)
                {
                    dm = new MFMesh(mf.sharedMesh);
                    meshes.Add(meshId, dm);
                }

                dgo.meshId = meshId;

                //Save materials
                Material[] usedMaterials = (from m in mr.sharedMaterials where m != null select m).ToArray();
                // Null material slots are dropped, so slots [A, null, B] give two entries in
                // materialsIds and B moves from slot 2 to slot 1.
                if (usedMaterials.Length > 0)
                {
                    dgo.materialsIds = new int[usedMaterials.Length];
                    for (int i = 0; i < usedMaterials.Length; i++)
                    {
                        Material mat = usedMaterials[i];
                        int matId = mat.GetInstanceID();
                        MFMaterial dmat = FindMaterial(matId);
                        // CreateMaterial registers the material itself, and a material already
                        // seen is reused by its ID.
                        if (dmat == null)
                        {
                            dmat = CreateMaterial(mat);
                        }

                        dgo.materialsIds[i] = mat.GetInstanceID();
                    }
                }
            }

            //Save children
            for (int i = 0; i < go.transform.childCount; i++)
            {
                // Child nodes are not added to gameObjects; they exist only inside their parent's
                // children list.
                CreateGameObjectDataRecursive(go.transform.GetChild(i).gameObject, dgo);
            }

            return dgo;
        }

        /// <summary>
        /// Each Find helper returns null for an unknown ID instead of throwing.
        /// </summary>
        private MFMesh FindMesh(int id)
        {
            if (meshes.ContainsKey(id))
                return meshes[id];
            return null;
        }

        private MFMaterial FindMaterial(int id)
        {
            if (materials.ContainsKey(id))
                return materials[id];
            return null;
        }

        private MFTexture FindTexture(int id)
        {
            if (textures.ContainsKey(id))
                return textures[id];
            return null;
        }

        public MFGameObject FindGameObject(int id)
        {
            if (gameObjects.ContainsKey(id))
                return gameObjects[id];
            return null;
        }

        /// <summary>
        /// Registers the material before reading its properties. Only _Color, _ReflStrength,
        /// _ReflSmoothness, _MainTex and _GlowTex are saved, each only if the shader has that
        /// property. Calling this for a material already in materials makes Add throw.
        /// </summary>
        public MFMaterial CreateMaterial(Material mat)
        {
            var result = new MFMaterial();
            materials.Add(mat.GetInstanceID(), result);

            result.name = mat.name;
            // A material with no shader is stored with an empty shader name, and that empty name
            // still appears in GetShadersNames.
            result.shaderName = mat.shader == null ? string.Empty : mat.shader.name;

            //Save properties
            if (mat.HasProperty("_Color"))
            {
                result.AddColor("_Color", mat.GetColor("_Color"));
            }

            if (mat.HasProperty("_ReflStrength"))
            {
                result.AddFloat("_ReflStrength", mat.GetFloat("_ReflStrength"));
            }

            if (mat.HasProperty("_ReflSmoothness"))
            {
                result.AddFloat("_ReflSmoothness", mat.GetFloat("_ReflSmoothness"));
            }

            // mainTexture is tried first, then _MainTex, and a texture that is not a Texture2D is
            // skipped.
            if (mat.mainTexture != null || mat.HasProperty("_MainTex"))
            {
                Texture2D tex;
                tex = mat.mainTexture as Texture2D;
                if (tex == null)
                {
                    tex = mat.GetTexture("_MainTex") as Texture2D;
                }

                if (tex != null)
                {
                    int texId = tex.GetInstanceID();
                    MFTexture dtex = FindTexture(texId);
                    if (dtex == null)
                    {
                        dtex = new MFTexture(tex);
                        // The name is stored lower-cased, and the loader gives this name to the
                        // rebuilt texture.
                        dtex.nameLCase = tex.name.ToLower();
                        textures.Add(texId, dtex);
                    }
                    result.AddTexture("_MainTex", texId);
                }
            }

            if (mat.HasProperty("_GlowTex"))
            {
                Texture2D tex;
                tex = mat.GetTexture("_GlowTex") as Texture2D;

                if (tex != null)
                {
                    int texId = tex.GetInstanceID();
                    MFTexture dtex = FindTexture(texId);
                    if (dtex == null)
                    {
                        dtex = new MFTexture(tex);
                        dtex.nameLCase = tex.name.ToLower();
                        textures.Add(texId, dtex);
                    }
                    result.AddTexture("_GlowTex", texId);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a texture under a chosen lower-cased name without linking it to any material. If
        /// that texture ID is already stored, its existing name is kept.
        /// </summary>
        public void AddNamedTexture(Texture2D tex, string name)
        {
            int texId = tex.GetInstanceID();
            MFTexture dtex = FindTexture(texId);
            if (dtex == null)
            {
                dtex = new MFTexture(tex);
                dtex.nameLCase = name.ToLower();
                textures.Add(texId, dtex);
            }

        }

        /// <summary>
        /// Each distinct shader name appears once, including an empty one for materials saved
        /// without a shader.
        /// </summary>
        public HashSet<string> GetShadersNames()
        {
            HashSet<string> names = new HashSet<string>();
            foreach (var material in materials)
            {
                if(!names.Contains(material.Value.shaderName))
                    names.Add(material.Value.shaderName);
            }

            return names;
        }

        public void PrintShaderNames()
        {
            HashSet<string> names = GetShadersNames();
            foreach (var shaderName in names)
            {
                Debug.Log(shaderName);
            }
        }
    }

    /// <summary>
    /// Holds a material's name, its shader name and its properties by property name. Texture
    /// properties hold texture IDs that index MFModel.textures.
    /// </summary>
    [System.Serializable]
    public class MFMaterial
    {
        public string name;
        public string shaderName;
        public Dictionary<string, MFVector4> colors = new Dictionary<string, MFVector4>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, MFVector4> vectors = new Dictionary<string, MFVector4>();
        public Dictionary<string, int> textures = new Dictionary<string, int>();
        /// <summary>
        /// Each Add method uses Dictionary.Add, so adding the same property name twice throws.
        /// </summary>
        public void AddColor(string name, Color color)
        {
            colors.Add(name, color.ToVector4Data()); ;
        }

        public void AddFloat(string name, float v)
        {
            floats.Add(name, v);
        }

        public void AddVector(string name, Vector4 v)
        {
            vectors.Add(name, v.ToVector4Data());
        }

        public void AddTexture(string name, int textureId)
        {
            textures.Add(name, textureId);
        }
    }

    /// <summary>
    /// MFVector2 is a class, while MFVector3 and MFVector4 are structs and are copied by value.
    /// </summary>
    [System.Serializable]
    public class MFVector2
    {
        public float x;
        public float y;

        public MFVector2(Vector2 v)
        {
            x = v.x;
            y = v.y;
        }

        public Vector2 AsVector2()
        {
            return new Vector2(x, y);
        }
    }

    [System.Serializable]
    public struct MFVector3
    {
        public float x;
        public float y;
        public float z;

        public MFVector3(Vector3 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        public Vector3 AsVector3()
        {
            return new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// One four-float struct serves quaternions, vectors and colors; for colors x,y,z,w hold
    /// r,g,b,a.
    /// </summary>
    [System.Serializable]
    public struct MFVector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public MFVector4(Quaternion q)
        {
            x = q.x;
            y = q.y;
            z = q.z;
            w = q.w;
        }

        public MFVector4(Vector4 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
            w = v.w;
        }

        public MFVector4(Color c)
        {
            x = c.r;
            y = c.g;
            z = c.b;
            w = c.a;
        }

        public Quaternion AsQuaternion()
        {
            return new Quaternion(x, y, z, w);
        }

        public Vector4 AsVector4()
        {
            return new Vector4(x, y, z, w);
        }

        /// <summary>
        /// Builds a Color and converts it implicitly to Vector4, so the values come back in x,y,z,w
        /// order.
        /// </summary>
        public Vector4 AsColor()
        {
            return new Color(x, y, z, w);
        }
    }

    [System.Serializable]
    public class MFGameObject
    {
        public string name;
        public MFVector3 position;
        public MFVector4 rotation;
        public MFVector3 localScale;
        public int[] materialsIds;
        /// <summary>
        /// A value of 0 means the node has no mesh, and the loader skips mesh setup in that case.
        /// </summary>
        public int meshId;
        /// <summary>
        /// Children are stored inline, so the whole tree serializes together with its root.
        /// </summary>
        public List<MFGameObject> children = new List<MFGameObject>();
    }

    [System.Serializable]
    public class MFTexture
    {
        public string nameLCase;
        public byte[] bytes;

        public bool storeAlpha;

        /// <summary>
        /// Textures whose format has alpha, as judged by TextureHelper, are stored as PNG and the
        /// rest as JPG. storeAlpha records which encoding was used.
        /// </summary>
        public MFTexture(Texture2D tex)
        {
            storeAlpha = new TextureHelper().CheckHasAlphaByFormat(tex.format);
            if (storeAlpha)
            {
                bytes = tex.EncodeToPNG();
            }else{
                bytes = tex.EncodeToJPG();
            }
        }
    }

    /// <summary>
    /// Extension methods used when saving transforms and colors; ToVector4Data(Color) maps r,g,b,a
    /// onto x,y,z,w.
    /// </summary>
    public static class MFUtil
    {
        public static MFVector3 ToVector3Data(this Vector3 v)
        {
            return new MFVector3()
            {
                x = v.x,
                y = v.y,
                z = v.z,
            };
        }

        public static MFVector4 ToVector4Data(this Quaternion v)
        {
            return new MFVector4()
            {
                x = v.x,
                y = v.y,
                z = v.z,
                w = v.w
            };
        }

        public static MFVector4 ToVector4Data(this Color v)
        {
            return new MFVector4()
            {
                x = v.r,
                y = v.g,
                z = v.b,
                w = v.a
            };
        }

        public static MFVector4 ToVector4Data(this Vector4 v)
        {
            return new MFVector4()
            {
                x = v.x,
                y = v.y,
                z = v.z,
                w = v.w
            };
        }
    }
}
