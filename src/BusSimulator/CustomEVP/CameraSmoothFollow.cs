using System;
using UnityEngine;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// Follows behind the vehicle at a distance and height, turning after it with some delay. With
    /// followVelocity the camera lines up with the way the vehicle moves instead of the way it faces.
    /// With dynamicFollowVelocity that choice is made each frame: the camera follows the movement only
    /// while the driver presses the active throttle (throttleActive, the gear's throttle axis) and the
    /// vehicle moves forward, so backing up keeps the camera behind the vehicle.
    /// </summary>
    [Serializable]
    public class CameraSmoothFollow : CameraMode
    {
        public float distance = 10.0f;
        public float height = 5.0f;
        public float viewHeightRatio = 0.5f;
        [Space(5)]
        public float heightMultiplier = 0.1f;
        public float heightDamping = 2.0f;
        public float rotationDamping = 3.0f;
        [Space(5)]
        public bool followVelocity = true;
        public bool dynamicFollowVelocity = true;
        public string throttleActive = "Fire2";
        public float velocityDamping = 5.0f;

        Vector3 m_lastTargetPosition;
        Vector3 m_lastVelocity;
        float m_selfRotationAngle;
        float m_selfHeight;

        public override void Reset(Transform self, Transform target, Vector3 targetOffset)
        {
            if (target == null)
                return;

            m_lastTargetPosition = target.position + targetOffset;
            m_lastVelocity = target.forward * 2.0f;
            m_selfRotationAngle = self.eulerAngles.y;
            m_selfHeight = self.position.y;
        }

        public override void Update(Transform self, Transform target, Vector3 targetOffset)
        {
            if (target == null || Time.deltaTime <= 0f)
                return;

            Vector3 targetPosition = target.position + targetOffset;
            Vector3 updatedVelocity = (targetPosition - m_lastTargetPosition) / Time.deltaTime;
            m_lastTargetPosition = targetPosition;
            updatedVelocity.y = 0.0f;

            // Slow creeping (1 m/s or less) keeps the last direction.
            if (updatedVelocity.magnitude > 1.0f)
            {
                m_lastVelocity = Vector3.Lerp(m_lastVelocity, updatedVelocity, velocityDamping * Time.deltaTime);
            }

            if (dynamicFollowVelocity)
            {
                followVelocity = GetInputForAxis(throttleActive) > 0f && Vector3.Dot(updatedVelocity, target.forward) > 0f;
            }

            float wantedRotationAngle = followVelocity
                ? Mathf.Atan2(m_lastVelocity.x, m_lastVelocity.z) * Mathf.Rad2Deg
                : target.eulerAngles.y;
            // Higher speed lifts the camera a little.
            float wantedHeight = targetPosition.y + height + m_lastVelocity.magnitude * heightMultiplier;

            m_selfRotationAngle = Mathf.LerpAngle(m_selfRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
            m_selfHeight = Mathf.Lerp(m_selfHeight, wantedHeight, heightDamping * Time.deltaTime);

            Quaternion currentRotation = Quaternion.Euler(0f, m_selfRotationAngle, 0f);
            Vector3 selfPos = targetPosition - currentRotation * Vector3.forward * distance;
            selfPos.y = m_selfHeight;

            self.position = selfPos;
            self.LookAt(targetPosition + Vector3.up * height * viewHeightRatio);
        }
    }
}
