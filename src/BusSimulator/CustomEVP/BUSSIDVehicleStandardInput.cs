using UnityEngine;
using ControlFreak2;
using EVP;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// Reads the driver's input through Control Freak (touch pedals and wheel, or keys) into the
    /// vehicle controller while the bus IsControllable. Two pedal axes (throttleAxis, brakeAxis) and
    /// one combined axis (throttleAndBrakeAxis: up drives, down brakes) are read together. In the
    /// forward gear the forward input drives and the other brakes; with separateReverse (the reverse
    /// gear, where MachineController swaps the pedal axes and the rig turns the combined axis round)
    /// the reverse input drives the bus backwards and the forward input brakes it.
    /// </summary>
    public class BUSSIDVehicleStandardInput : MonoBehaviour
    {
        public VehicleController target;

        public string steerAxis = "Horizontal";
        public string throttleAndBrakeAxis = "Vertical";
        public string throttleAxis = "Fire2";
        public string brakeAxis = "Fire3";
        public string handbrakeAxis = "Jump";
        public bool separateReverse = false;

        private bool m_isControllable = true;

        /// <summary>
        /// Whether this is the bus the player drives (a network opponent's bus is set not
        /// controllable). It stays true while the input is disabled for a moment (as while
        /// passengers get off), so the bus's controls still answer then.
        /// </summary>
        public bool IsControllable
        {
            get { return m_isControllable; }
            set { m_isControllable = value; }
        }

        private void OnEnable()
        {
            if (target == null)
            {
                target = GetComponent<VehicleController>();
            }
        }

        private void FixedUpdate()
        {
            if (target == null || !IsControllable)
            {
                return;
            }

            float steerInput = Mathf.Clamp(CF2Input.GetAxis(steerAxis), -1.0f, 1.0f);

            float combined = CF2Input.GetAxis(throttleAndBrakeAxis);
            float forwardInput = Mathf.Clamp01(Mathf.Max(CF2Input.GetAxis(throttleAxis), combined));
            float reverseInput = Mathf.Clamp01(Mathf.Max(CF2Input.GetAxis(brakeAxis), -combined));

            float throttleInput;
            float brakeInput;
            if (!separateReverse)
            {
                throttleInput = forwardInput;
                brakeInput = reverseInput;
            }
            else
            {
                throttleInput = -reverseInput;
                brakeInput = forwardInput;
            }

            target.steerInput = steerInput;
            target.throttleInput = throttleInput;
            target.brakeInput = brakeInput;

            // The handbrake axis adds to the parking brake that MachineController keeps each frame.
            float handbrakeInput = Mathf.Clamp01(CF2Input.GetAxis(handbrakeAxis));
            if (handbrakeInput > 0f)
            {
                target.handbrakeInput = Mathf.Max(target.handbrakeInput, handbrakeInput);
            }
        }
    }
}
