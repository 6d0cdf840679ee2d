/*
 * Models the parking brake as a pair of states: the shared base class checks the machine's parking
 * key on each input pass, and each subclass toggles `machine.parkingBrakesState` to the opposite
 * constant and shows or hides the park indicator.
 */
using UnityEngine;
using ControlFreak2;

namespace BusSimulator.Vehicle
{
    public class PakingBrakeState : VehicleState
    {
        #region Methods


        public override void HandleInput(MachineController machine)
        {
            // The handler runs on the key-down event, so holding the key triggers one toggle.
            if (CF2Input.GetKeyDown(machine.parkingKey))
            {
                OnParkingKeyPressed(machine);
            }
        }

        /// <summary>
        /// The base does nothing, so a subclass that doesn't override it ignores the key.
        /// </summary>
        protected virtual void OnParkingKeyPressed(MachineController machine)
        {
            //OVERIDE THIS
        }

        #endregion
    }

    public class ParkingOff : PakingBrakeState
    {
        protected override void OnParkingKeyPressed(MachineController machine)
        {
            machine.parkingBrakesState = VehicleState.PARKING_ON;
            Util.SetActiveIfNotNull(machine.vVisualEffects.parkIndicator, true);
            // Handbrake audio plays only when engaging; releasing in ParkingOn is silent.
            machine.vAudio.DoHandbrakeAudio();

            // The HUD is refreshed only when the vehicle is player-controllable.
            if (machine.standardInput.IsControllable)
            {
                TriggerHUDChanged(machine);
            }
        }
    }

    public class ParkingOn : PakingBrakeState
    {
        protected override void OnParkingKeyPressed(MachineController machine)
        {
            machine.parkingBrakesState = VehicleState.PARKING_OFF;
            Util.SetActiveIfNotNull(machine.vVisualEffects.parkIndicator, false);

            if (machine.standardInput.IsControllable)
            {
                TriggerHUDChanged(machine);
            }
        }
    }
}
