// Traffic cars in a route section (Harbor): lanes and lights, the horn, the flash, meeting the player, forced throttle.
using System.Linq;
using UnityEngine;
using Xunit;
using Light = BUSSIDTrafficCar.LightType;

public class TrafficTests
{
    /// <summary>Free mode from Harbor: the bus stands on lane 0 at z 30; lane 1 comes the other way at x -3.</summary>
    static void Drive()
    {
        World.Start();
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "frames 30", "click City_Harbor", "click City_Riverton", "click TitleScreen/MapMenu/Play", "frames 60");
    }

    /// <summary>
    /// Finds a live traffic car by its prefab clone name and by the lane its navigation reports.
    /// First throws when no such car exists.
    /// </summary>
    static BUSSIDTrafficCar Car(string name, int lane) =>
        Object.FindObjectsOfType<BUSSIDTrafficCar>().First(c => c.name == name + "(Clone)" && c.GetComponent<TSNavigation>().currentLane == lane);

    /// <summary>
    /// Compares the first material's emission colour exactly with the given lit colour.
    /// </summary>
    static bool Lit(Renderer r, Color on) => r.materials[0].GetColor("_EmissionColor") == on;

    [Fact]
    public void CarsDriveTheirLanesAndTheirLightsFollowTheTimeOfDay()
    {
        Drive();
        var ahead = Car("Car", 0);
        var oncoming = Car("Car", 1);
        float z0 = ahead.transform.position.z, z1 = oncoming.transform.position.z;
        World.Run("frames 50");
        // Both cars cover 16.7 units in 50 frames, in opposite directions. With precision 0 both
        // sides round to whole units, so any distance from 16.5 to just under 17.5 rounds to 17
        // and passes.
        Assert.Equal(16.7f, ahead.transform.position.z - z0, 0);
        Assert.Equal(16.7f, z1 - oncoming.transform.position.z, 0);
        // Lane 0 runs at x 3 and lane 1 at x -3, each checked to two decimals.
        Assert.Equal(3f, ahead.transform.position.x, 2);
        Assert.Equal(-3f, oncoming.transform.position.x, 2);
        Assert.False(ahead.GetLightStatus(Light.Head));

        var tod = GameController.Instance.todController;
        // Setting the cycle time just below the lights-on time makes the switch fall within the
        // next five frames.
        tod.currentCycleTime = tod.lightsOnTime - 0.00001f;
        World.Run("frames 5");
        Assert.True(tod.IsLightTurnedOn);
        Assert.True(ahead.GetLightStatus(Light.Head) && ahead.GetLightStatus(Light.CityLight) && ahead.headLightEffect.activeSelf);
        ahead.ForceBrake();
        World.Run("frames 2");
        // ForceBrake lights the brake lamp within two frames. Sixty frames later the city lights
        // are still on.
        Assert.True(ahead.GetLightStatus(Light.Brake));
        World.Run("frames 60");
        Assert.True(ahead.GetLightStatus(Light.CityLight));
    }

    [Fact]
    public void SignalsBlinkOnTheSideTheCarMovesToTheRepeatersCopyThemAndTheSirenShows()
    {
        Drive();
        var car = Car("Car", 0);
        var ai = car.GetComponent<BUSSIDTrafficAI>();
        var leftRepeater = car.transform.Find("LeftRepeater").GetComponent<Renderer>();
        // A negative offset moves the car to its left, so the left signal blinks.
        ai.SetOffset(-2f, 0.5f, null);
        int on = 0;
        for (int i = 0; i < 30; i++)
        {
            World.Run("frames 1");
            bool lit = car.GetLightStatus(Light.LeftSignal);
            Assert.Equal(lit, Lit(leftRepeater, car.signalOn));
            on += lit ? 1 : 0;
        }
        // Between 5 and 25 lit frames out of 30 rules out a signal stuck on or stuck off.
        Assert.InRange(on, 5, 25);
        // Moving back to the right: the left signal stops while the right one blinks.
        ai.SetOffset(0f, 0.5f, null);
        // Five frames pass before sampling so the left signal has time to end.
        World.Run("frames 5");
        bool left = false, right = false;
        for (int i = 0; i < 40; i++)
        {
            World.Run("frames 1");
            left |= car.GetLightStatus(Light.LeftSignal);
            right |= car.GetLightStatus(Light.RightSignal);
        }
        Assert.True(right);
        Assert.False(left);
        // Left, a stop that just ends the signal, left again: one blink, the repeaters told of each change, one each 10 frames.
        ai.signalHoldTime = 0f;
        bool moved = false;
        // The callback sets moved, which ends the wait loop below.
        ai.SetOffset(-2f, 0.5f, () => moved = true);
        while (!moved) World.Run("frames 1");
        World.Run("frames 3");
        ai.SetOffset(-4f, 3f, null);
        World.Run("frames 30");
        int changes = 0;
        // Only changes after subscribing are counted, not those from the earlier moves.
        car.OnSignalChanged += () => changes++;
        World.Run("frames 60");
        Assert.Equal(6, changes);
        // A repeater on an object without a traffic car starts and goes without an error.
        var log = new System.IO.StringWriter();
        // Logging is enabled and sent to the StringWriter so exception text can be searched. Both
        // the console and the logger flag are restored in finally for later tests.
        var console = System.Console.Out;
        bool logging = Debug.unityLogger.logEnabled;
        System.Console.SetOut(log);
        Debug.unityLogger.logEnabled = true;
        try
        {
            // The clone stands at the scene root, so there is no traffic car on it or above it.
            var loose = Object.Instantiate(leftRepeater.gameObject);
            World.Run("frames 2");
            Object.Destroy(loose);
            World.Run("frames 2");
        }
        finally
        {
            Debug.unityLogger.logEnabled = logging;
            System.Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());

        var police = Car("Police", 0);
        var siren = police.sirenLight.GetComponent<AudioSource>();
        // Toggles the police car until its siren plays. The 100-pass cap makes a siren that never
        // starts fail the assertion instead of looping forever.
        for (int i = 0; i < 100 && !siren.isPlaying; i++)
        {
            police.gameObject.SetActive(false);
            police.gameObject.SetActive(true);
        }
        Assert.True(siren.isPlaying);
        Assert.True(police.GetLightStatus(Light.Siren));
        Assert.False(police.GetLightStatus(Light.Brake));
    }

    [Fact]
    public void HornMakesTheCarAheadPullAsideAnswerAndReturnOnceThePlayerHasGone()
    {
        Drive();
        var car = Car("Car", 1);
        var nav = car.GetComponent<TSNavigation>();
        var simple = car.GetComponent<TSSimpleCar>();
        // After 90 frames H sounds the horn. Within 55 frames the car must be more than 0.5 units
        // aside and sounding its klaxon.
        World.Run("frames 90", "key H", "frames 55");
        Assert.True(GameController.Instance.playerBus.GetComponent<PlayerSign>().hornAudio.isPlaying);
        Assert.True(nav.LateralOffset > 0.5f);
        Assert.True(car.transform.Find("Klaxon").GetComponent<AudioSource>().isPlaying);
        // Aside, it yields at the aside throttle while the player is near.
        World.Run("frames 250");
        // While the player is near, the car holds AsideForcedThrottle, stays below speed 10 and
        // keeps exactly KlaxonedCarOffset.
        Assert.True(simple.isForcedThrottle && simple.forcedThrottle == car.AsideForcedThrottle);
        Assert.True(simple.currentSpeed < 10f);
        Assert.Equal(car.KlaxonedCarOffset, nav.LateralOffset, 2);
        // Holding throttle for 600 frames takes the bus away. The car then returns to offset 0,
        // drops the forced throttle and is back at max speed 60.
        World.Run("axis Vertical 1", "frames 600");
        Assert.Equal(0f, nav.LateralOffset);
        Assert.False(simple.isForcedThrottle);
        Assert.Equal(60f, simple.maxSpeed);
    }

    [Fact]
    public void FlashSlowsTheCarAhead()
    {
        Drive();
        var simple = Car("Car", 1).GetComponent<TSSimpleCar>();
        World.Run("frames 90", "key Alpha5", "frames 10");
        Assert.True(simple.braking);
        World.Run("frames 50");
        Assert.True(simple.currentSpeed < 40f);
    }

    [Fact]
    public void ACarMeetingThePlayerHeadOnBrakesAndOneOvertakingSpeedsUp()
    {
        Drive();
        var car = Car("Car", 1);
        var simple = car.GetComponent<TSSimpleCar>();
        // The bus moves over into lane 1, facing its oncoming cars.
        World.Run("axis Vertical 1", "frames 60", "axis Horizontal -1 100", "axis Horizontal 0 45");
        Assert.Equal(1, GameController.Instance.playerBus.GetComponent<BUSSIDPlayerFinder>().laneFound);
        Assert.True(simple.isForcedThrottle && simple.forcedThrottle == car.AsideForcedThrottle && simple.braking);
        Assert.True(car.GetLightStatus(Light.Brake));

        // The car ahead in lane 0 catches up with the motorcycle and passes it on lane 1, forced to full throttle.
        var passer = Car("Car", 0);
        var nav = passer.GetComponent<TSNavigation>();
        var passerCar = passer.GetComponent<TSSimpleCar>();
        // Each wait loop is capped at 600 frames. Twenty frames into the pass, the forced throttle
        // has the car above 60, the max speed it returns to afterwards.
        for (int i = 0; i < 600 && !nav.overTaking; i++) World.Run("frames 1");
        World.Run("frames 20");
        Assert.True(nav.overTaking && passerCar.isForcedThrottle && passerCar.currentSpeed > 60f);
        for (int i = 0; i < 600 && nav.overTaking; i++) World.Run("frames 1");
        World.Run("frames 1");
        Assert.False(passerCar.isForcedThrottle);
        Assert.Equal(60f, passerCar.maxSpeed);
    }

    [Fact]
    public void TheTestersSwitchForcesTheCarsThrottleUntilReleased()
    {
        Drive();
        var cars = Object.FindObjectsOfType<TSSimpleCar>();
        // The switch forces every car to throttle 1000, which pushes the lane-0 car past 90
        // against its usual cap of 60.
        Object.FindObjectOfType<iTSSceneTester>().testCarThrottle = true;
        World.Run("frames 50");
        Assert.All(cars, c => Assert.True(c.isForcedThrottle && c.forcedThrottle == 1000f));
        Assert.True(Car("Car", 0).GetComponent<TSSimpleCar>().currentSpeed > 90f);
        // The release event ends the forcing on every car within one frame.
        EventManager.TriggerEvent(new GameplayEvent.ReleaseCarForceThrottle());
        World.Run("frames 1");
        Assert.All(cars, c => Assert.False(c.isForcedThrottle));
        Assert.Equal(60f, Car("Car", 0).GetComponent<TSSimpleCar>().maxSpeed);
    }
}
