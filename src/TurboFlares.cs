/*
 * Replaces individually placed flare objects with batched meshes. Each rebuild, run at Start and
 * after each scene load, destroys the previous chunk objects, then deactivates the object of every
 * renderer under a TFFlaresRoot that uses singleFlareMaterial and records its position. AddFlare
 * buckets those positions into 500-unit X/Z cells, and BuildMeshes turns each bucket into one
 * child mesh drawn with batchedFlareMaterial.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TurboFlares : MonoBehaviour
{
    public Material singleFlareMaterial;
    public Material batchedFlareMaterial;

    GameObject chunksRoot;
    /// <summary>
    /// Side length, in world units, of the square X/Z cells that flares are grouped into.
    /// </summary>
    const int chunkSize = 500;

    public class Flare
    {
        public Vector3 pos;
    }

    public class Chunk
    {
        public int i, j;
        public List<Flare> flares = new List<Flare>();
    }

    /// <summary>
    /// Scratch list filled by AddFlare and read by BuildMeshes; Rebuild empties it before and
    /// after.
    /// </summary>
    List<Chunk> chunks = new List<Chunk>();

    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        // The sceneLoaded of this object's own scene came before Start.
        Rebuild();
    }

    void OnDestroy()
    {
        if (Application.isPlaying) {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        Rebuild();
    }

    void Rebuild()
    {
        print("!!! Rebuild flares");
        if (chunksRoot != null) {
            // The chunk meshes made below do not go with their objects.
            foreach (var mf in chunksRoot.GetComponentsInChildren<MeshFilter>())
                Destroy(mf.sharedMesh);
            Destroy(chunksRoot);
        }
        chunksRoot = new GameObject("Chunks");
        chunksRoot.transform.parent = transform;
        chunks.Clear();

        // Flares hidden by an earlier rebuild are collected again, since their old batch is gone.
        TFFlaresRoot[] flareRoots = FindObjectsOfType<TFFlaresRoot>();
        foreach (TFFlaresRoot flaresRoot in flareRoots)
        {
            // The true argument includes inactive renderers, which is how flares deactivated by an
            // earlier rebuild are found again.
            var meshRenderers = flaresRoot.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var mr in meshRenderers)
            {
                if (mr.sharedMaterial == singleFlareMaterial) {
                    AddFlare(mr.transform.position);
                    mr.gameObject.SetActive(false);
                }
            }
        }

        BuildMeshes();

        chunks.Clear();
    }

    void AddFlare(Vector3 pos) {
        // The 100000 offset keeps coordinates down to -100000 non-negative before the cast
        // truncates; x = 1234 gives 101234 / 500 = 202.468, so cx = 202.
        int cx = (int) ((pos.x + 100000) / chunkSize);
        int cy = (int)((pos.z + 100000) / chunkSize);

        Chunk found = null;
        for (int i = 0; i < chunks.Count; i++) {
            Chunk c = chunks[i];
            if (c.i == cx && c.j == cy) {
                // Full cells are skipped, so one cell can own several chunks with the same i, j;
                // 10,000 flares make 40,000 vertices, under the 65,535 reachable with a mesh's
                // default 16-bit indices.
                if (c.flares.Count < 10_000) {
                    found = c;
                    break;
                }
            }
        }
        if (found == null) {
            found = new Chunk();
            found.i = cx;
            found.j = cy;
            chunks.Add(found);
        }
        found.flares.Add(new Flare { pos = pos });
    }

    void BuildMeshes() {
        foreach (Chunk c in chunks) {
            var go = new GameObject(string.Empty+c.i+"_"+c.j);
            go.transform.parent = chunksRoot.transform;
            go.layer = 1;

            var mesh = new Mesh();

            var mf = go.AddComponent<MeshFilter>();
            mf.sharedMesh = mesh;

            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = batchedFlareMaterial;
            mr.shadowCastingMode = ShadowCastingMode.Off;
            mr.receiveShadows = false;
            mr.reflectionProbeUsage = ReflectionProbeUsage.Off;

            // Four vertices and six indices (two triangles) per flare, so 3 flares give 12
            // vertices and 18 indices.
            var verts = new Vector3[c.flares.Count*4];
            var norms = new Vector3[verts.Length];
            var uvs = new Vector2[verts.Length];
            var indices = new int[c.flares.Count*6];

            int vertIndex = 0;
            int triIndex = 0;
            foreach (Flare flare in c.flares)
            {
                int a = vertIndex + 0;
                int b = vertIndex + 1;
                int C = vertIndex + 2;
                int d = vertIndex + 3;
                // All four corners sit at the flare position and differ only in normal and uv,
                // which carry the corner's offset direction and texture corner.
                verts[a] = verts[b] = verts[C] = verts[d] = flare.pos;
                norms[a] = new Vector3(-1, 1, 0);
                norms[b] = new Vector3(1, 1, 0);
                norms[C] = new Vector3(1, -1, 0);
                norms[d] = new Vector3(-1, -1, 0);
                uvs[a] = new Vector2(0, 1);
                uvs[b] = new Vector2(1, 1);
                uvs[C] = new Vector2(1, 0);
                uvs[d] = new Vector2(0, 0);
                indices[triIndex + 0] = a;
                indices[triIndex + 1] = b;
                indices[triIndex + 2] = C;
                indices[triIndex + 3] = C;
                indices[triIndex + 4] = d;
                indices[triIndex + 5] = a;
                vertIndex += 4;
                triIndex += 6;
            }

            // Vertices are assigned before triangles because Unity rejects indices that point past
            // the current vertex count.
            mesh.vertices = verts;
            mesh.normals = norms;
            mesh.uv = uvs;
            mesh.triangles = indices;
        }
    }
}
