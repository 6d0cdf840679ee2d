using System;
using UnityEngine;
using ControlFreak2;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// One view of the vehicle camera (BUSSIDVehicleCameraController): the controller calls these
    /// hooks with its own transform (self), the vehicle it looks at (target) and the offset of the
    /// target's centre of mass in world axes. A view that needs nothing leaves a hook empty.
    /// </summary>
    [Serializable]
    public class CameraMode
    {
        // The camera's pose relative to the target, kept by SaveState for RestoreState.
        Vector3 m_savedLocalPosition;
        Quaternion m_savedLocalRotation = Quaternion.identity;
        bool m_hasSavedState;

        /// <summary>
        /// Takes the view points this view uses from the vehicle's view config.
        /// </summary>
        public virtual void SetViewConfig(EVP.VehicleViewConfig viewConfig) { }

        /// <summary>
        /// Takes the view's starting values from a transform (the camera, or the target to align with).
        /// </summary>
        public virtual void Initialize(Transform self) { }

        public virtual void OnEnable(Transform self, Transform target, Vector3 targetOffset) { }

        public virtual void OnDisable(Transform self, Transform target, Vector3 targetOffset) { }

        /// <summary>
        /// Starts the view afresh from where the camera is now.
        /// </summary>
        public virtual void Reset(Transform self, Transform target, Vector3 targetOffset) { }

        /// <summary>
        /// Moves the camera for this frame.
        /// </summary>
        public virtual void Update(Transform self, Transform target, Vector3 targetOffset) { }

        /// <summary>
        /// Keeps the camera's place relative to the target, before the vehicle is moved elsewhere (a
        /// route section being left).
        /// </summary>
        public virtual void SaveState(Transform self, Transform target, Vector3 targetOffset)
        {
            m_hasSavedState = target != null;
            if (!m_hasSavedState)
            {
                return;
            }

            m_savedLocalPosition = target.InverseTransformPoint(self.position);
            m_savedLocalRotation = Quaternion.Inverse(target.rotation) * self.rotation;
        }

        /// <summary>
        /// Puts the camera back in the place SaveState kept, relative to where the target is now
        /// (immediate), then starts the view afresh from there. Without immediate the camera stays
        /// where it is and the view takes it over from there.
        /// </summary>
        public virtual void RestoreState(Transform self, Transform target, Vector3 targetOffset, bool immediate = true)
        {
            if (immediate && m_hasSavedState && target != null)
            {
                self.position = target.TransformPoint(m_savedLocalPosition);
                self.rotation = target.rotation * m_savedLocalRotation;
            }

            Reset(self, target, targetOffset);
        }

        /// <summary>
        /// The value of an input axis through Control Freak (touch or keys); 0 for no axis name.
        /// </summary>
        public float GetInputForAxis(string axisName)
        {
            if (string.IsNullOrEmpty(axisName))
                return 0f;
            return CF2Input.GetAxis(axisName);
        }
    }
}
