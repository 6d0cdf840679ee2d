// Stand-in for EVP.VehicleController (Edy's Vehicle Physics): a small bicycle-model drive that turns the inputs into the rigidbody's velocity and yaw.
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(Rigidbody))]
    public class VehicleController : MonoBehaviour
    {
        public Wheel[] wheels = new Wheel[0];

        public float centerOfMassPosition = 0.5f;
        public float centerOfMassHeightOffset = -0.4f;
        public float maxSpeedForward = 27.78f;
        public float maxSpeedReverse = 12f;
        public float maxDriveForce = 2000f;
        public float maxBrakeForce = 3000f;
        public float maxSteerAngle = 35f;
        public float tireFriction = 1f;
        public float rollingResistance = 0.02f;
        /// <summary>
        /// In this stub antiRoll, the centre-of-mass fields and the traction, brake and steering
        /// aids below change nothing, unlike in Edy's Vehicle Physics, which applies them.
        /// </summary>
        [Range(0f, 1f)] public float antiRoll = 0.2f;

        public bool tractionControl = true;
        [Range(0f, 1f)] public float tractionControlRatio = 1f;
        public bool brakeAssist = true;
        [Range(0f, 1f)] public float brakeAssistRatio = 1f;
        public bool steeringLimit = true;
        [Range(0f, 1f)] public float steeringLimitRatio = 0.5f;
        public bool steeringAssist = true;
        [Range(0f, 1f)] public float steeringAssistRatio = 0.5f;

        [Range(-1f, 1f)] public float steerInput;
        [Range(-1f, 1f)] public float throttleInput;
        [Range(0f, 1f)] public float brakeInput;
        [Range(0f, 1f)] public float handbrakeInput;

        const float Gravity = 9.81f, DefaultWheelbase = 2.5f;
        Rigidbody m_rigidbody;

        public Rigidbody cachedRigidbody { get { if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>(); return m_rigidbody; } }

        // Signed speed along the vehicle's forward direction, m/s.
        public float speed { get { var rb = cachedRigidbody; return rb != null ? Vector3.Dot(rb.velocity, transform.forward) : 0f; } }

        public void ResetVehicle()
        {
            var rb = cachedRigidbody;
            if (rb == null) return;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        void FixedUpdate()
        {
            var rb = cachedRigidbody;
            if (rb == null || rb.isKinematic) return;

            float dt = Time.fixedDeltaTime, mass = Mathf.Max(rb.mass, 1e-3f);
            float v = speed;
            float throttle = Mathf.Clamp(throttleInput, -1f, 1f);

            // Drive: accelerate towards the limit of the direction the throttle asks for, never past it.
            if (throttle != 0f && Has(w => w.drive))
            {
                float limit = throttle > 0f ? maxSpeedForward : -maxSpeedReverse;
                float dv = throttle * Mathf.Max(maxDriveForce, 0f) / mass * dt;
                if (throttle > 0f ? v < limit : v > limit)
                    v = throttle > 0f ? Mathf.Min(v + dv, limit) : Mathf.Max(v + dv, limit);
            }

            // Brakes, handbrake and rolling drag slow the vehicle towards rest.
            float decel = rollingResistance * Gravity;
            if (Has(w => w.brake)) decel += Mathf.Clamp01(brakeInput) * Mathf.Max(maxBrakeForce, 0f) / mass;
            if (Has(w => w.handbrake)) decel += Mathf.Clamp01(handbrakeInput) * Mathf.Max(maxBrakeForce, 0f) / mass;
            v = Mathf.MoveTowards(v, 0f, Mathf.Max(decel, 0f) * dt);

            // Steering: yaw rate = v * tan(steer angle) / wheelbase, capped by the tires' lateral grip.
            float yawRate = 0f;
            float angle = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle;
            if (angle != 0f && v != 0f && Has(w => w.steer))
            {
                yawRate = v * Mathf.Tan(angle * Mathf.Deg2Rad) / Wheelbase();
                float maxRate = Mathf.Max(tireFriction, 0f) * Gravity / Mathf.Abs(v);
                yawRate = Mathf.Clamp(yawRate, -maxRate, maxRate);
            }

            // This stub writes the body's velocity and yaw rate directly each physics step, so
            // sideways drift, falling and bounces from collisions are wiped out; Edy's Vehicle
            // Physics instead drives the body through its wheel colliders and tire forces.
            rb.velocity = transform.forward * v;
            rb.angularVelocity = transform.up * yawRate;
        }

        // A controller without wheels drives, brakes and steers as if every wheel did.
        bool Has(System.Func<Wheel, bool> role)
        {
            if (wheels == null || wheels.Length == 0) return true;
            foreach (var w in wheels) if (w != null && role(w)) return true;
            return false;
        }

        // Distance between the steering axle and the other wheels, along the vehicle.
        float Wheelbase()
        {
            float steerZ = 0f, fixedZ = 0f; int steerN = 0, fixedN = 0;
            if (wheels != null)
                foreach (var w in wheels)
                {
                    Transform t = w == null ? null : w.wheelCollider != null ? w.wheelCollider.transform : w.wheelTransform;
                    if (t == null) continue;
                    float z = transform.InverseTransformPoint(t.position).z;
                    if (w.steer) { steerZ += z; steerN++; } else { fixedZ += z; fixedN++; }
                }
            float wb = steerN > 0 && fixedN > 0 ? Mathf.Abs(steerZ / steerN - fixedZ / fixedN) : 0f;
            return wb > 0.5f ? wb : DefaultWheelbase;
        }
    }
}
