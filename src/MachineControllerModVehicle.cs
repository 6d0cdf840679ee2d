/*
 * Maps the base machine controller's headlamp, dimmer and engine commands onto a NORLANIAVehicle
 * component on the same GameObject. The three headlamp setters share one helper that keeps light
 * state, lamp flags and the inherited headlamp value in step.
 */
using UnityEngine;


public class MachineControllerModVehicle : BusSimulator.Vehicle.MachineController
{
	//Fields
	private NORLANIAVehicle _vehicle;

	//Constructors
	public MachineControllerModVehicle(): base()
	{
	}

	//Properties
	private NORLANIAVehicle vehicle
	{
		get
		{
			// The component is looked up once and cached; while none is found, each access retries
			// GetComponent.
			if (_vehicle == null)
			{
				_vehicle = GetComponent<NORLANIAVehicle>();
			}

			return _vehicle;
		}
	}

	//Methods
	private void OnEnable()
	{
	}

	public override void SetHeadlampOff()
	{
		SetHeadlightsState(VehicleLights.HeadlightState.Off, BusSimulator.Vehicle.MachineController.Headlamp.Off);
	}

	public override void SetHeadlampNear()
	{
		SetHeadlightsState(VehicleLights.HeadlightState.Near, BusSimulator.Vehicle.MachineController.Headlamp.Near);
	}

	public override void SetHeadlampFar()
	{
		SetHeadlightsState(VehicleLights.HeadlightState.Far, BusSimulator.Vehicle.MachineController.Headlamp.Far);
	}

	private void SetHeadlightsState(VehicleLights.HeadlightState state, BusSimulator.Vehicle.MachineController.Headlamp headlampType)
	{
		vehicle.lights.state = state;
		// At most one flag ends up true: Far gives near false and far true, while Off clears both.
		vehicle.lamps.isOn.headlightNear = state == VehicleLights.HeadlightState.Near;
		vehicle.lamps.isOn.headlightFar = state == VehicleLights.HeadlightState.Far;
		headlamp = headlampType;
	}
	
	public override void HeadlampDimOn()
	{
		vehicle.lights.dim = true;
		vehicle.lamps.isOn.dim = true;
		vAudio.DoDimmerAudio();
	}

	public override void HeadlampDimOff()
	{
		vehicle.lights.dim = false;
		vehicle.lamps.isOn.dim = false;
	}

	public override void StartEngine()
	{
		BusSimulator.CustomEVP.BUSSIDRigidbodyPause pause = GetComponent<BusSimulator.CustomEVP.BUSSIDRigidbodyPause>();
		// Unity's bool conversion is false for a missing component, so vehicles without it skip
		// unpausing.
		if (pause)
		{
			pause.pause = false;
		}

		vehicle.engine.isIgnitionOn = true;
		StartFuelCalculation();
	}

	public override void StopEngine()
	{
		vehicle.engine.isIgnitionOn = false;
	}
}
