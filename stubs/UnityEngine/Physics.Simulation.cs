// Stand-in for the engine's physics step (engine not rebuilt): moves rigidbodies by their velocity and sends
// OnTrigger/OnCollision Enter, Stay and Exit when collider bounds meet. No gravity, no push-back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics
    {
        // Pairs in contact after the last step; the value says whether it is a trigger contact.
        static Dictionary<(Collider a, Collider b), bool> contacts = new Dictionary<(Collider, Collider), bool>();
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
        // Bit j of layerIgnore[i]: layers i and j do not meet. Untouchables pass through Player (the penalty of NetworkCollisionPenalty).
        static readonly uint[] layerIgnore = DefaultLayerMatrix();

        static uint[] DefaultLayerMatrix()
        {
            var m = new uint[32];
            int u = LayerMask.NameToLayer("Untouchables"), p = LayerMask.NameToLayer("Player");
            m[u] |= 1u << p; m[p] |= 1u << u;
            return m;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { layerIgnore[layer1] |= 1u << layer2; layerIgnore[layer2] |= 1u << layer1; }
            else { layerIgnore[layer1] &= ~(1u << layer2); layerIgnore[layer2] &= ~(1u << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (layerIgnore[layer1] & (1u << layer2)) != 0;

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static Collider[] LiveColliders() =>
            Engine.FindAll(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).ToArray();

        static partial void Step(float step)
        {
            foreach (Rigidbody rb in Engine.FindAll(typeof(Rigidbody), false).ToArray())
                if (!rb.isKinematic && !rb.destroyed) rb.Integrate(step);

            var cols = LiveColliders().Where(c => !(c is WheelCollider)).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var boxes = cols.Select(c => c.WorldBounds()).ToArray();
            var now = new Dictionary<(Collider a, Collider b), bool>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null || ra == rb) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // Collisions need a moving (non-kinematic) body; triggers need any body.
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    if (GetIgnoreLayerCollision(cols[i].gameObject.layer, cols[j].gameObject.layer)) continue;
                    var k = Key(cols[i], cols[j]);
                    if (ignoredPairs.Contains(k) || !boxes[i].Intersects(boxes[j])) continue;
                    now[k] = trigger;
                }

            var live = new HashSet<Collider>(cols);
            var old = contacts;
            contacts = now;
            // Exit only when both are still there: like the engine, disabling or destroying a collider sends no Exit.
            foreach (var kv in old)
                if (!now.ContainsKey(kv.Key) && live.Contains(kv.Key.a) && live.Contains(kv.Key.b))
                    Report(kv.Key.a, kv.Key.b, kv.Value, "Exit");
            foreach (var kv in now)
                Report(kv.Key.a, kv.Key.b, kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
        }

        static void Report(Collider a, Collider b, bool trigger, string phase)
        {
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        // The message goes to the behaviours on the collider's object and on its rigidbody's object.
        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (self.destroyed || other.destroyed) return;
            object arg = trigger ? other : (object)MakeCollision(self, other);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var body = self.attachedRigidbody;
            var targets = new List<GameObject> { self.gameObject };
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var g in targets)
                if (g.activeInHierarchy)
                    foreach (var mb in g.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, arg);
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Bounds a = self.WorldBounds(), b = other.WorldBounds();
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            // The normal runs along the axis of least overlap, from the other collider towards this one.
            int axis = 0;
            for (int i = 1; i < 3; i++) if (hi[i] - lo[i] < hi[axis] - lo[axis]) axis = i;
            var normal = Vector3.zero;
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            return new Collision
            {
                m_Collider = other,
                m_RelativeVelocity = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero),
                m_Contacts = new[] { new ContactPoint { m_Point = (lo + hi) * 0.5f, m_Normal = normal, m_This = self, m_Other = other, m_Separation = -(hi[axis] - lo[axis]) } },
            };
        }
    }
}
