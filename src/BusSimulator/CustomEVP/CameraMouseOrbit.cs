using System;
using UnityEngine;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// Orbits around the vehicle: the horizontal and vertical axes turn the camera around it, the
    /// distance axis moves it nearer or farther, within limits, with damping.
    /// </summary>
    [Serializable]
    public class CameraMouseOrbit : CameraMode
    {
        public float distance = 12.0f;
        [Space(5)]
        public float minVerticalAngle = -20.0f;
        public float maxVerticalAngle = 80.0f;
        public float horizontalSpeed = 5f;
        public float verticalSpeed = 2.5f;
        public float orbitDamping = 4.0f;
        [Space(5)]
        public float minDistance = 5.0f;
        public float maxDistance = 50.0f;
        public float distanceSpeed = 10.0f;
        public float distanceDamping = 4.0f;
        [Space(5)]
        public string horizontalAxis = "Mouse X";
        public string verticalAxis = "Mouse Y";
        public string distanceAxis = "Mouse ScrollWheel";

        float m_orbitX = 0.0f;
        float m_orbitY = 0.0f;
        float m_orbitDistance;
        float m_savedRelativeX;

        /// <summary>
        /// Takes the orbit angles from the transform: the camera's own, or the target's to orbit from
        /// behind it.
        /// </summary>
        public override void Initialize(Transform self)
        {
            m_orbitDistance = distance;
            Vector3 angles = self.eulerAngles;
            m_orbitX = angles.y;
            m_orbitY = angles.x;
        }

        /// <summary>
        /// Keeps the orbit's heading relative to the target's, so it can be taken up again after the
        /// target has been moved and turned.
        /// </summary>
        public override void SaveState(Transform self, Transform target, Vector3 targetOffset)
        {
            base.SaveState(self, target, targetOffset);
            if (target != null)
            {
                m_savedRelativeX = Mathf.DeltaAngle(target.eulerAngles.y, m_orbitX);
            }
        }

        public override void RestoreState(Transform self, Transform target, Vector3 targetOffset, bool immediate = true)
        {
            base.RestoreState(self, target, targetOffset, immediate);
            if (target != null)
            {
                m_orbitX = target.eulerAngles.y + m_savedRelativeX;
                if (immediate)
                {
                    m_orbitDistance = distance;
                    self.rotation = Quaternion.Euler(m_orbitY, m_orbitX, 0f);
                    self.position = target.position + targetOffset + self.rotation * new Vector3(0.0f, 0.0f, -m_orbitDistance);
                }
            }
        }

        public override void Update(Transform self, Transform target, Vector3 targetOffset)
        {
            if (target == null)
                return;

            m_orbitX += GetInputForAxis(horizontalAxis) * horizontalSpeed;
            m_orbitY -= GetInputForAxis(verticalAxis) * verticalSpeed;
            distance -= GetInputForAxis(distanceAxis) * distanceSpeed;

            m_orbitY = Mathf.Clamp(m_orbitY, minVerticalAngle, maxVerticalAngle);
            distance = Mathf.Clamp(distance, minDistance, maxDistance);

            m_orbitDistance = Mathf.Lerp(m_orbitDistance, distance, distanceDamping * Time.deltaTime);
            self.rotation = Quaternion.Slerp(self.rotation, Quaternion.Euler(m_orbitY, m_orbitX, 0f), orbitDamping * Time.deltaTime);
            self.position = target.position + targetOffset + self.rotation * new Vector3(0.0f, 0.0f, -m_orbitDistance);
        }
    }
}
