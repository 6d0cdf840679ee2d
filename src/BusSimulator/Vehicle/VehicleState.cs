/*
 * Runs the bus controls as a state machine: engine, headlamps, strobes, turn signals, rear lights,
 * doors, wipers and reverse gear each sit in a MachineController field that points at one of the
 * static state objects declared below. The current state's HandleInput reads ControlFreak2 keys,
 * stores the next state object in that field and usually calls its Enter. Enter sets lamps,
 * indicators or audio and raises HUDChanged. Old-series buses handle the gear key and reverse lamp
 * inside the signal states. New-series buses use the reverse states and the cockpit indicators.
 */
using BusSimulator.Vehicle;
using UnityEngine;

namespace BusSimulator.Vehicle
{
    /// <summary>
    /// Base of every state. Enter applies a state's effects. HandleInput polls input. A subclass
    /// that does not override HandleInput (StrobesOff and StrobesOn here) re-runs Enter every time
    /// its input is polled.
    /// </summary>
    public class VehicleState
    {
        public virtual void Enter(MachineController machine) { }

        public virtual void HandleInput(MachineController machine)
        {
            Enter(machine);
        }

        /// <summary>
        /// Raises the HUD event only when standardInput.IsControllable is true. Otherwise a state
        /// change updates visuals without notifying the HUD.
        /// </summary>
        protected void TriggerHUDChanged(MachineController machine)
        {
            if (machine.standardInput.IsControllable)
            {
                EventManager.TriggerEvent(new GameplayEvent.HUDChanged(machine));
            }
        }

        /// <summary>
        /// The states are static singletons shared by every MachineController. Checks such as
        /// engineState == ENGINE_ON compare references, so a newly constructed state object would
        /// never match. Instance fields like m_prevBrakes or doorKeyPressed are likewise shared
        /// across all machines.
        /// </summary>
        public static EngineOff ENGINE_OFF = new EngineOff();
        public static EngineOn ENGINE_ON = new EngineOn();

        public static HeadlampOff HEADLAMP_OFF = new HeadlampOff();
        public static HeadlampNear HEADLAMP_NEAR = new HeadlampNear();
        public static HeadlampFar HEADLAMP_FAR = new HeadlampFar();
        public static HeadlampDim HEADLAMP_DIM = new HeadlampDim();

        public static StrobesOff STROBES_OFF = new StrobesOff();
        public static StrobesOn STROBES_ON = new StrobesOn();

        public static SignalOff SIGNAL_OFF = new SignalOff();
        public static SignalLeft SIGNAL_LEFT = new SignalLeft();
        public static SignalRight SIGNAL_RIGHT = new SignalRight();
        public static SignalHazard SIGNAL_HAZARD = new SignalHazard();
        public static SignalReverse SIGNAL_REVERSE = new SignalReverse();

        public static RearBrake REAR_BRAKE = new RearBrake();
        public static RearCity REAR_CITY = new RearCity();
        public static RearOff REAR_OFF = new RearOff();

        public static BlinkingState BLINKING = new BlinkingState();

        public static DoorOpen DOOR_OPEN = new DoorOpen();
        public static DoorClose DOOR_CLOSE = new DoorClose();

        public static WiperOff WIPER_OFF = new WiperOff();
        public static WiperIntermittent WIPER_INTERMITTENT = new WiperIntermittent();
        public static WiperMedium WIPER_MEDIUM = new WiperMedium();

        public static ReverseOff REVERSE_OFF = new ReverseOff();
        public static ReverseOn REVERSE_ON = new ReverseOn();

        public static ParkingOff PARKING_OFF = new ParkingOff();
        public static ParkingOn PARKING_ON = new ParkingOn();
    }

    public class EngineOff : VehicleState
    {
        /// <summary>
        /// Turning the engine off also forces the signals off through SIGNAL_OFF.Enter, so no
        /// indicator keeps blinking with the engine stopped.
        /// </summary>
        public override void Enter(MachineController machine)
        {
            machine.StopEngine();
            machine.signalStates = SIGNAL_OFF;
            machine.signalStates.Enter(machine);

            //OLD+NEW tata posisi kode disini beda
            if (machine.busSeries == MachineController.Series.New)
            {
                // On New-series buses the reverse lamp is cleared here. EngineOn.Enter restores it
                // from gearStateForward.
                machine.reverseStates = REVERSE_OFF;
                machine.reverseStates.Enter(machine);

                if (machine.vVisualEffects.fuelIndicator != null)
                    machine.vVisualEffects.fuelIndicator.SetActive(false);
            }

            //HUD
            if (machine.standardInput.IsControllable)
            {
                TriggerHUDChanged(machine);
            }

            //Fuel
            machine.StopFuelCalculation();
            machine.RandomFuelCrypto();
        }

        /// <summary>
        /// Only swaps engineState to ENGINE_ON. This method does not call Enter, so StartEngine is
        /// not run from here.
        /// </summary>
        public override void HandleInput(MachineController machine)
        {
            if (ControlFreak2.CF2Input.GetKeyDown(machine.turnEngineKey))
            {
                machine.engineState = ENGINE_ON;
            }
        }
    }

    public class EngineOn : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            machine.StartEngine();

            if (machine.busSeries == MachineController.Series.New)
            {
                // Re-derives the reverse state from the gear. For example, if the gear was flipped
                // to reverse while the engine was off (gearStateForward false), ReverseOff only
                // stored REVERSE_ON without entering it, and the lamp lights here.
                machine.reverseStates = machine.gearStateForward ? REVERSE_OFF : REVERSE_ON;
                machine.reverseStates.Enter(machine);

                if (machine.vVisualEffects.fuelIndicator != null)
                    machine.vVisualEffects.fuelIndicator.SetActive(true);
            }

            //HUD
            if (machine.standardInput.IsControllable)
            {
                TriggerHUDChanged(machine);
            }
        }

        public override void HandleInput(MachineController machine)
        {
            // Mirror of EngineOff.HandleInput: it only assigns ENGINE_OFF and leaves Enter
            // uncalled.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.turnEngineKey))
            {
                machine.engineState = ENGINE_OFF;
            }
        }
    }

    /// <summary>
    /// Also the base of HeadlampNear, HeadlampFar and HeadlampDim. Its dim-key HandleInput is
    /// therefore shared by the Off, Near and Far states.
    /// </summary>
    public class HeadlampOff : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            machine.SetHeadlampOff();

            machine.currentHeadlampStates = HEADLAMP_OFF;

            // The test is on prevRearState, not rearStates. The rear lights are switched off and
            // re-entered only when the remembered state is not already REAR_OFF.
            if (machine.prevRearState != REAR_OFF)
            {
                machine.rearStates = REAR_OFF;
                machine.rearStates.Enter(machine);
            }

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // A dim-key press from Off, Near or Far sets headlamp to Dim and calls ResetHeadlamp,
            // then announces GiveDim(true). HeadlampDim.HandleInput undoes this on key release.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.dimKey))
            {
                machine.headlamp = MachineController.Headlamp.Dim;
                machine.ResetHeadlamp();

                EventManager.TriggerEvent(new GameplayEvent.GiveDim(true));
            }
        }
    }

    public class HeadlampNear : HeadlampOff
    {
        public override void Enter(MachineController machine)
        {
            machine.SetHeadlampNear();
            // Unlike HeadlampOff, Near enters REAR_CITY on every entry without checking
            // prevRearState.
            machine.rearStates = REAR_CITY;
            machine.rearStates.Enter(machine);

            machine.currentHeadlampStates = HEADLAMP_NEAR;
            TriggerHUDChanged(machine);
        }
    }

    public class HeadlampFar : HeadlampOff
    {
        public override void Enter(MachineController machine)
        {
            machine.SetHeadlampFar();
            // Same rear-light handling as HeadlampNear: the tail lights are entered each time Far
            // is entered.
            machine.rearStates = REAR_CITY;
            machine.rearStates.Enter(machine);

            machine.currentHeadlampStates = HEADLAMP_FAR;
            TriggerHUDChanged(machine);
        }
    }

    /// <summary>
    /// Dim lasts only while the dim key is held. Its Enter changes neither the rear lights nor the
    /// HUD.
    /// </summary>
    public class HeadlampDim : HeadlampOff
    {
        public override void Enter(MachineController machine)
        {
            machine.HeadlampDimOn();
            machine.headlamp = MachineController.Headlamp.Dim;
            machine.currentHeadlampStates = HEADLAMP_DIM;
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // On release, the dim lamp goes off and RevertHeadlamp runs before ResetHeadlamp. The
            // current rear state is then re-entered so the tail or off lamps are applied again.
            // For example, Near → press dim → Dim → release → back through RevertHeadlamp.
            if (ControlFreak2.CF2Input.GetKeyUp(machine.dimKey))
            {
                machine.HeadlampDimOff();

                machine.RevertHeadlamp();
                machine.ResetHeadlamp();

                machine.rearStates.Enter(machine);

                EventManager.TriggerEvent(new GameplayEvent.GiveDim(false));
            }
        }
    }

    public class StrobesOff : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            // Strobes have no key handling here. StrobesOff and StrobesOn inherit
            // VehicleState.HandleInput, which re-applies Enter and the HUD event on each poll.
            machine.vVisualEffects.SetStrobes(false);

            machine.currentStrobesStates = STROBES_OFF;

            TriggerHUDChanged(machine);
        }
    }

    public class StrobesOn : StrobesOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetStrobes(true);

            machine.currentStrobesStates = STROBES_ON;

            TriggerHUDChanged(machine);
        }
    }

    /// <summary>
    /// Base of every signal state. Its HandleInput handles switching between signals, and on
    /// Old-series buses it also handles the gear key.
    /// </summary>
    public class SignalOff : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, false);

            if (machine.busSeries == MachineController.Series.Old)
            {
                // On Old-series buses the reverse lamp belongs to the signal group, so clearing
                // signals clears it too.
                machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, false);
            }

            if (machine.busSeries == MachineController.Series.New)
            {
                // The cockpit hazard indicator exists only on New-series buses and may be
                // unassigned, hence the null check.
                if (machine.vVisualEffects.hazardIndicator != null)
                {
                    machine.vVisualEffects.hazardIndicator.SetActive(false);
                }

                machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, false);
            }

            TriggerHUDChanged(machine);
        }

        /// <summary>
        /// No-op here. Only SignalReverse overrides this overload, so the call with doSignalAudio
        /// false has an effect only when the current signal state is SIGNAL_REVERSE.
        /// </summary>
        public virtual void Enter(MachineController machine, bool doSignalAudio) { }

        /// <summary>
        /// No-op for SignalOff. Each active signal overrides it to cancel itself.
        /// </summary>
        public virtual void Reset(MachineController machine) { }

        public override void HandleInput(MachineController machine)
        {
            // These are separate ifs, not else-ifs, and none of them checks IsControllable. If
            // left, right and hazard are all pressed in one frame, each is entered in turn and
            // hazard ends up current. No signal can be started while the engine is off.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.leftSignalKey)
                && machine.engineState == ENGINE_ON)
            {
                machine.signalStates = SIGNAL_LEFT;
                machine.signalStates.Enter(machine);
            }

            if (ControlFreak2.CF2Input.GetKeyDown(machine.rightSignalKey)
                && machine.engineState == ENGINE_ON)
            {
                machine.signalStates = SIGNAL_RIGHT;
                machine.signalStates.Enter(machine);
            }

            if (ControlFreak2.CF2Input.GetKeyDown(machine.hazardSignalKey)
                && machine.engineState == ENGINE_ON)
            {
                machine.signalStates = SIGNAL_HAZARD;
                machine.signalStates.Enter(machine);
            }

            //OLD SAJA TAK ENABLE, KAN NGGK ADA SIGNAL BUTTON, KALO LANGSUNG PINDAINNYA KACAU
            if (machine.busSeries == MachineController.Series.Old &&
                ControlFreak2.CF2Input.GetKeyDown(machine.changeGearKey))
            {
                // Old-series gear change: flip the gear, play the gear audio, resync the axis,
                // then let ResetGearSignal(true) pick the signal. The state is re-entered silently
                // only when the engine is on.
                machine.gearStateForward = !machine.gearStateForward;
                machine.vAudio.DoGearChangeAudio();
                machine.SyncAxis();
                machine.ResetGearSignal(true);

                TriggerHUDChanged(machine);

                if (machine.engineState == ENGINE_ON)
                    machine.signalStates.Enter(machine, false);
            }
        }
    }

    /// <summary>
    /// Entering Left first clears Right and Hazard, so switching directly from another signal
    /// leaves a single lamp lit.
    /// </summary>
    public class SignalLeft : SignalOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, false);

            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, true);

            if (machine.busSeries == MachineController.Series.Old)
            {
                machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, false);
            }
            else if (machine.vVisualEffects.hazardIndicator != null)
            {
                machine.vVisualEffects.hazardIndicator.SetActive(false);
            }

            TriggerHUDChanged(machine);
        }

        /// <summary>
        /// Re-enters whatever machine.signalStates holds after ResetGearSignal(false) returns, so
        /// the resulting lamps depend on that call.
        /// </summary>
        public override void Reset(MachineController machine)
        {
            machine.ResetGearSignal(false);
            machine.signalStates.Enter(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // Pressing the left key again cancels via Reset, and nothing else is handled that
            // frame. Any other key falls through to SignalOff.HandleInput, so Left can go straight
            // to Right or Hazard.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.leftSignalKey))
            {
                Reset(machine);
            }
            else
            {
                base.HandleInput(machine);
            }
        }
    }

    public class SignalRight : SignalOff
    {
        /// <summary>
        /// Same pattern as SignalLeft with the sides swapped.
        /// </summary>
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, false);

            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, true);

            if (machine.busSeries == MachineController.Series.Old)
            {
                machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, false);
            }
            else if (machine.vVisualEffects.hazardIndicator != null)
            {
                machine.vVisualEffects.hazardIndicator.SetActive(false);
            }

            TriggerHUDChanged(machine);
        }

        public override void Reset(MachineController machine)
        {
            machine.ResetGearSignal(false);
            machine.signalStates.Enter(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // Pressing the right key again cancels. Other keys go through the shared SignalOff
            // handling.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.rightSignalKey))
            {
                Reset(machine);
            }
            else
            {
                base.HandleInput(machine);
            }
        }
    }

    public class SignalHazard : SignalOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, false);

            // Hazard is driven as its own signal, with Left and Right turned off. New-series buses
            // also show the cockpit hazard indicator.
            machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, true);

            if (machine.busSeries == MachineController.Series.Old)
            {
                machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, false);
            }

            if (machine.busSeries == MachineController.Series.New)
            {
                if (machine.vVisualEffects.hazardIndicator != null)
                {
                    machine.vVisualEffects.hazardIndicator.SetActive(true);
                }
            }

            TriggerHUDChanged(machine);
        }

        public override void Reset(MachineController machine)
        {
            machine.ResetGearSignal(false);
            machine.signalStates.Enter(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // Pressing the hazard key again cancels. Other keys go through the shared SignalOff
            // handling.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.hazardSignalKey))
            {
                Reset(machine);
            }
            else
            {
                base.HandleInput(machine);
            }
        }
    }

    public class SignalReverse : SignalOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, false);
            machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, false);

            // Used by Old-series buses, where reverse is shown as a signal. Entering it clears
            // every other signal lamp.
            machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, true);

            TriggerHUDChanged(machine);
        }

        public override void Enter(MachineController machine, bool doSignalAudio = true)
        {
            // Same as the one-argument Enter, but doSignalAudio is passed to each TurnSignal.
            // SignalOff.HandleInput calls it with false after a gear change.
            machine.vVisualEffects.TurnSignal(SIGNAL_LEFT, false, doSignalAudio);
            machine.vVisualEffects.TurnSignal(SIGNAL_RIGHT, false, doSignalAudio);
            machine.vVisualEffects.TurnSignal(SIGNAL_HAZARD, false, doSignalAudio);

            machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, true, doSignalAudio);

            TriggerHUDChanged(machine);
        }

        public override void Reset(MachineController machine)
        {
            // Leaving reverse flips the gear back with audio and an axis sync, just like entering
            // it in SignalOff. It then re-enters the signal state that ResetGearSignal(true)
            // leaves.
            machine.gearStateForward = !machine.gearStateForward;
            machine.vAudio.DoGearChangeAudio();
            machine.SyncAxis();
            machine.ResetGearSignal(true);

            machine.signalStates.Enter(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            // While in reverse, the gear key leaves it. Other keys reach SignalOff.HandleInput,
            // whose own gear-key branch cannot fire here because that key was not pressed this
            // frame.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.changeGearKey))
            {
                Reset(machine);
            }
            else
            {
                base.HandleInput(machine);
            }
        }
    }

    /// <summary>
    /// Shared brake logic for the rear-light states. A brake input above 0.1 counts as pressed, so
    /// 0.05 does not. Changes are tracked only while the engine is on.
    /// </summary>
    public class RearLight : VehicleState
    {
        protected bool m_prevBrakes;

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            bool brakes = machine.vController.brakeInput > 0.1f;

            if (machine.engineState == ENGINE_ON)
            {
                // Acts only on a change of brake input. m_prevBrakes is written on the object that
                // handled the change, not on the state switched to, and REAR_BRAKE, REAR_CITY and
                // REAR_OFF each keep their own copy.
                if (brakes != m_prevBrakes)
                {
                    if (brakes)
                    {
                        machine.rearStates = REAR_BRAKE;
                        machine.rearStates.Enter(machine);
                    }
                    else
                    {
                        // Exit runs before leaving, so releasing the brake plays RearBrake's
                        // air-brake sound. The lights then return to prevRearState.
                        machine.rearStates.Exit(machine);
                        machine.rearStates = machine.prevRearState;
                        machine.rearStates.Enter(machine);
                    }

                    m_prevBrakes = brakes;
                }
            }
        }

        /// <summary>
        /// Hook for leaving a rear state. Only RearBrake overrides it.
        /// </summary>
        public virtual void Exit(MachineController machine) { }
    }

    public class RearBrake : RearLight
    {
        /// <summary>
        /// The type strings are public, so any change to them applies to every machine through the
        /// shared static instance.
        /// </summary>
        public string type = "On";

        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetBrakeLights(type);
        }

        public override void Exit(MachineController machine)
        {
            machine.vAudio.DoAirBrakeAudio();
        }
    }

    public class RearCity : RearLight
    {
        /// <summary>
        /// The same value is passed to both brake and city lights, so the tail lamps light through
        /// both calls.
        /// </summary>
        public string type = "Tail";

        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetBrakeLights(type);
            machine.vVisualEffects.SetCityLights(type);
        }
    }

    public class RearOff : RearLight
    {
        public string type = "Off";

        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetBrakeLights(type);
            machine.vVisualEffects.SetCityLights(type);
        }
    }

    public class BlinkingState : EngineOn
    {
        float blinkDuration = 3f;
        float blinkInterval = 0.1f;
        float blinkRemainTime;
        float time;

        public override void Enter(MachineController machine)
        {

        }

        public void Update(MachineController machine)
        {
            // Update ends the state at once by calling Exit.
            Exit(machine);
        }

        public void Exit(MachineController machine)
        {
            // Exit turns traffic-car collisions back on and clears the machine's blinking flag.
            machine.vVisualEffects.EnableColliderWithTrafficCar();
            machine.SetBlinkingState(false);
        }
    }

    public class DoorClose : VehicleState
    {
        /// <summary>
        /// Latches a key press until vVisualEffects.DoorTimer equals 0. A press made while the
        /// timer is non-zero is acted on later instead of being lost.
        /// </summary>
        public bool doorKeyPressed;

        protected bool isDoorOpen;

        public override void Enter(MachineController machine)
        {
            // isDoorOpen is set on entry and is read by ToggleDoors before switching, so it tells
            // ToggleDoors which way the doors currently are.
            isDoorOpen = false;

            if (machine.busSeries == MachineController.Series.New
                && machine.vVisualEffects.doorIndicator != null)
            {
                machine.vVisualEffects.doorIndicator.SetActive(false);
            }

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            if (ControlFreak2.CF2Input.GetKeyDown(machine.toggleDoorKey))
            {
                doorKeyPressed = true;
            }

            if (doorKeyPressed && machine.vVisualEffects.DoorTimer == 0)
            {
                doorKeyPressed = false;
                // ToggleDoors receives the current state (false here) before the state switches to
                // DOOR_OPEN, which is entered immediately.
                machine.vVisualEffects.ToggleDoors(isDoorOpen);

                machine.doorStates = DOOR_OPEN;
                machine.doorStates.Enter(machine);
            }
        }
    }

    public class DoorOpen : DoorClose
    {
        public override void Enter(MachineController machine)
        {
            isDoorOpen = true;

            if (machine.busSeries == MachineController.Series.New
                && machine.vVisualEffects.doorIndicator != null)
            {
                machine.vVisualEffects.doorIndicator.SetActive(true);
            }

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            if (ControlFreak2.CF2Input.GetKeyDown(machine.toggleDoorKey))
            {
                doorKeyPressed = true;
            }

            // Mirror of DoorClose: the latched press moves the state to DOOR_CLOSE once DoorTimer
            // equals 0, passing isDoorOpen true.
            if (doorKeyPressed && machine.vVisualEffects.DoorTimer == 0)
            {
                doorKeyPressed = false;
                machine.vVisualEffects.ToggleDoors(isDoorOpen);
                machine.doorStates = DOOR_CLOSE;
                machine.doorStates.Enter(machine);
            }
        }
    }

    /// <summary>
    /// Each wiper-key press advances one step in the cycle Off → Intermittent → Medium → Off.
    /// </summary>
    public class WiperOff : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetWiperMode(MachineController.Wiper.Off);

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            if (ControlFreak2.CF2Input.GetKeyDown(machine.wiperKey))
            {
                machine.wiperState = WIPER_INTERMITTENT;
                machine.wiperState.Enter(machine);
            }
        }
    }

    public class WiperIntermittent : WiperOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetWiperMode(MachineController.Wiper.Intermittent);

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            if (ControlFreak2.CF2Input.GetKeyDown(machine.wiperKey))
            {
                machine.wiperState = WIPER_MEDIUM;
                machine.wiperState.Enter(machine);
            }
        }
    }

    public class WiperMedium : WiperOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.SetWiperMode(MachineController.Wiper.Medium);

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (!machine.standardInput.IsControllable) return;

            if (ControlFreak2.CF2Input.GetKeyDown(machine.wiperKey))
            {
                machine.wiperState = WIPER_OFF;
                machine.wiperState.Enter(machine);
            }
        }
    }

    /// <summary>
    /// Used for the reverse lamp. EngineOn and EngineOff manage these states only on New-series
    /// buses.
    /// </summary>
    public class ReverseOff : VehicleState
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, false);

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            // There is no IsControllable check, unlike most other states. The gear is flipped and
            // REVERSE_ON is stored even with the engine off, but the lamp is lit only when the
            // engine is on.
            if (ControlFreak2.CF2Input.GetKeyDown(machine.changeGearKey))
            {
                machine.gearStateForward = !machine.gearStateForward;
                machine.vAudio.DoGearChangeAudio();
                machine.SyncAxis();

                machine.reverseStates = REVERSE_ON;

                TriggerHUDChanged(machine);

                if (machine.engineState == ENGINE_ON)
                    machine.reverseStates.Enter(machine);
            }
        }
    }

    public class ReverseOn : ReverseOff
    {
        public override void Enter(MachineController machine)
        {
            machine.vVisualEffects.TurnSignal(SIGNAL_REVERSE, true);

            TriggerHUDChanged(machine);
        }

        public override void HandleInput(MachineController machine)
        {
            if (ControlFreak2.CF2Input.GetKeyDown(machine.changeGearKey))
            {
                machine.gearStateForward = !machine.gearStateForward;
                machine.vAudio.DoGearChangeAudio();
                machine.SyncAxis();

                // Leaving reverse enters REVERSE_OFF without checking the engine, so the lamp is
                // cleared in every case.
                machine.reverseStates = REVERSE_OFF;

                TriggerHUDChanged(machine);

                machine.reverseStates.Enter(machine);
            }
        }
    }
}
