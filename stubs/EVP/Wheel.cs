// Stand-in for EVP.Wheel (Edy's Vehicle Physics): a wheel's collider, visual transform and roles.
using UnityEngine;

namespace EVP
{
    [System.Serializable]
    public class Wheel
    {
        public WheelCollider wheelCollider;
        public Transform wheelTransform;
        public bool steer = false;
        public bool drive = false;
        public bool brake = true;
        public bool handbrake = false;
    }
}
