// Stand-in for the engine's physics queries (engine not rebuilt): ray, sphere cast and overlap tests against collider world bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, queries here test each collider's axis-aligned world bounds rather than its
    /// real shape, so a round or rotated collider is hit wherever its box is.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        Vector3 m_Point, m_Normal;
        float m_Distance;
        Collider m_Collider;
        internal RaycastHit(Collider c, Vector3 point, Vector3 normal, float distance) { m_Collider = c; m_Point = point; m_Normal = normal; m_Distance = distance; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        // As in the engine: the rigidbody's transform when there is one, else the collider's.
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<(Collider c, Bounds b)> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (var c in LiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return (c, c.WorldBounds());
        }

        // A ray (radius 0) or sphere swept along direction; the sphere meets a collider's box grown by its radius.
        // A collider that already holds the start is not hit by a ray; SphereCastAll reports it at distance 0, as the engine does.
        static List<RaycastHit> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool startOverlaps)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (var (c, box) in Candidates(layerMask, q))
            {
                var b = box;
                // The box grows by the radius on each side, so a swept sphere meets box edges and
                // corners sooner than Unity's rounded test would.
                if (radius > 0f) b.Expand(radius * 2f);
                if (b.Contains(origin))
                {
                    if (startOverlaps) hits.Add(new RaycastHit(c, Vector3.zero, -dir, 0f));
                    continue;
                }
                if (!b.IntersectRay(new Ray(origin, dir), out float d) || d > maxDistance) continue;
                var p = origin + dir * d;
                var normal = FaceNormal(b, p);
                hits.Add(new RaycastHit(c, p - normal * radius, normal, d));
            }
            // Hits come back sorted nearest first, while Unity does not promise any order for
            // SphereCastAll.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max, n = Vector3.zero;
            int axis = 0; float best = float.MaxValue, sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float dl = Mathf.Abs(p[i] - lo[i]), dh = Mathf.Abs(p[i] - hi[i]);
                if (dl < best) { best = dl; axis = i; sign = -1f; }
                if (dh < best) { best = dh; axis = i; sign = 1f; }
            }
            n[axis] = sign;
            return n;
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(x => x.b.SqrDistance(position) <= radius * radius).Select(x => x.c).ToArray();
    }
}
