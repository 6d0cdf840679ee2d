using System;
using UnityEngine;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// Looks straight down on the vehicle from above, turned with it so it always points up the
    /// screen, catching up with it with some damping.
    /// </summary>
    [Serializable]
    public class FollowTop : CameraMode
    {
        public float height = 30f;
        public float damping = 5f;

        public override void Reset(Transform self, Transform target, Vector3 targetOffset)
        {
            if (target == null)
                return;

            Place(self, target, targetOffset, 1f);
        }

        public override void Update(Transform self, Transform target, Vector3 targetOffset)
        {
            if (target == null)
                return;

            Place(self, target, targetOffset, Mathf.Clamp01(damping * Time.deltaTime));
        }

        void Place(Transform self, Transform target, Vector3 targetOffset, float t)
        {
            Vector3 wanted = target.position + targetOffset + Vector3.up * height;
            self.position = Vector3.Lerp(self.position, wanted, t);
            self.rotation = Quaternion.Euler(90f, target.eulerAngles.y, 0f);
        }
    }
}
