// Stand-in for the engine's colliders and contact reports (engine not rebuilt): shapes give world bounds (an axis-aligned box) for Physics.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => owner == null ? null : GetComponentInParent<Rigidbody>();
        public Bounds bounds => m_Enabled && owner != null && owner.activeInHierarchy ? WorldBounds() : new Bounds();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // The world axis-aligned box around a box given in this object's local space.
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            var m = transform.localToWorldMatrix;
            var e = size * 0.5f;
            var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        internal Bounds Sphere(Vector3 center, float radius)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Bounds WorldBounds() => Box(m_Center, m_Size);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Bounds WorldBounds() => Sphere(m_Center, m_Radius);
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        // As the engine fills it in when the collider is added: the mesh of the object's MeshFilter.
        public Mesh sharedMesh
        {
            get
            {
                if (m_Mesh != null) return m_Mesh;
                var f = owner != null ? GetComponent<MeshFilter>() : null;
                return f != null ? f.sharedMesh : null;
            }
            set => m_Mesh = value;
        }
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override Bounds WorldBounds()
        {
            var mesh = sharedMesh;
            return mesh != null ? Box(mesh.bounds.center, mesh.bounds.size) : base.WorldBounds();
        }
    }

    // Wheels: a shape for queries; they take no part in contact messages.
    public class WheelCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        internal override Bounds WorldBounds() => Sphere(m_Center, m_Radius);
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
        internal float m_Separation;
    }

    // What the receiver touched: rigidbody names the other side's body.
    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;
        public Rigidbody rigidbody => m_Collider.attachedRigidbody;
    }
}
