/*
 * Rebuilds live Unity objects from an MFModel in a fixed order: textures, then the materials that
 * reference them, then meshes, then GameObject trees that reference meshes and materials. This
 * order lets each step find the IDs created before it. Every created object is stored under the ID
 * it had in the MFModel. Shaders come from a name-to-shader dictionary that the caller supplies,
 * and CreateShaderOverrideSettings returns an empty one for the caller to fill.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ModelFile
{
    public class MFModelCreator
    {
        public Dictionary<int, Texture2D> textures = new Dictionary<int, Texture2D>();
        public Dictionary<int, Material> materials = new Dictionary<int, Material>();
        public Dictionary<int, Mesh> meshes = new Dictionary<int, Mesh>();
        public Dictionary<int, GameObject> gameObjects = new Dictionary<int, GameObject>();

        public static MFModelCreator Create(MFModel sceneData, Dictionary<string, Shader> shaders)
        {
            MFModelCreator modelCreator = new MFModelCreator();
            modelCreator.CreateFromData(sceneData, shaders);
            return modelCreator;
        }

        private void CreateFromData(MFModel sceneData, Dictionary<string, Shader> shaders)
        {
            foreach (var texPair in sceneData.textures)
            {
                // LoadImage replaces the 2x2 placeholder with the size and pixels of the decoded
                // PNG or JPG.
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(texPair.Value.bytes);
                tex.Apply();
                tex.name = texPair.Value.nameLCase;
                textures.Add(texPair.Key, tex);
            }

            foreach (var matPair in sceneData.materials)
            {
                Shader shader = null;
                // A shader name that is not in the dictionary leaves shader null.
                shaders.TryGetValue(matPair.Value.shaderName, out shader);

                var mat = new Material(shader);
                materials.Add(matPair.Key, mat);

                foreach(var colorPair in matPair.Value.colors)
                {
                    mat.SetColor(colorPair.Key, colorPair.Value.AsColor());
                }

                foreach (var vectorPair in matPair.Value.vectors)
                {
                    mat.SetVector(vectorPair.Key, vectorPair.Value.AsColor());
                }

                foreach (var floatPair in matPair.Value.floats)
                {
                    mat.SetFloat(floatPair.Key, floatPair.Value);
                }

                foreach (var texPair in matPair.Value.textures)
                {
                    // A texture reference whose ID was not loaded is skipped rather than throwing.
                    if(textures.ContainsKey(texPair.Value))
                    {
                        mat.SetTexture(texPair.Key, textures[texPair.Value]);
                    }
                }

                //Hack
                if (matPair.Value.floats.ContainsKey("_ReflStrength"))
                {
                    // The reflection keyword is turned on only when _ReflStrength is above zero. A
                    // value of 0.5 enables it, while 0 or a missing property leaves it off.
                    float reflStr = matPair.Value.floats["_ReflStrength"];
                    if(reflStr > 0f)
                    {
                        mat.EnableKeyword("USE_REFLECTIONS");
                    }
                }
            }

            foreach (var meshPair in sceneData.meshes)
            {
                meshes.Add(meshPair.Key, meshPair.Value.CreateMesh());
            }

            foreach (var goPair in sceneData.gameObjects)
            {
                gameObjects.Add(goPair.Key, CreateGameObject(goPair.Value));
            }
        }

        /// <summary>
        /// Builds one node, then recurses into its children, parenting each one under the object
        /// just made.
        /// </summary>
        private GameObject CreateGameObject(MFGameObject dgo, GameObject parent = null)
        {
            var go = new GameObject(dgo.name);
            // Position and rotation are world values, and assigning the parent afterwards keeps
            // them in world space.
            go.transform.position = dgo.position.AsVector3();
            go.transform.rotation = dgo.rotation.AsQuaternion();

            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }

            // The saved scale is the local one, so it is set once the parent is in place.
            go.transform.localScale = dgo.localScale.AsVector3();

            // The lookups by ID throw KeyNotFoundException if the mesh or a material was not
            // rebuilt.
            if (dgo.meshId != 0)
            {
                var meshFilter = go.AddComponent<MeshFilter>();
                meshFilter.sharedMesh = meshes[dgo.meshId];

                var meshRenderer = go.AddComponent<MeshRenderer>();
                var mats = new Material[dgo.materialsIds.Length];
                for (int i = 0; i < mats.Length; i++)
                {
                    mats[i] = materials[dgo.materialsIds[i]];
                }
                meshRenderer.sharedMaterials = mats;
            }

            for (int i = 0; i < dgo.children.Count; i++)
            {
                CreateGameObject(dgo.children[i], go);
            }

            return go;
        }

        /// <summary>
        /// Returns a new empty dictionary on each call, and LoadVehicle then adds a shader for
        /// every name the model uses.
        /// </summary>
        public static Dictionary<string, Shader> CreateShaderOverrideSettings()
        {
            Dictionary<string, Shader> shaders = new Dictionary<string, Shader>()
            {
            };

            return shaders;
        }
    }
}
