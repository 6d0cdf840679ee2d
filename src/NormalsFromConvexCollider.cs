/*
 * Recomputes the vertex normals and vertex colors of this object's shared mesh when a flag is
 * ticked in the inspector. For trees, the vertices used by one submesh are wrapped in a convex
 * hull built with MIConvexHull, and each hull face is pushed outward. Each of those vertex normals
 * is then pointed toward the vertex's nearest hull point, blended with local up. For grass,
 * normals are pulled mostly toward local up instead. Both paths then write a random value into red
 * and a normalized height into green, while Hull and Triangle hold the hull and answer
 * nearest-point queries.
 */
using MIConvexHull;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class NormalsFromConvexCollider : MonoBehaviour
{
    /// <summary>
    /// Submesh index whose triangles choose the vertices that feed the convex hull in ExecuteTree.
    /// </summary>
    public int materialId = 1;
    /// <summary>
    /// Inspector toggles that act as one-shot buttons: Update clears each flag before running its
    /// operation, so one tick of a checkbox runs it once.
    /// </summary>
    public bool executeTree;
    public bool executeGrass;
    public bool removeColors;

    /// <summary>
    /// Pairs a position with its index in the full mesh vertex array, so results computed on the
    /// filtered subset go back into the right slot.
    /// </summary>
    public class UsedVertex
    {
        public Vector3 pos;
        public int index;
    }

    /// <summary>
    /// Triangle list for the outward-offset convex hull, with a nearest-point query over all of its
    /// faces.
    /// </summary>
    public class Hull
    {
        public class Triangle
        {
            public Vector3 va;
            public Vector3 vb;
            public Vector3 vc;
            /// <summary>
            /// Face normal copied from the hull face; the three corners above are already offset
            /// along it.
            /// </summary>
            public Vector3 n;

            // closest point on triangle
            public Vector3 ClosestPoint(Vector3 sourcePosition)
            {
                // v and w are unscaled parameters along ab and ac (the true values times denom),
                // and the branches below pick the region (interior, an edge or a corner) and clamp
                // onto it. ap points from the sample to va, so d4 and d5 carry the opposite sign.
                // Example: va=(0,0,0), vb=(1,0,0), vc=(0,1,0) and sample (0.25,0.25,1) give
                // d1=d3=1, d2=0, d4=d5=-0.25, denom=1, v=w=0.25, and the interior branch returns
                // (0.25,0.25,0).
                Vector3 ab = vb - va;
                Vector3 ac = vc - va;
                Vector3 ap = va - sourcePosition;

                float d1 = ab.Dot(ab);
                float d2 = ab.Dot(ac);
                float d3 = ac.Dot(ac);
                float d4 = ab.Dot(ap);
                float d5 = ac.Dot(ap);
                // denom is |ab|²|ac|² - (ab·ac)², which is zero only for a degenerate triangle.
                float denom = d1 * d3 - d2 * d2;
                float v = d2 * d5 - d3 * d4;
                float w = d2 * d4 - d1 * d5;

                // v+w < denom means the projection lies on va's side of edge bc; otherwise it lies
                // beyond bc.
                if (v + w < denom)
                {
                    // Negative v puts the projection outside edge va-vc, so the answer lies on
                    // that edge or at va.
                    if (v < 0f)
                    {
                        if (w < 0f)
                        {
                            // Both parameters are negative near corner va; the sign of d4 decides
                            // whether edge ab or edge ac holds the nearest point.
                            if (d4 < 0f)
                            {
                                v = Mathf.Clamp(-d4 / d1, 0f, 1f);
                                w = 0f;
                            }
                            else
                            {
                                v = 0f;
                                w = Mathf.Clamp(-d5 / d3, 0f, 1f);
                            }
                        }
                        else
                        {
                            v = 0f;
                            w = Mathf.Clamp(-d5 / d3, 0f, 1f);
                        }
                    }
                    else if (w < 0f)
                    {
                        v = Mathf.Clamp(-d4 / d1, 0f, 1f);
                        w = 0f;
                    }
                    else
                    {
                        // Inside the triangle, dividing by denom turns v and w into the
                        // barycentric weights of vb and vc.
                        float t = 1f / denom;
                        v *= t;
                        w *= t;
                    }
                }
                else
                {
                    // Beyond edge bc, the answer lies on bc or on an adjacent edge, clamped to its
                    // ends.
                    if (v < 0f)
                    {
                        // Comparing these sums decides whether the nearest point is on edge bc or
                        // on edge ac.
                        float dTop = d2 + d4;
                        float dBottom = d3 + d5;

                        if (dBottom > dTop)
                        {
                            float numer = dBottom - dTop;
                            // denom2 is |bc|², since bc = ab - ac. v is the fraction from vc
                            // toward vb, and w = 1 - v keeps the point on bc.
                            float denom2 = d1 - 2f * d2 + d3;
                            v = Mathf.Clamp(numer / denom2, 0f, 1f);
                            w = 1f - v;
                        }
                        else
                        {
                            w = Mathf.Clamp(-d5 / d3, 0f, 1f);
                            v = 0f;
                        }
                    }
                    else if (w < 0f)
                    {
                        // Mirror of the v<0 case, choosing between edge bc and edge ab.
                        if (d1 + d4 > d2 + d5)
                        {
                            float numer = d3 + d5 - d2 - d4;
                            float denom2 = d1 - 2f * d2 + d3;
                            v = Mathf.Clamp(numer / denom2, 0f, 1f);
                            w = 1f - v;
                        }
                        else
                        {
                            v = Mathf.Clamp(-d4 / d1, 0f, 1f);
                            w = 0f;
                        }
                    }
                    else
                    {
                        // Beyond bc with both parameters non-negative, project onto bc. With the
                        // triangle above and sample (1,1,0): d4=d5=-1 and v=w=1, so v+w=2 ≥
                        // denom=1. Then numer=1 and denom2=2, so v=w=0.5 and the result is
                        // (0.5,0.5,0).
                        float numer = d3 + d5 - d2 - d4;
                        float denom2 = d1 - 2f * d2 + d3;
                        v = Mathf.Clamp(numer / denom2, 0f, 1f);
                        w = 1f - v;
                    }
                }

                return va + v * ab + w * ac;
            }
        }

        public List<Triangle> triangles = new List<Triangle>();
        /// <summary>
        /// Blended normal left by the last Closest call; it is kept between calls.
        /// </summary>
        public Vector3 closestNormal;

        /// <summary>
        /// Brute-force search over every triangle. Each time a closer face is found, the normals
        /// shift down a chain of three, so closestNormal ends as the normalized sum of the final
        /// face normal and the two before it in that chain. The first improvement in a call pushes
        /// the value left by the previous call into that chain. With no triangles it returns pos,
        /// and closestNormal becomes its old value plus 2·up, normalized.
        /// </summary>
        public Vector3 Closest(Vector3 pos)
        {
            float bestDist = float.PositiveInfinity;
            Vector3 best = pos;
            Vector3 olderNormal = Vector3.up;
            Vector3 previousNormal = Vector3.up;

            foreach (Triangle tri in triangles)
            {
                var point = tri.ClosestPoint(pos);
                var delta = point - pos;
                var dsqr = delta.sqrMagnitude;
                if (dsqr < bestDist)
                {
                    best = point;
                    olderNormal = previousNormal;
                    previousNormal = closestNormal;
                    closestNormal = tri.n;
                    bestDist = dsqr;
                }
            }

            closestNormal += previousNormal + olderNormal;
            closestNormal.Normalize();
            
            return best;
        }

        /// <summary>
        /// Draws each triangle's three edges; Gizmos calls draw only inside Unity's gizmo
        /// callbacks.
        /// </summary>
        public void DrawGizmos()
        {
            foreach (Triangle tri in triangles)
            {
                Gizmos.DrawLine(tri.va, tri.vb);
                Gizmos.DrawLine(tri.vb, tri.vc);
                Gizmos.DrawLine(tri.vc, tri.va);
            }
        }
    }

    /// <summary>
    /// With ExecuteInEditMode, Update also runs in the editor, so ticking a flag triggers the
    /// operation without entering play mode.
    /// </summary>
    void Update()
    {
        if (executeTree)
        {
            // Cleared before running so that an exception in the operation does not make it repeat
            // every frame.
            executeTree = false;
            ExecuteTree();
        }
        if (executeGrass)
        {
            executeGrass = false;
            ExecuteGrass();
        }
        if (removeColors)
        {
            removeColors = false;
            RemoveColors();
        }
    }

    /// <summary>
    /// Sets every vertex color to white and leaves a mesh with no color array alone. All edits in
    /// this class go to sharedMesh, so every renderer using that mesh asset sees them.
    /// </summary>
    void RemoveColors()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Color[] colors = meshFilter.sharedMesh.colors;

        if (colors != null && colors.Length > 0)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = Color.white;
            }

            meshFilter.sharedMesh.colors = colors;
        }
    }

    void ExecuteGrass()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();

        var mesh_vertices = meshFilter.sharedMesh.vertices;
        Vector3[] mesh_normals = meshFilter.sharedMesh.normals;

        // World up expressed in the object's local space, because mesh normals are stored in local
        // space.
        Vector3 normal = transform.InverseTransformVector(Vector3.up);
        for (int i = 0; i < mesh_normals.Length; i++)
        {
            // 70/30 blend that is not renormalized: an original normal (1,0,0) with local up
            // (0,1,0) gives (0.3,0.7,0), length about 0.76.
            mesh_normals[i] = normal * 0.7f + mesh_normals[i] * 0.3f;
        }
        meshFilter.sharedMesh.normals = mesh_normals;

        var mesh_colors = meshFilter.sharedMesh.colors;

        // Starts at 0, so maxY is the largest vertex y and never less than 0.
        float maxY = 0;
        for (int i = 0; i < mesh_vertices.Length; i++)
        {
            maxY = Mathf.Max(maxY, mesh_vertices[i].y);
        }

        for (int i = 0; i < mesh_vertices.Length; i++)
        {
            // Red gets a fresh random value per vertex and green the height fraction: with maxY=2,
            // a vertex at y=1 gets 0.5. Blue and alpha are kept, so the mesh needs one existing
            // color per vertex.
            Color color = mesh_colors[i];
            color.r = Random.value;
            color.g = mesh_vertices[i].y / maxY;
            mesh_colors[i] = color;
        }

        meshFilter.sharedMesh.colors = mesh_colors;
    }

    void ExecuteTree()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;

        var mesh_vertices = mesh.vertices;
        Vector3[] mesh_normals = mesh.normals;

        // Index list of submesh materialId only; vertices of other submeshes keep their normals.
        int[] mesh_triangles = mesh.GetTriangles(materialId);

        bool[] usedByTriangles = new bool[mesh_vertices.Length];
        for (int i = 0; i < usedByTriangles.Length; i++)
        {
            usedByTriangles[i] = false;
        }

        // Marks each vertex referenced by at least one triangle, so shared indices enter the hull
        // once. Equal positions under different indices still repeat.
        for (int i = 0; i < mesh_triangles.Length; i++)
        {
            usedByTriangles[mesh_triangles[i]] = true;
        }

        List<UsedVertex> vertices = new List<UsedVertex>();
        for (int i = 0; i < mesh_vertices.Length; i++)
        {
            if (usedByTriangles[i])
            {
                UsedVertex v = new UsedVertex();
                v.pos = mesh_vertices[i];
                v.index = i;

                vertices.Add(v);
            }
        }


        // Hull input is the used positions as double triples, built with tolerance 1e-10.
        ConvexHull<DefaultVertex, DefaultConvexFace<DefaultVertex>> convexHull = ConvexHull.Create(vertices.Select(v => new double[3] { v.pos.x, v.pos.y, v.pos.z }).ToArray(), 1e-10);
        List<DefaultConvexFace<DefaultVertex>> faces = convexHull.Faces.ToList();

        Hull hull = new Hull();
        foreach (var f in faces)
        {
            // Each 3D hull face has three vertices, converted from doubles to float Vector3s.
            Hull.Triangle tri = new Hull.Triangle();
            tri.va.x = (float)f.Vertices[0].Position[0];
            tri.va.y = (float)f.Vertices[0].Position[1];
            tri.va.z = (float)f.Vertices[0].Position[2];

            tri.vb.x = (float)f.Vertices[1].Position[0];
            tri.vb.y = (float)f.Vertices[1].Position[1];
            tri.vb.z = (float)f.Vertices[1].Position[2];

            tri.vc.x = (float)f.Vertices[2].Position[0];
            tri.vc.y = (float)f.Vertices[2].Position[1];
            tri.vc.z = (float)f.Vertices[2].Position[2];

            tri.n.x = (float)f.Normal[0];
            tri.n.y = (float)f.Normal[1];
            tri.n.z = (float)f.Normal[2];

            // Moves the face 0.5 mesh units along its normal, so even a vertex lying on the hull
            // has a nonzero direction to its nearest hull point.
            Vector3 offset = tri.n.normalized*0.5f;
            tri.va += offset;
            tri.vb += offset;
            tri.vc += offset;

            hull.triangles.Add(tri);
        }

        Vector3 localUp = transform.InverseTransformVector(Vector3.up);

        for (int i = 0; i < vertices.Count; i++)
        {
            UsedVertex usedVertex = vertices[i];
            Vector3 sample = usedVertex.pos;
            Vector3 closest = hull.Closest(sample);

            // New normal is the unit direction to the nearest offset hull point plus local up,
            // renormalized. Direction (1,0,0) with up (0,1,0) gives about (0.707,0.707,0).
            mesh_normals[usedVertex.index] = ((closest - sample).normalized + localUp).normalized;
        }
        mesh.normals = mesh_normals;
        var mesh_colors = mesh.colors;

        // Same height-to-green coloring as ExecuteGrass, applied to every vertex of the mesh, not
        // just the submesh.
        float maxY = 0;
        for (int i = 0; i < mesh_vertices.Length; i++)
        {
            maxY = Mathf.Max(maxY, mesh_vertices[i].y);
        }

        

        for (int i = 0; i < mesh_vertices.Length; i++)
        {
            Color color = mesh_colors[i];
            color.r = Random.value;
            color.g = mesh_vertices[i].y/maxY;
            mesh_colors[i] = color;
        }

        mesh.colors = mesh_colors;
    }
}

/// <summary>
/// Extension that lets ClosestPoint write a.Dot(b).
/// </summary>
public static class HulUtils
{
    public static float Dot(this Vector3 sv, Vector3 v)
    {
        return Vector3.Dot(sv, v);
    }
}
