/*
 * Translates the game's generic vehicle-effect calls into settings on a NORLANIAVehicle component
 * on the same object. Initialize and OnStart wire up the driver view, the optional GPS object, the
 * collider tag, the box collider size and the mirror cameras. Later calls and the per-frame
 * OnUpdate write door, wiper, lamp and mirror flags on that vehicle's parts. Mirror rendering
 * starts forced off and is switched on only while the camera is in driver view.
 */
using UnityEngine;

/// <summary>
/// Maps the game's generic visual-effect calls onto the parts of a player-made NORLANIAVehicle found on
/// this object and its children.
/// </summary>
public class BUSSIDVehicleVisualEffectsModVehicle : BusSimulator.CustomEVP.BUSSIDVehicleVisualEffects
{
    private NORLANIAVehicle _vehicle;

    /// <summary>
    /// Looks up the component on first use and caches it; Unity's null check also triggers a fresh
    /// lookup if the cached component was destroyed.
    /// </summary>
    private NORLANIAVehicle vehicle
    {
        get
        {
            if (_vehicle == null)
            {
                _vehicle = this.GetComponent<NORLANIAVehicle>();
            }

            return _vehicle;
        }
    }

    public override void Initialize()
    {
        EVP.VehicleViewConfig viewConfig = this.GetComponent<EVP.VehicleViewConfig>();
	    viewConfig.driverView = vehicle.GetComponentInChildren<DriverViewPointVehiclePart>().transform;
        // The GPS part is optional, so gps keeps its earlier value when none exists among the
        // children.
        GPSVehiclePart gpsPart = vehicle.GetComponentInChildren<GPSVehiclePart>();
        if(gpsPart != null)
        {
            this.gps = gpsPart.gameObject;
        }
        this.vehicleModel = vehicle.model;
        // Mirrors stay hidden until OnVehicleCameraChanged reports the driver view.
        vehicle.mirrors.enabledMirrors.forceNotRender = true;
    }

    protected override void OnStart ()
    {
        this.vehicleCollider = vehicle.GetComponentInChildren<ColliderVehiclePart>().gameObject;
        // Tagging the collider part lets anything looking for the "Player" tag treat it as the
        // player.
        vehicleCollider.gameObject.tag = "Player";
        var boxCollider = vehicle.GetComponent<BoxCollider>();
        // Bounds are read from the collider part and copied onto the vehicle's own BoxCollider, so
        // the box matches the part's size and centre.
        var colBounds = vehicleCollider.GetComponent<Collider>().bounds;
        boxCollider.size = colBounds.size;
        boxCollider.center = colBounds.center;

        foreach (VehicleMirrors.Mirror mirror in vehicle.mirrors.mirrors)
        {
			// Each mirror camera gets a MirrorCamera with its own update control turned off.
			mirror.camera.gameObject.AddComponent<MirrorCamera>().controlUpdates = false;
        }
    }

    public override void EnableRearviewMirror(bool leftMirrorActive, bool rightMirrorActive)
    {

    }

    public override void ToggleDoors(bool open)
    {
        vehicle.doors.opened = !open;
    }

    /// <summary>
    /// Values other than Off, Intermittent and Medium leave the wipers unchanged. Intermittent
    /// halves the speed to 0.5 and keeps a 1 second pause; Medium runs at speed 1 with no pause.
    /// </summary>
    public override void SetWiperMode(BusSimulator.Vehicle.MachineController.Wiper mode)
    {
        switch (mode)
        {
            case BusSimulator.Vehicle.MachineController.Wiper.Off:
                vehicle.wipers.isOn = false;
                vehicle.wipers.pause = 1f;
                vehicle.wipers.speed = 1f;
                break;
            case BusSimulator.Vehicle.MachineController.Wiper.Intermittent:
                vehicle.wipers.isOn = true;
                vehicle.wipers.pause = 1f;
                vehicle.wipers.speed = .5f;
                break;
            case BusSimulator.Vehicle.MachineController.Wiper.Medium:
                vehicle.wipers.isOn = true;
                vehicle.wipers.pause = 0f;
                vehicle.wipers.speed = 1f;
                break;
        }
    }

    private void UpdateWipersState()
    {
        var wiper = vehicle.wipers;
        // Rain reaches the glass only while it is raining and the vehicle is not under cover.
        wiper.rainIsOn = rainDropState != BUSSIDRain.State.NoRain && !isCoveredFromRain;
        // NoRain has no case, so the dry force, rain force and drop interval keep the values from
        // the last rainy state.
        switch (rainDropState)
        {
            case BUSSIDRain.State.RainLight:
                wiper.dryForce = 3E-3f;
                wiper.rainForce = 0;
                wiper.dropsInterval = 0.1f;
                break;
            case BUSSIDRain.State.RainMedium:
                wiper.dryForce = 5E-3f;
                wiper.rainForce = 1;
                wiper.dropsInterval = 0.05f;
                break;
            case BUSSIDRain.State.RainHeavy:
                wiper.dryForce = 5E-3f;
                wiper.rainForce = 2;
                wiper.dropsInterval = 0.05f;
                break;
        }
    }

    protected override void OnUpdate()
    {
        vehicle.mirrors.enabledMirrors.left = GameController.Instance.player.settings.leftRearView;
        vehicle.mirrors.enabledMirrors.right = GameController.Instance.player.settings.rightRearView;
        // The centre mirror has no setting of its own and follows the right rear-view setting.
        vehicle.mirrors.enabledMirrors.center = vehicle.mirrors.enabledMirrors.right;
        UpdateWipersState();
    }

    public override void TurnSignal(BusSimulator.Vehicle.VehicleState state, bool on, bool sounding = true)
    {
        
        // The sound plays before the reverse check, so SIGNAL_REVERSE still sounds.
        if (sounding)
        {   
	       m_audio.DoSignalsAudio(on);
        }
        // The reverse gear has no turn lamp here (VehicleLamps lights the reverse lamps from the
        // throttle), so it leaves the turn lamps as they are.
        if (state == BusSimulator.Vehicle.VehicleState.SIGNAL_REVERSE)
        {
            return;
        }
        // Every call rewrites all three lamps. For example, SIGNAL_LEFT with on true gives left
        // true, right false and alarm false. Any state with on false turns all three off.
        vehicle.lamps.isOn.leftSignal = state == BusSimulator.Vehicle.VehicleState.SIGNAL_LEFT && on;
        vehicle.lamps.isOn.rightSignal = state == BusSimulator.Vehicle.VehicleState.SIGNAL_RIGHT && on;
        vehicle.lamps.isOn.alarm = state == BusSimulator.Vehicle.VehicleState.SIGNAL_HAZARD && on;
    }

    protected override void OnVehicleCameraChanged(GameplayEvent.VehicleCameraChanged evt)
    {
        switch(evt.mode)
        {
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.DriverView:
                vehicle.mirrors.enabledMirrors.forceNotRender = false;
                break;
            default:
                vehicle.mirrors.enabledMirrors.forceNotRender = true;
                break;
        }
    }
}
