// Driving the bus: the pedals, steering and reverse gear, the controls and their lamps and sounds, fuel
// (burning, running out, the refills), pause, the camera views and the trip figures, on the stock bus and on a mod
// bus; and a mod vehicle's own parts running.
using System.Collections.Generic;
using System.Linq;
using BusSimulator.CustomEVP;
using BusSimulator.Modules;
using BusSimulator.Vehicle;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrivingTests
{
    static GameController Gc => GameController.Instance;
    /// <summary>
    /// The tests read this speed as positive forward and negative while backing, compared in m/s
    /// before the ×3.6 km/h conversion below.
    /// </summary>
    static EVP.VehicleController Controller => Gc.playerBus.GetComponent<EVP.VehicleController>();
    static Transform Bus => Gc.playerBus.transform;
    const string Popup = "UIController(Clone)/Popup/";

    /// <summary>Starts a session on the Harbor - Hillside route with the given bus (a mod bus is written first).</summary>
    static MachineController Drive(string mode = "FreeMode", string bus = null)
    {
        World.Start();
        World.Run("frames 20");
        // The mod bus files are written before the bus is chosen so the session can load them; the
        // van is written without a collider.
        if (bus == "MOD_Shuttle") ModVehicleTests.WriteBus("Shuttle");
        if (bus == "MOD_Van") ModVehicleTests.WriteBus("Van", collider: false);
        // The bus is chosen before Play is clicked, so the session spawns it.
        if (bus != null) Gc.player.selectedBusID = bus;
        World.Run("click TitleScreen/TitleMenu/" + mode, "click City_Harbor", "click City_Hillside", "click TitleScreen/MapMenu/Play", "frames 300");
        var m = Gc.playerBus.GetComponent<MachineController>();
        // Only mod buses carry this component; for the stock bus it is null, and the wait below
        // watches the engine audio instead.
        var mod = Gc.playerBus.GetComponent<NORLANIAVehicle>();
        // The engine starts once the section is in: until its running sound (or a mod's engine) is on.
        for (int i = 0; i < 500 && !(mod != null ? mod.engine.isEngineRunning : m.vAudio.engineAudio.isPlaying); i++) World.Run("frames 1");
        return m;
    }

    /// <summary>The states an object's active flag takes over the frames.</summary>
    static HashSet<bool> Seen(System.Func<bool> state, int frames)
    {
        // Collects the distinct values the state takes, one sample per frame. A count of 2 means
        // it changed within the window, e.g. a lamp blinking.
        var seen = new HashSet<bool>();
        for (int i = 0; i < frames; i++) { World.Run("frames 1"); seen.Add(state()); }
        return seen;
    }

    static string PopupText(string part) => GameObject.Find(Popup + part).GetComponent<Text>().text;
    /// <summary>
    /// Casting the Transform enumerates its direct children; sorting the names keeps the assertions
    /// independent of layout order.
    /// </summary>
    static string[] PopupButtons() => Gc.uiController.popupButtons.Cast<Transform>().Select(t => t.name).OrderBy(n => n).ToArray();

    [Fact]
    public void Drive_ThrottleMovesBrakeStopsSteeringTurnsAndReverseBacks()
    {
        var m = Drive();
        World.Run("axis Vertical 1 150");
        Assert.True(Controller.speed > 3f && Bus.position.z > 32f);
        // A negative pedal while rolling forward brakes rather than reverses: the bus comes to
        // rest with the rear in REAR_BRAKE and the brake lights on.
        World.Run("axis Vertical -1 100");
        Assert.Equal(0f, Controller.speed, 2);
        Assert.Same(VehicleState.REAR_BRAKE, m.rearStates);
        Assert.True(m.vVisualEffects.brakeLights.activeSelf);
        // The brake lights go off a frame after the pedal is released.
        World.Run("axis Vertical 0 1", "frames 1");
        Assert.False(m.vVisualEffects.brakeLights.activeSelf);
        World.Run("axis Horizontal 1", "axis Vertical 1 150", "axis Horizontal 0 1");
        // A y heading between 10 and 180 degrees means the bus turned toward +x, which is right
        // when facing +z.
        Assert.InRange(Bus.eulerAngles.y, 10f, 180f);

        // The reverse gear turns the pedal axis round: the same pedal backs the bus.
        World.Run("axis Vertical -1 200", "key G");
        // The gear change is made only after the bus has braked to rest.
        Assert.False(m.gearStateForward);
        Assert.True(m.vVisualEffects.reverseLights.activeSelf);
        World.Run("axis Vertical 1 150");
        // In reverse the forward pedal gives a negative speed.
        Assert.True(Controller.speed < -2f);
        World.Run("key G");
        Assert.True(m.gearStateForward && !m.vVisualEffects.reverseLights.activeSelf);
    }

    [Fact]
    public void Controls_EachKeySwitchesItsStateLampsAndSounds()
    {
        var m = Drive();
        var fx = m.vVisualEffects;
        var audio = m.vAudio;
        // O stops the engine; the 200 frames let its sound die away before the checks.
        World.Run("key O", "frames 200");
        Assert.False(m.isEngineOn || audio.engineAudio.isPlaying || fx.fuelIndicator.activeSelf);
        // With the engine off the signal key has no effect.
        World.Run("key Alpha1");
        Assert.Same(VehicleState.SIGNAL_OFF, m.signalStates);
        World.Run("key O", "frames 2");
        // Restarting plays the start effect at once, and the fuel lamp lights. The running engine
        // loop only follows about 150 frames later.
        Assert.True(m.isEngineOn && audio.effectsAudio.isPlaying && fx.fuelIndicator.activeSelf);
        World.Run("frames 150");
        Assert.True(audio.engineAudio.isPlaying);

        // Headlamps near, far, a dim flash while 5 is held (GiveDim on and off), then off.
        var dims = new List<bool>();
        // Each GiveDim event's flag is recorded; the listener is removed again once the flash is
        // over.
        EventManager.DelegateEvent<GameplayEvent.GiveDim> onDim = e => dims.Add(e.isDim);
        EventManager.AddListener(onDim);
        World.Run("key Alpha4");
        Assert.True(fx.nearLight.activeSelf && fx.cityLights.activeSelf && fx.tailLights.activeSelf && !fx.farLight.activeSelf);
        World.Run("key Alpha4", "key Alpha5 5");
        // Holding 5 flashes dim; once 5 is released the lamps go back to far, which the second
        // Alpha4 had selected.
        Assert.Equal(MachineController.Headlamp.Dim, m.headlamp);
        World.Run("frames 2");
        EventManager.RemoveListener(onDim);
        Assert.Equal(new[] { true, false }, dims);
        Assert.True(m.headlamp == MachineController.Headlamp.Far && fx.farLight.activeSelf && fx.farlightIndicator.activeSelf);
        World.Run("key Alpha4");
        Assert.False(fx.farLight.activeSelf || fx.nearLight.activeSelf || fx.cityLights.activeSelf);

        // Strobes and signals blink; hazard lights both sides, again switches it off.
        World.Run("key Alpha6");
        // Within 20 frames the strobe is seen both on and off, so it is blinking.
        Assert.Equal(2, Seen(() => fx.strobeLights.activeSelf, 20).Count);
        World.Run("key Alpha6", "key Alpha1");
        Assert.Equal(2, Seen(() => fx.leftSignalLights.activeSelf, 50).Count);
        World.Run("key Alpha2");
        // The right signal replaces the left directly, without going through off.
        Assert.True(m.signalStates == VehicleState.SIGNAL_RIGHT && fx.rightSignalLights.activeSelf && !fx.leftSignalLights.activeSelf);
        World.Run("key Alpha3");
        // The hazard lights both sides and its indicator; pressing it again clears both signals
        // and the signal sound.
        Assert.True(fx.leftSignalLights.activeSelf && fx.rightSignalLights.activeSelf && fx.hazardIndicator.activeSelf);
        World.Run("key Alpha3");
        Assert.False(fx.leftSignalLights.activeSelf || fx.rightSignalLights.activeSelf || audio.signalAudio.isPlaying);

        // Doors swing open and shut; the wipers sweep through their modes.
        World.Run("key T", "frames 100");
        Assert.True(m.doorStates == VehicleState.DOOR_OPEN && fx.doorIndicator.activeSelf);
        // Open, the door's local y is 270, i.e. a quarter turn the other way.
        Assert.Equal(270f, fx.doors[0].localEulerAngles.y, 1);
        World.Run("key T", "frames 100");
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, fx.doors[0].localRotation), 1);
        World.Run("key LeftAlt", "frames 20");
        // The first LeftAlt gives intermittent wiping and the wiper leaves rest within 20 frames.
        // Two more presses return to off, and the wiper settles back to rest.
        Assert.Same(VehicleState.WIPER_INTERMITTENT, m.wiperState);
        Assert.True(Quaternion.Angle(Quaternion.identity, fx.wipers[0].localRotation) > 5f);
        World.Run("key LeftAlt", "key LeftAlt", "frames 100");
        Assert.Same(VehicleState.WIPER_OFF, m.wiperState);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, fx.wipers[0].localRotation), 1);

        // The parking brake holds the bus against the throttle.
        World.Run("key B", "axis Vertical 1 100");
        Assert.True(m.isParkingBrakeOn && fx.parkIndicator.activeSelf);
        // With the parking brake on, 100 frames of throttle leave the bus at rest; releasing it
        // lets the same throttle move the bus.
        Assert.Equal(0f, Controller.speed, 2);
        World.Run("key B", "axis Vertical 1 100");
        Assert.True(Controller.speed > 1f);
    }

    [Fact]
    public void Fuel_BurnsWhileDrivingAndAnEmptyTankOffersTheRefillOrLeaving()
    {
        var m = Drive();
        float full = m.FuelLevel;
        // A full tank is 200/3 ≈ 66.67 units.
        Assert.Equal(200f / 3f, full, 2);
        World.Run("axis Vertical 1 300");
        // 300 frames of throttle burn some fuel, but less than 0.1.
        Assert.InRange(full - m.FuelLevel, 0.001f, 0.1f);

        // Free mode: no ad, the refill is free.
        m.SetFuel(0.04f);
        World.Run("frames 2");
        Assert.Equal("Out of fuel", PopupText("Title"));
        // The button names are sorted. Free mode offers only the refill and leaving, with no ad
        // button.
        Assert.Equal(new[] { "Pay for fuel", "popup_exit" }, PopupButtons());
        Assert.EndsWith("(free)", PopupText("Buttons/Pay for fuel/Label"));
        // The empty-tank popup pauses both the game state and the bus's rigidbody.
        Assert.True(Gc.GameState == GameState.ON_PAUSED && Gc.playerBus.GetComponent<BUSSIDRigidbodyPause>().PausedState);
        World.Run("click " + Popup + "Buttons/Pay for fuel", "frames 2");
        Assert.Equal(full, m.FuelLevel, 2);
        Assert.Same(GameState.ON_GOING, Gc.GameState);
        // The free refill leaves the starting 150000 untouched.
        Assert.Equal(150000, Gc.player.cash);
        // After the refill the fuel burns once over the distance, not twice.
        Vector3 from = Bus.position;
        World.Run("axis Vertical 1 500");
        // Fuel burned times meters per liter gives the distance the fuel paid for. Its ratio to
        // the distance actually driven must lie near 1; a double burn would give about 2.
        Assert.InRange((full - m.FuelLevel) * m.meterPerLiter / Vector3.Distance(from, Bus.position), 0.5f, 1.5f);

        // Leaving ends the session on the title screen.
        m.SetFuel(0.04f);
        // Leaving from the popup ends the session and returns to the title, where the FreeMode
        // button shows again.
        World.Run("frames 2", "click " + Popup + "Buttons/popup_exit", "frames 30");
        Assert.Same(GameState.NOT_STARTED, Gc.GameState);
        Assert.NotNull(GameObject.Find("TitleScreen/TitleMenu/FreeMode"));
    }

    [Fact]
    public void Fuel_InCareerTheAdResetsTheFuelThroughTheBackEndAndTheMoneyRefillIsCharged()
    {
        var m = Drive("CareerMode");
        var account = PlayFabServer.Instance.Get(Gc.userAccountInfo.PlayFabId);
        // The back end's stored fuel is set to "1" so the check below shows it was rewritten to a
        // full tank by the ad.
        account.InternalData["Fuel"] = "1";
        m.SetFuel(0.04f);
        World.Run("frames 2");
        Assert.Equal(new[] { "Pay for fuel", "popup_exit", "popup_paymentalt_ad" }, PopupButtons());
        // In career the refill costs 50000, shown as "Rp 50.000", which is why cash later falls
        // from 150000 to 100000.
        Assert.EndsWith("(Rp 50.000)", PopupText("Buttons/Pay for fuel/Label"));
        World.Run("click " + Popup + "Buttons/popup_paymentalt_ad", "frames 2");
        Assert.Equal("Your tank has been refilled.", PopupText("Message"));
        World.Run("click " + Popup + "Buttons/popup_ok", "frames 2");
        Assert.Equal(200f / 3f, m.FuelLevel, 2);
        // The back end keeps the fuel as a float string parsed with the invariant culture.
        Assert.Equal(200f / 3f, float.Parse(account.InternalData["Fuel"], System.Globalization.CultureInfo.InvariantCulture), 2);
        // The ad refill costs nothing.
        Assert.Equal(150000, Gc.player.cash);

        // The loader shows while the back end answers the payment, then goes.
        var loading = new List<bool>();
        EventManager.DelegateEvent<UIEvent.ShowLoading> onLoading = e => loading.Add(e.show);
        EventManager.AddListener(onLoading);
        m.SetFuel(0.04f);
        World.Run("frames 2", "click " + Popup + "Buttons/Pay for fuel", "frames 2");
        // One payment shows the loader once and hides it once.
        Assert.Equal(new[] { true, false }, loading);
        Assert.Equal(200f / 3f, m.FuelLevel, 2);
        Assert.Equal(100000, Gc.player.cash);
        // The charge appears both in the local cash and in the account's "RP" currency.
        Assert.Equal(100000, account.Currency["RP"]);

        // Without the money the back end refuses: try again or leave, the tank stays empty.
        account.Currency["RP"] = 10;
        m.SetFuel(0.04f);
        // With 10 in the account, less than the 50000 price, the back end refuses. The popup then
        // offers only leaving and trying again.
        World.Run("frames 2", "click " + Popup + "Buttons/Pay for fuel", "frames 2");
        Assert.Equal(new[] { "popup_exit", "popup_tryagain" }, PopupButtons());
        EventManager.RemoveListener(onLoading);
        // The refused request still shows and hides the loader, adding a second pair of entries.
        Assert.Equal(new[] { true, false, true, false }, loading);
        // The tank stays at 0.04 and the local cash at 100000.
        Assert.Equal(0.04f, m.FuelLevel, 3);
        Assert.Equal(100000, Gc.player.cash);
    }

    [Fact]
    public void Pause_PHoldsTheBusAndReleasesItWhereItWasAsDoesThePausedState()
    {
        Drive();
        var pause = Gc.playerBus.GetComponent<BUSSIDRigidbodyPause>();
        World.Run("axis Vertical 1 150");
        float speed = Controller.speed;
        World.Run("key P", "frames 50");
        Vector3 held = Bus.position;
        // While paused the bus is held in place at zero speed, and throttle input does not move
        // it.
        Assert.True(pause.PausedState && Controller.speed == 0f);
        World.Run("axis Vertical 1 50");
        Assert.Equal(held, Bus.position);
        World.Run("key P", "frames 1");
        Assert.False(pause.PausedState);
        // Unpausing gives back the speed the bus had before, to the nearest whole m/s.
        Assert.Equal(speed, Controller.speed, 0);

        // Setting the game state to paused also pauses the bus's rigidbody, and setting it back to
        // ON_GOING releases it.
        Gc.GameState = GameState.ON_PAUSED;
        World.Run("frames 20");
        held = Bus.position;
        Assert.True(pause.PausedState);
        World.Run("frames 20");
        Assert.Equal(held, Bus.position);
        Gc.GameState = GameState.ON_GOING;
        World.Run("frames 2");
        Assert.False(pause.PausedState);

        // Without kinematic the bus is held on every step of the pause, not only the first.
        pause.IsPauseWithoutKinematic = true;
        World.Run("axis Vertical 1 100", "key P", "frames 5");
        held = Bus.position;
        World.Run("frames 50");
        // Without kinematic the bus may drift a little, so up to 0.5 units of movement over 50
        // frames is allowed.
        Assert.InRange(Vector3.Distance(held, Bus.position), 0f, 0.5f);
    }

    [Fact]
    public void Camera_CCyclesTheViewsTheDriverLooksAroundDetailFollowsAndTheViewStaysAcrossSections()
    {
        Drive();
        var cam = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
        var lod = Gc.playerBus.GetComponent<VehicleLODController>();
        // Lists the names of the active detail-level items in order, e.g.
        // "ExteriorHigh,InteriorLow" outside the bus.
        string Detail() => string.Join(",", lod.items.Where(i => i.Object.gameObject.activeSelf).Select(i => i.Object.name));
        Assert.Equal("ExteriorHigh,InteriorLow", Detail());
        var modes = new List<BUSSIDVehicleCameraController.Mode>();
        // The session starts in SmoothFollow, so five presses of C pass through every view and end
        // back on SmoothFollow.
        for (int i = 0; i < 5; i++)
        {
            World.Run("key C", "frames 2");
            modes.Add(cam.mode);
            if (cam.mode == BUSSIDVehicleCameraController.Mode.DriverView)
            {
                // In the driver view the detail swaps to a high interior and a low exterior.
                Assert.Equal("ExteriorLow,InteriorHigh", Detail());
                Assert.Equal(Bus.Find("DriverView").position, cam.transform.position);
                World.Run("axis Mouse X 300 20");
                // Moving the mouse right turns the camera 11 degrees to the left of the bus's
                // heading.
                Assert.Equal(-11f, Mathf.DeltaAngle(Bus.eulerAngles.y, cam.transform.eulerAngles.y), 1);
            }
        }
        Assert.Equal(new[] { BUSSIDVehicleCameraController.Mode.DriverView, BUSSIDVehicleCameraController.Mode.DeckView,
            BUSSIDVehicleCameraController.Mode.FollowTop, BUSSIDVehicleCameraController.Mode.MouseOrbit,
            BUSSIDVehicleCameraController.Mode.SmoothFollow }, modes);
        // The button shows the view's place in the cycle of five: SmoothFollow is 1 and DeckView
        // is 3.
        Assert.Equal("1/5", Gc.uiController.CarInput.cameraButtonText.text);

        // Top view through a section change: the camera comes back above the bus in the next section.
        World.Run("key C", "key C", "key C", "frames 50");
        // The bus is set on the other lane (x = -3) facing -z at 15 m/s, so it drives back through
        // Harbor's gate at z = 0 into Harbor_Hillside.
        Bus.position = new Vector3(-3f, 0f, 16f);
        Bus.eulerAngles = new Vector3(0f, 180f, 0f);
        Gc.playerBus.GetComponent<Rigidbody>().velocity = Bus.forward * 15f;
        World.Run("axis Vertical 1 60", "frames 200");
        Assert.Equal("Harbor_Hillside", Gc.sceneController.CurrentSceneData.gameObject.scene.name);
        Assert.Equal(BUSSIDVehicleCameraController.Mode.FollowTop, cam.mode);
        // After the change, the camera is within 5 units of the bus across the ground and 35 to 38
        // units above it.
        Assert.InRange(Vector2.Distance(new Vector2(Bus.position.x, Bus.position.z), new Vector2(cam.transform.position.x, cam.transform.position.z)), 0f, 5f);
        Assert.InRange(cam.transform.position.y - Bus.position.y, 35f, 38f);
        Assert.Equal("ExteriorHigh,InteriorLow", Detail());
    }

    [Fact]
    public void Camera_ANewTargetTakesItsOwnViewPointsAndALookAtPointWithoutABodyIsFollowed()
    {
        Drive();
        var cam = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
        // One press gives DriverView, the view the first target checks use.
        World.Run("key C", "frames 2");

        // Another bus, turned a quarter: the driver and deck views take its anchors and heading.
        var other = (GameObject)Object.Instantiate(Resources.Load("Bus/CityBus"));
        other.transform.position = new Vector3(30f, 0f, 30f);
        // The second bus is turned 90 degrees, so a camera that follows it shows a 90-degree
        // heading instead of the player's.
        other.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        var view = other.GetComponent<EVP.VehicleViewConfig>();
        // On a new target the camera takes the driver and deck anchors from that vehicle's view
        // config.
        cam.target = other.transform;
        World.Run("frames 2");
        Assert.Equal(view.driverView.position, cam.transform.position);
        Assert.Equal(90f, cam.transform.eulerAngles.y, 1);
        World.Run("key C", "frames 2");
        Assert.Equal(view.deckView.position, cam.transform.position);
        Assert.Equal(90f, cam.transform.eulerAngles.y, 1);

        // Back to the player's bus, looked at through a point without a rigidbody; C goes round to the deck again.
        var lookAt = new GameObject("LookAt").transform;
        // A child transform with no rigidbody of its own becomes the player bus's look-at point.
        lookAt.SetParent(Bus, false);
        Bus.GetComponent<EVP.VehicleViewConfig>().lookAtPoint = lookAt;
        cam.target = Bus;
        World.Run("frames 2");
        // Targeting the bus switches the camera to its look-at point, yet the deck view still sits
        // on the bus's DeckView anchor.
        Assert.Same(lookAt, cam.target);
        Assert.Equal(Bus.Find("DeckView").position, cam.transform.position);
        Assert.Equal(Bus.eulerAngles.y, cam.transform.eulerAngles.y, 1);
        // Five presses make a full cycle, so the mode comes back to DeckView.
        World.Run("key C", "key C", "key C", "key C", "key C", "frames 2");
        Assert.Equal(BUSSIDVehicleCameraController.Mode.DeckView, cam.mode);
        Assert.Equal("3/5", Gc.uiController.CarInput.cameraButtonText.text);
        Assert.Equal(Bus.Find("DeckView").position, cam.transform.position);
    }

    [Fact]
    public void TripFigures_AverageAndTopSpeedAreCountedAndTheTopSpeedIsSaved()
    {
        Drive();
        var trip = Gc.playerBus.GetComponent<BusSpeedAnalyzer>();
        World.Run("axis Vertical 1 500");
        float top = trip.MaxSpeed, average = trip.AverageSpeed;
        // The test expects the top speed to be the current m/s × 3.6 × 1.3, within 2 below. For
        // example, 10 m/s gives a top between 44.8 and 46.81.
        Assert.InRange(top, Controller.speed * 3.6f * 1.3f - 2f, Controller.speed * 3.6f * 1.3f + 0.01f);
        Assert.InRange(average, 1f, top);
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 30");
        // Leaving the session saves the top speed to free mode's last state.
        Assert.Equal(top, GameMode.FREE_MODE.LastState.maxSpeed);

        // A slower next session keeps the top speed.
        World.Run("click TitleScreen/TitleMenu/FreeMode", "click TitleUI/Popup/Buttons/popup_contCareer", "frames 300", "axis Vertical 1 150");
        Assert.True(Gc.playerBus.GetComponent<BusSpeedAnalyzer>().MaxSpeed < top);
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 30");
        // The lower top speed does not replace the saved one.
        Assert.Equal(top, GameMode.FREE_MODE.LastState.maxSpeed);
    }

    [Fact]
    public void OldSeriesBus_ChangesGearAsASignalAndHasNoDeckView()
    {
        var m = Drive(bus: "Coach");
        Assert.Equal(MachineController.Series.Old, m.busSeries);
        World.Run("key G");
        // On the old-series bus, G sets the signal state to reverse along with the gear and the
        // reverse lights.
        Assert.True(!m.gearStateForward && m.signalStates == VehicleState.SIGNAL_REVERSE && m.vVisualEffects.reverseLights.activeSelf);
        World.Run("key Alpha1");
        // A turn signal replaces the reverse signal and turns the reverse lights off; cancelling
        // it brings the reverse signal back.
        Assert.True(m.signalStates == VehicleState.SIGNAL_LEFT && !m.vVisualEffects.reverseLights.activeSelf);
        World.Run("key Alpha1");
        Assert.Same(VehicleState.SIGNAL_REVERSE, m.signalStates);
        World.Run("key G");
        Assert.True(m.gearStateForward && m.signalStates == VehicleState.SIGNAL_OFF);

        var cam = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
        World.Run("key C", "key C");
        Assert.Equal(BUSSIDVehicleCameraController.Mode.FollowTop, cam.mode);
        // Old-series buses have four views and no deck view, so two presses reach FollowTop.
        Assert.Equal(4, cam.totalVehicleCamera);
    }

    [Fact]
    public void ModBus_DrivesAndAnswersTheControlsBurnsFuelAndPauses()
    {
        var m = Drive(bus: "MOD_Shuttle");
        var v = Gc.playerBus.GetComponent<NORLANIAVehicle>();
        // On a mod bus the machine controller is the mod vehicle's subclass.
        Assert.IsType<MachineControllerModVehicle>(m);
        float fuel = m.FuelLevel;
        World.Run("axis Vertical 1 150", "axis Horizontal 1 50");
        Assert.True(Controller.speed > 3f && Bus.eulerAngles.y > 5f);
        // Fuel burns on the mod bus as well.
        Assert.True(m.FuelLevel < fuel);
        World.Run("axis Vertical -1 400");
        Assert.Equal(0f, Controller.speed, 1);

        // A signal stays on through a gear change; reverse backs the bus.
        World.Run("key Alpha1", "key G");
        Assert.True(v.lamps.isOn.leftSignal);
        World.Run("axis Vertical 1 100");
        Assert.True(Controller.speed < -1f);
        World.Run("axis Vertical -1 100", "key G", "key Alpha1");
        // Pressing Alpha1 again after leaving reverse turns the left signal off.
        Assert.False(v.lamps.isOn.leftSignal);

        World.Run("key Alpha4", "key T", "key LeftAlt", "key B", "axis Vertical 1 100");
        Assert.True(v.lights.near.enabled && v.doors.opened && v.wipers.isOn);
        // The parking brake engaged with B keeps 100 frames of throttle from moving the bus past
        // 1.5 m/s.
        Assert.InRange(Controller.speed, 0f, 1.5f);
        World.Run("key O", "frames 10");
        Assert.False(v.engine.isIgnitionOn || v.engine.isEngineRunning);
        // O restarts the engine, B releases the parking brake, and 200 frames let the engine start
        // before P pauses the bus.
        World.Run("key O", "key B", "frames 200", "key P", "frames 5");
        Assert.True(v.engine.isEngineRunning && Gc.playerBus.GetComponent<BUSSIDRigidbodyPause>().PausedState);
    }

    [Fact]
    public void AModBusWithoutACollider_ItsEngineSoundFollowsTheEngineAndANewSoundStaysSilentWithTheEngineOff()
    {
        Drive(bus: "MOD_Van");
        var v = Gc.playerBus.GetComponent<NORLANIAVehicle>();
        World.Run("axis Vertical 1 100");
        var sound = v.sounds.GetComponentInChildren<RealisticEngineSound>();
        // The engine sound follows the engine's RPM to within 10.
        Assert.InRange(sound.engineCurrentRPM, v.engine.RPM - 10f, v.engine.RPM + 10f);
        World.Run("axis Vertical 0 1", "key O", "frames 10");
        // The engine sound is replaced while the engine is off, and no new sound object is
        // created.
        v.sounds.EngineSound = "default";
        World.Run("frames 2");
        Assert.Empty(v.sounds.GetComponentsInChildren<RealisticEngineSound>());
    }

    /// <summary>
    /// Reads the glow multiplier from the part's renderer property block; it serves as the lamp
    /// brightness, e.g. 0 when off and 2 when lit.
    /// </summary>
    static float Glow(NORLANIAVehicle v, string part)
    {
        var block = new MaterialPropertyBlock();
        v.model.transform.Find(part).GetComponent<MeshRenderer>().GetPropertyBlock(block);
        return block.GetFloat("_glowTexMultiply");
    }

    [Fact]
    public void AModVehicleRuns_EngineGaugesGearboxWheelLampsWipersDoorsMirrorsAndSound()
    {
        Drive(bus: "MOD_Shuttle");
        var v = Gc.playerBus.GetComponent<NORLANIAVehicle>();
        var rpm = v.model.transform.Find("RpmArrow");
        Quaternion idle = rpm.localRotation;
        Assert.True(v.engine.isEngineRunning);
        // The automatic starts in neutral.
        Assert.Equal("N", v.autoTransmission.currentGearName);

        // Speed moves the RPM and its gauge, the automatic shifts up (a short shift), the wheel turns.
        World.Run("axis Vertical 1 250", "axis Horizontal -1 1");
        Assert.True(v.autoTransmission.currentGear > 0 && v.engine.RPM > v.engine.idleRPM);
        Assert.NotEqual(idle, rpm.localRotation);
        // A full left input turns the steering wheel model 90 degrees from rest.
        Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, v.model.transform.Find("SteeringWheel").localRotation), 1);
        var sound = v.sounds.GetComponentInChildren<RealisticEngineSound>();
        Assert.InRange(sound.engineCurrentRPM, v.engine.RPM - 10f, v.engine.RPM + 10f);
        // Seeing false within 60 frames shows a shift ends quickly rather than lasting.
        Assert.True(Seen(() => v.autoTransmission.isShifting, 60).Contains(false));

        // The manual gearbox: E up, Q down.
        v.IsManualTransmission = true;
        World.Run("key E", "key E");
        Assert.Equal(2, v.manualTransmission.currentGear);
        World.Run("key Q");
        Assert.Equal(1, v.manualTransmission.currentGear);
        // The forward top speed follows the gear: shiftNextSpeed in km/h over 3.6, plus 20%. For
        // example, 36 km/h gives 10 m/s and a top of 12.
        Assert.Equal(v.manualTransmission.gears[1].shiftNextSpeed / 3.6f * 1.2f, v.controller.maxSpeedForward, 2);

        // Turn lamps blink, headlights switch, wipers sweep the rain away, the door opens.
        World.Run("key Alpha2");
        // Over 30 frames the right turn lamp's glow takes exactly the values 0 and 2, i.e. it
        // blinks.
        Assert.Equal(new HashSet<float> { 0f, 2f }, new HashSet<float>(Enumerable.Range(0, 30).Select(_ => { World.Run("frames 1"); return Glow(v, "TurnRight"); })));
        World.Run("key Alpha4", "frames 1");
        // The first Alpha4 lights near and the second switches to far.
        Assert.True(v.lights.near.enabled && !v.lights.far.enabled);
        World.Run("key Alpha4", "frames 1");
        Assert.True(!v.lights.near.enabled && v.lights.far.enabled);
        Gc.playerBus.GetComponent<BUSSIDVehicleVisualEffects>().rainDropState = BUSSIDRain.State.RainMedium;
        World.Run("key LeftAlt", "frames 40");
        var rain = v.wipers.rainDropMaterialCopy;
        // With rain set, the wipers turn the rain on. The copied rain material then has a drying
        // force and a sweep whose "to" is past its "from".
        Assert.True(v.wipers.rainIsOn && rain.GetFloat("_DryForce") > 0f && rain.GetFloat("_RWiperTo") > rain.GetFloat("_RWiperFrom"));
        Assert.NotEqual(Quaternion.identity, v.model.transform.Find("WiperLeft").localRotation);
        // A pause of 3 s holds the wiper still 150 frames between sweeps.
        v.wipers.pause = 3f;
        // Counts the frames in a row in which the wiper has not moved and keeps the longest run.
        int still = 0, longest = 0;
        Quaternion last = v.model.transform.Find("WiperLeft").localRotation;
        for (int i = 0; i < 400; i++)
        {
            World.Run("frames 1");
            Quaternion now = v.model.transform.Find("WiperLeft").localRotation;
            still = now.Equals(last) ? still + 1 : 0;
            longest = Mathf.Max(longest, still);
            last = now;
        }
        // The longest still run must be within 5 frames of 150.
        Assert.InRange(longest, 145, 155);
        World.Run("key T", "frames 80");
        // After 80 frames the door is fully open at 90 degrees.
        Assert.True(v.doors.isFullOpened);
        Assert.Equal(90f, v.model.transform.Find("Door").localEulerAngles.y, 1);

        // The mirror camera renders only in the driver view.
        var mirror = v.mirrors.mirrors[0].camera;
        // The mirror camera stays off in the current outside view and comes on after C switches to
        // the driver view.
        Assert.DoesNotContain(true, Seen(() => mirror.enabled, 5));
        World.Run("key C", "frames 2");
        Assert.Contains(true, Seen(() => mirror.enabled, 5));
    }
}
