/*
 * Serializable mesh copy that stores each Unity vertex attribute as a flat float array, plus the
 * index list of each submesh, so a mesh can be saved inside an MFModel and rebuilt later. The
 * constructor flattens the vertices, normals, tangents, both UV sets and the colors with the
 * ArrayToFloatBuffer overloads. CreateMesh reverses that with the matching From-buffer helpers and
 * restores the submeshes. An empty or missing attribute is stored as null and comes back as null.
 */
using UnityEngine;

namespace ModelFile
{
    [System.Serializable]
    public class MFMesh
    {
        [System.Serializable]
        public class Submesh
        {
            public int[] triangles;
        }

        /// <summary>
        /// Floats per element are 3 for vertices and normals, 4 for tangents and colors, and 2 for
        /// uv1 and uv2, so 10 vertices take 30 floats.
        /// </summary>
        public float[] vertices;
        public float[] normals;
        public float[] tangents;
        public float[] uv1;
        public float[] uv2;
        public float[] colors;

        public Submesh[] submeshes;

        public MFMesh(Mesh mesh)
        {
            vertices = ArrayToFloatBuffer(mesh.vertices);
            normals = ArrayToFloatBuffer(mesh.normals);
            tangents = ArrayToFloatBuffer(mesh.tangents);

            uv1 = ArrayToFloatBuffer(mesh.uv);
            uv2 = ArrayToFloatBuffer(mesh.uv2);
            colors = ArrayToFloatBuffer(mesh.colors);

            // GetIndices returns each submesh's indices as stored, and CreateMesh later rebuilds
            // every submesh with triangle topology.
            submeshes = new Submesh[mesh.subMeshCount];
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                int[] indices = mesh.GetIndices(i);
                submeshes[i] = new Submesh()
                {
                    triangles = indices,
                };
            }
        }

        public Mesh CreateMesh()
        {
            Mesh mesh = new Mesh();
            // Past 65535 vertices the indices need 32 bits.
            if (vertices != null && vertices.Length / 3 > 65535)
                mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;

            // Vertices are assigned first so the later attribute arrays can be matched against the
            // vertex count. A 10-float buffer yields 3 vertices, and the leftover float is
            // dropped.
            mesh.vertices = ArrayV3FromFloatBuffer(vertices);
            mesh.normals = ArrayV3FromFloatBuffer(normals);
            mesh.tangents = ArrayV4FromFloatBuffer(tangents);

            mesh.uv = ArrayV2FromFloatBuffer(uv1);
            mesh.uv2 = ArrayV2FromFloatBuffer(uv2);
            mesh.colors = ArrayColorFromFloatBuffer(colors);

            // subMeshCount is set before SetIndices so every index i is a valid submesh slot.
            // submeshes must not be null here, because its Length is read.
            mesh.subMeshCount = submeshes.Length;
            for (int i = 0; i < submeshes.Length; i++)
            {
                mesh.SetIndices(submeshes[i].triangles, MeshTopology.Triangles, i);
            }

            return mesh;
        }

        /// <summary>
        /// Writes x,y pairs, so the vectors (1,2) and (3,4) become [1,2,3,4]. Null or empty input
        /// returns null rather than an empty array.
        /// </summary>
        private float[] ArrayToFloatBuffer(Vector2[] arr)
        {
            if (arr != null && arr.Length > 0)
            {
                float[] buffer = new float[arr.Length * 2];

                for (int i = 0; i < arr.Length; i ++)
                {
                    Vector2 v = arr[i];
                    int pos = i * 2;
                    buffer[pos] = v.x;
                    buffer[pos + 1] = v.y;
                }

                return buffer;
            }

            return null;
        }

        /// <summary>
        /// Uses the same layout with three floats per vector, and vector i starts at index i*3.
        /// </summary>
        private float[] ArrayToFloatBuffer(Vector3[] arr)
        {
            if (arr != null && arr.Length > 0)
            {
                float[] buffer = new float[arr.Length * 3];

                for (int i = 0; i < arr.Length; i++)
                {
                    Vector3 v = arr[i];
                    int pos = i * 3;
                    buffer[pos] = v.x;
                    buffer[pos + 1] = v.y;
                    buffer[pos + 2] = v.z;
                }

                return buffer;
            }

            return null;
        }

        /// <summary>
        /// Four floats per vector in x,y,z,w order; tangents use this overload.
        /// </summary>
        private float[] ArrayToFloatBuffer(Vector4[] arr)
        {
            if (arr != null && arr.Length > 0)
            {
                float[] buffer = new float[arr.Length * 4];

                for (int i = 0; i < arr.Length; i++)
                {
                    Vector4 v = arr[i];
                    int pos = i * 4;
                    buffer[pos] = v.x;
                    buffer[pos + 1] = v.y;
                    buffer[pos + 2] = v.z;
                    buffer[pos + 3] = v.w;
                }

                return buffer;
            }

            return null;
        }

        /// <summary>
        /// Colors are stored as r,g,b,a in the same four-float layout as tangents.
        /// </summary>
        private float[] ArrayToFloatBuffer(Color[] arr)
        {
            if (arr != null && arr.Length > 0)
            {
                float[] buffer = new float[arr.Length * 4];

                for (int i = 0; i < arr.Length; i++)
                {
                    Color v = arr[i];
                    int pos = i * 4;
                    buffer[pos] = v.r;
                    buffer[pos + 1] = v.g;
                    buffer[pos + 2] = v.b;
                    buffer[pos + 3] = v.a;
                }

                return buffer;
            }

            return null;
        }

        /// <summary>
        /// Reverses the two-float layout. The count uses integer division, so an odd trailing float
        /// is ignored, and a null or empty buffer returns null.
        /// </summary>
        private Vector2[] ArrayV2FromFloatBuffer(float[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                int count = buffer.Length / 2;
                Vector2[] arr = new Vector2[count];

                for (int i = 0; i < count; i++)
                {
                    int pos = i * 2;
                    arr[i] = new Vector2(buffer[pos], buffer[pos + 1]);
                }

                return arr;
            }

            return null;
        }

        /// <summary>
        /// Three floats per vertex, so a 9-float buffer gives 3 vectors.
        /// </summary>
        private Vector3[] ArrayV3FromFloatBuffer(float[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                int count = buffer.Length / 3;
                Vector3[] arr = new Vector3[count];

                for (int i = 0; i < count; i ++)
                {
                    int pos = i * 3;
                    arr[i] = new Vector3(buffer[pos], buffer[pos + 1], buffer[pos + 2]);
                }

                return arr;
            }

            return null;
        }

        /// <summary>
        /// Four floats per element. If the buffer length is not a multiple of 4, the last partial
        /// element is lost.
        /// </summary>
        private Vector4[] ArrayV4FromFloatBuffer(float[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                int count = buffer.Length / 4;
                Vector4[] arr = new Vector4[count];

                for (int i = 0; i < count; i++)
                {
                    int pos = i * 4;
                    arr[i] = new Vector4(buffer[pos], buffer[pos + 1], buffer[pos + 2], buffer[pos + 3]);
                }

                return arr;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds r,g,b,a colors from the same four-float layout.
        /// </summary>
        private Color[] ArrayColorFromFloatBuffer(float[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                int count = buffer.Length / 4;
                Color[] arr = new Color[count];

                for (int i = 0; i < count; i++)
                {
                    int pos = i * 4;
                    arr[i] = new Color(buffer[pos], buffer[pos + 1], buffer[pos + 2], buffer[pos + 3]);
                }

                return arr;
            }

            return null;
        }
    }
}
