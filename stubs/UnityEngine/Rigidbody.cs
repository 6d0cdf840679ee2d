// Stand-in for UnityEngine.Rigidbody (engine not rebuilt): velocity and forces; Physics.Step moves the body (no gravity integration).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic, m_CenterOfMassSet;
        [SerializeField] Vector3 m_CenterOfMass;
        [SerializeField] RigidbodyInterpolation m_Interpolate;
        Vector3 m_Velocity, m_AngularVelocity;

        // As the engine: a kinematic body's velocity is not set (it moves only by its pose).
        public Vector3 velocity { get => m_Velocity; set { if (!m_IsKinematic) m_Velocity = value; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { if (!m_IsKinematic) m_AngularVelocity = value; } }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1e-7f); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        // As the engine: a body made kinematic keeps no velocity.
        public bool isKinematic { get => m_IsKinematic; set { m_IsKinematic = value; if (value) { m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; } } }
        public RigidbodyInterpolation interpolation { get => m_Interpolate; set => m_Interpolate = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Set explicitly, or (as the engine computes it) the middle of the body's solid colliders, in local space.
        public Vector3 centerOfMass
        {
            get
            {
                if (m_CenterOfMassSet) return m_CenterOfMass;
                bool any = false;
                var all = new Bounds();
                foreach (var c in GetComponentsInChildren<Collider>())
                {
                    if (c.isTrigger || !c.enabled || c.attachedRigidbody != this) continue;
                    var b = c.WorldBounds();
                    if (any) all.Encapsulate(b); else { all = b; any = true; }
                }
                return any ? transform.InverseTransformPoint(all.center) : Vector3.zero;
            }
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        // The change of velocity one fixed step of this force makes.
        Vector3 Delta(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / m_Mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m_Mass;
                default: return f;
            }
        }

        // Forces change the velocity at once; a kinematic body takes none.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!m_IsKinematic) m_Velocity += Delta(force, mode); }
        // Torque: the inertia is taken as the mass (a plain stand-in has no inertia tensor).
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!m_IsKinematic) m_AngularVelocity += Delta(torque, mode); }

        internal void Integrate(float step)
        {
            m_Velocity *= Mathf.Clamp01(1f - m_Drag * step);
            m_AngularVelocity *= Mathf.Clamp01(1f - m_AngularDrag * step);
            var t = transform;
            float w = m_AngularVelocity.magnitude;
            if (w > 1e-7f)
            {
                var pivot = worldCenterOfMass;
                var q = Quaternion.AngleAxis(w * step * Mathf.Rad2Deg, m_AngularVelocity / w);
                t.position = pivot + q * (t.position - pivot);
                t.rotation = Quaternion.Normalize(q * t.rotation);
            }
            if (m_Velocity != Vector3.zero) t.position += m_Velocity * step;
        }
    }
}
