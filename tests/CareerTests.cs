// Career: passengers wait at the stops, board, ride and pay their fares (Harbor > Hillside > Lakeside).
using System.Linq;
using BusSimulator.CustomEVP;
using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CareerTests
{
    const string Income = "UIController(Clone)/CareerInfoMenu/IncomeMenu/";
    static GameController Gc => GameController.Instance;
    static PassengerController Pc => Gc.passengerController;
    /// <summary>
    /// GameObject.Find returns null when nothing is at the path, so this throws unless the UI
    /// element is showing; the callers read the income popup only after waiting for it.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Formats an amount as the income screens show it. "n0" drops decimals and uses the id-ID
    /// culture's dot group separator, so 40000 becomes "40.000" and 60000 becomes "60.000".
    /// </summary>
    static string Money(int v) => v.ToString("n0", new System.Globalization.CultureInfo("id-ID"));

    /// <summary>
    /// A null folder starts a new world, while a folder from an earlier call reopens that save; the
    /// folder World.Start returns is passed back so a later call can continue the same career.
    /// </summary>
    static string StartCareer(string folder = null)
    {
        folder = World.Start(folder);
        World.Run("frames 5", "click TitleScreen/TitleMenu/CareerMode", "frames 5");
        // A saved career makes the title show a continue popup, which is taken. Without one, a new
        // career is set up by choosing Harbor and Lakeside on the map and pressing Play.
        if (GameObject.Find("TitleUI/Popup/Buttons/popup_contCareer") != null) World.Run("click TitleUI/Popup/Buttons/popup_contCareer");
        else World.Run("click City_Harbor", "click City_Lakeside", "click TitleScreen/MapMenu/Play");
        // Gives the first section time to load and the spawners time to place their passengers
        // before the test reads them.
        World.Run("frames 300");
        return folder;
    }

    /// <summary>
    /// Single throws unless exactly one spawner has the name, so a missing or duplicated stop fails
    /// the test at that point.
    /// </summary>
    static PassengerSpawner Spawner(string name) => Object.FindObjectsOfType<PassengerSpawner>().Single(s => s.name == name);
    static bool IncomeShown => GameObject.Find(Income + "Info") != null;
    /// <summary>
    /// Reads whether the bus answers the player's input. The tests rely on this being false while
    /// the bus stands parked at a stop and true once boarding ends.
    /// </summary>
    static bool Driving => Gc.playerBus.GetComponent<BUSSIDVehicleStandardInput>().enabled;

    /// <summary>
    /// Polls 10 frames at a time until the condition holds or max frames have passed, then asserts
    /// it. With the default of 3000 that is at most 300 rounds, so a stop that never finishes fails
    /// instead of hanging.
    /// </summary>
    static void Until(System.Func<bool> done, int max = 3000)
    {
        for (int i = 0; i < max && !done(); i += 10) World.Run("frames 10");
        Assert.True(done());
    }

    /// <summary>Puts the bus at rest on the section's lane at z, facing along the road, and runs frames.</summary>
    static void StopAt(float z, int frames = 1)
    {
        // x = 3 puts the bus on the section's lane. Zeroing the rotation and velocity leaves it at
        // rest facing +z, so a stop trigger at that z sees a stopped bus.
        Gc.playerBus.transform.position = new Vector3(3f, 0f, z);
        Gc.playerBus.transform.rotation = Quaternion.identity;
        Gc.playerBus.GetComponent<Rigidbody>().velocity = Vector3.zero;
        World.Run("frames " + frames);
    }

    /// <summary>Stops the bus on the gate at z and waits until the next section (to) has loaded.</summary>
    static void Cross(float z, string to)
    {
        StopAt(z);
        // The section's name can change before its loading has finished, so both conditions are
        // waited for.
        Until(() => Gc.sceneController.CurrentScene.Name == to && !Gc.sceneController.IsLoading);
        World.Run("frames 60");
    }

    /// <summary>From Harbor's start: the station pickup, then through Harbor-Hillside to Hillside's drop spot until the income popup shows.</summary>
    static int PickUpAndDropAtHillside()
    {
        // z = 100 is the station's pickup spot in Harbor, the same spot the boarding test checks
        // the bus is parked on.
        StopAt(100f);
        Until(() => Pc.passengerOnBus.Count > 0 && Driving);
        // Counted before driving on, because these passengers leave the bus at Hillside and are
        // what the fare is paid for.
        int toHillside = Pc.passengerOnBus.Count(p => p.DestinationCity == "Hillside");
        // In Harbor the gate to Harbor_Hillside is at z = 0; in Harbor_Hillside the gate to
        // Hillside is at z = 400.
        Cross(0f, "Harbor_Hillside");
        Cross(400f, "Hillside");
        // z = 70 is Hillside's drop spot, where passengers for Hillside get off and the income
        // popup opens.
        StopAt(70f);
        Until(() => IncomeShown);
        return toHillside;
    }

    /// <summary>
    /// Builds a snapshot of every stop: spawners sorted by name, each followed by its passengers as
    /// "Source&gt;Destination" sorted. Two snapshots therefore match whatever order the lists were
    /// filled in, e.g. "StationSpawner:Harbor&gt;Hillside,Harbor&gt;Lakeside;…".
    /// </summary>
    static string Waiting() => string.Join(";", Object.FindObjectsOfType<PassengerSpawner>().OrderBy(s => s.name)
        .Select(s => s.name + ":" + string.Join(",", s.passengerList.Select(p => p.SourceCity + ">" + p.DestinationCity).OrderBy(d => d))));

    [Fact]
    public void PassengersWaitAtTheStopsAndAContinuedSessionPutsThemBack()
    {
        string folder = StartCareer();
        var station = Spawner("StationSpawner");
        Assert.InRange(station.passengerList.Count, 1, 5);
        // Every passenger at the Harbor station starts in Harbor and rides to one of the two later
        // cities on this route.
        Assert.All(station.passengerList, p => Assert.Contains("Harbor>" + p.DestinationCity, new[] { "Harbor>Hillside", "Harbor>Lakeside" }));
        string waiting = Waiting();

        // Leaving through the dashboard saves the session, so the StartCareer call after it takes
        // the continue popup.
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 5");
        StartCareer(folder);
        Assert.Equal("Harbor", Gc.sceneController.CurrentScene.Name);
        Assert.Equal(waiting, Waiting());
    }

    [Fact]
    public void StoppingInAPickupSpotParksTheBusAndThePassengersBoard()
    {
        StartCareer();
        int waiting = Spawner("StationSpawner").passengerList.Count;
        // Stopping three units short at z = 97 still counts: within the 350 frames the bus is
        // moved onto the spot at z = 100 and held there with the door open.
        StopAt(97f, 350);
        Assert.Equal(new Vector3(3f, 0f, 100f), Gc.playerBus.transform.position);
        Assert.True(Pc.IsBusDoorOpen());
        Assert.False(Driving);

        Until(() => Driving);
        Assert.Equal(waiting, Pc.passengerOnBus.Count);
        // Passengers who have boarded are kept as inactive objects rather than destroyed.
        Assert.All(Pc.passengerOnBus, p => Assert.False(p.gameObject.activeSelf));
        Assert.False(Pc.IsBusDoorOpen());

        // At a street stop the last passenger put the pickup spot beside the road; the stop ends once all have boarded.
        foreach (var d in GameMode.CAREER_MODE.LastPassengerData.passengerDestination) d.currentAmount = 2;
        // Setting every quota to 2 just above gives StreetSpawner1 passengers to draw, so Spawn(2)
        // can place them.
        var street = Spawner("StreetSpawner1");
        street.Spawn(2, Pc);
        // The total expected aboard once the street stop is served: the passengers already riding
        // plus everyone waiting at that stop.
        int onBoard = Pc.passengerOnBus.Count + street.passengerList.Count;
        // z = 200 is the street stop's pickup spot in Harbor.
        StopAt(200f);
        Until(() => street.passengerList.Count == 0 && Driving);
        Assert.Equal(onBoard, Pc.passengerOnBus.Count);
        Assert.False(Pc.IsBusDoorOpen());
    }

    [Fact]
    public void AtTheirDestinationPassengersLeaveAndTheBackEndPaysTheFares()
    {
        StartCareer();
        int cash = Gc.player.cash;
        int dropped = PickUpAndDropAtHillside();
        Assert.Equal("Hillside Terminal", Text(Income + "Info"));
        Assert.Equal(dropped.ToString(), Text(Income + "TotalPassenger"));
        // Each passenger dropped at Hillside pays 20000. For example, 3 passengers show "3" and
        // "60.000".
        Assert.Equal(Money(dropped * 20000), Text(Income + "TotalIncome"));

        // Rejecting declines the ad, so only the plain fare is paid.
        World.Run("click " + Income + "RejectButton", "frames 200");
        Assert.Equal(cash + dropped * 20000, Gc.player.cash);
        Assert.DoesNotContain(Pc.passengerOnBus, p => p.DestinationCity == "Hillside");
        // FindObjectsOfType(true) also returns inactive objects, so hidden passengers for Hillside
        // would be caught here too.
        Assert.DoesNotContain(Object.FindObjectsOfType<PassengerAI>(true), p => p.DestinationCity == "Hillside");
        Assert.True(Driving);
    }

    [Fact]
    public void TheAdDoublesTheIncomeAndTheStationCountsOnce()
    {
        StartCareer();
        int cash = Gc.player.cash;
        int dropped = PickUpAndDropAtHillside();
        // Approving takes the ad, which doubles the fare. For example, 3 passengers add 3 × 20000
        // × 2 = 120000.
        World.Run("click " + Income + "ApproveButton", "frames 50");
        Assert.Equal(cash + dropped * 20000 * 2, Gc.player.cash);
        Assert.Null(GameObject.Find(Income + "Info"));
        Assert.Equal(new[] { "Hillside" }, Gc.gameMode.LastRoute.visitedStations);
        // The drop record stores "count|income" with the doubled income, e.g. "3|120000" for 3
        // passengers.
        Assert.Equal(dropped + "|" + dropped * 40000, Pc.passengerDroppedInfo["Hillside"]);
    }

    [Fact]
    public void AtTheLastCityTheSummaryListsEachTripAndOkEndsTheCareer()
    {
        StartCareer();
        int dropped = PickUpAndDropAtHillside();
        World.Run("click " + Income + "RejectButton", "frames 50");
        // The station only sends passengers to Hillside or Lakeside, so after the Hillside drop
        // everyone left aboard rides to Lakeside.
        int toLakeside = Pc.passengerOnBus.Count;
        // Both gates here sit at z = 400: Hillside leads to Hillside_Lakeside, which leads to
        // Lakeside.
        Cross(400f, "Hillside_Lakeside");
        Cross(400f, "Lakeside");
        StopAt(70f);
        Until(() => IncomeShown);
        World.Run("click " + Income + "RejectButton", "frames 50");

        // Each summary row is read as "Destination|Passengers|Income" and the rows are sorted, so
        // their order on screen does not matter.
        var rows = Object.FindObjectsOfType<CareerInfoListComponent>().Select(r => string.Join("|", new[] { "Destination", "Passengers", "Income" }
            .Select(n => r.transform.Find(n).GetComponent<Text>().text))).OrderBy(r => r);
        // Lakeside pays 35000 a passenger. For example, 2 riders give "Lakeside Terminal
        // Lakeside|2|70.000".
        Assert.Equal(new[] { "Hillside Terminal Hillside|" + dropped + "|" + Money(dropped * 20000),
            "Lakeside Terminal Lakeside|" + toLakeside + "|" + Money(toLakeside * 35000) }, rows);

        World.Run("click UIController(Clone)/CareerInfoMenu/CareerCompleteMenu/OkButton", "frames 300");
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(GameMode.CAREER_MODE.IsFinished());
        // Finishing the career also deletes the "cPassenger" key from the obscured prefs.
        Assert.False(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("cPassenger"));
    }

    [Fact]
    public void DeveloperCallsAddClearAndDropPassengers()
    {
        StartCareer();
        // AddPassengers puts riders straight onto the bus and adds them to the trip count under
        // the Harbor–Hillside key.
        Pc.AddPassengers("Harbor", "Hillside", 2);
        Assert.Equal(2, Pc.passengerOnBus.Count);
        Assert.Equal(2, Pc.tripInfo.passengerLookup[Pc.tripInfo.GetDictKey("Harbor", "Hillside")]);
        Pc.ClearPassengers();
        Assert.Empty(Pc.passengerOnBus);
        // All is also true for an empty lookup, so this only requires that no count is left above
        // zero.
        Assert.All(Pc.tripInfo.passengerLookup.Values, n => Assert.Equal(0, n));

        Pc.AddPassengers("Harbor", "Hillside", 3);
        Cross(0f, "Harbor_Hillside");
        Cross(400f, "Hillside");
        int cash = Gc.player.cash;
        // DropPassengers unloads at the current city without stopping at a drop spot and opens the
        // same income popup. Here that is 3 × 20000 = 60000 once Reject is clicked.
        Pc.DropPassengers();
        World.Run("frames 5");
        Assert.Empty(Pc.passengerOnBus);
        Assert.Equal("3", Text(Income + "TotalPassenger"));
        World.Run("click " + Income + "RejectButton", "frames 50");
        Assert.Equal(cash + 60000, Gc.player.cash);
    }

    [Fact]
    public void ARefusedPaymentKeepsThePassengersAboardUntilTheRetryPays()
    {
        StartCareer();
        int cash = Gc.player.cash;
        int dropped = PickUpAndDropAtHillside();
        var data = GameMode.CAREER_MODE.LastPassengerData;
        string token = data.careerToken;
        // A token the back end does not accept makes it refuse the payment. No cash is added, the
        // Hillside riders stay aboard, and a "Fare payment" popup offers a retry.
        data.careerToken = "stale";
        World.Run("click " + Income + "RejectButton", "frames 50");
        Assert.Equal(cash, Gc.player.cash);
        Assert.Equal(dropped, Pc.passengerOnBus.Count(p => p.DestinationCity == "Hillside"));
        Assert.Equal("Fare payment", Text("UIController(Clone)/Popup/Title"));

        // The real token is restored before the retry, so the second request is paid in full.
        data.careerToken = token;
        World.Run("click UIController(Clone)/Popup/Buttons/popup_tryagain", "frames 50");
        Assert.Equal(cash + dropped * 20000, Gc.player.cash);
        Assert.DoesNotContain(Pc.passengerOnBus, p => p.DestinationCity == "Hillside");
    }

    [Fact]
    public void AVisitedTerminalKeepsItsDropSpotOffInAContinuedSession()
    {
        string folder = StartCareer();
        PickUpAndDropAtHillside();
        World.Run("click " + Income + "RejectButton", "frames 50", "click UIController(Clone)/Dashboard/Exit", "frames 5");
        StartCareer(folder);
        // Continuing the session resumes in Hillside, the section where the save was made.
        World.Run("frames 600");
        Assert.Equal("Hillside", Gc.sceneController.CurrentScene.Name);
        // Hillside's terminal is already visited, so after the reload it has no drop trigger and
        // no income popup opens again.
        Assert.Empty(Object.FindObjectsOfType<DropAreaTrigger>());
        Assert.Null(GameObject.Find(Income + "Info"));
    }

    [Fact]
    public void ACrowdedStopStillPlacesEveryPassenger()
    {
        StartCareer();
        // Only the Harbor→Lakeside quota is left, set to 40, so every passenger placed must come
        // from it.
        foreach (var d in GameMode.CAREER_MODE.LastPassengerData.passengerDestination) d.currentAmount = d.source == "Harbor" && d.destination == "Lakeside" ? 40 : 0;
        var street = Spawner("StreetSpawner1");
        int before = street.passengerList.Count;
        street.Spawn(40, Pc);
        // All 40 are placed even at a crowded stop; none are dropped.
        Assert.Equal(before + 40, street.passengerList.Count);
    }

    [Fact]
    public void ASpawnerThatRunsOutOfPassengersStillSavesTheOnesItPlaced()
    {
        StartCareer();
        var quota = GameMode.CAREER_MODE.LastPassengerData.passengerDestination;
        foreach (var d in quota) d.currentAmount = d.source == "Harbor" && d.destination == "Lakeside" ? 2 : 0;
        var street = Spawner("StreetSpawner1");
        int before = street.passengerList.Count;
        // The spawner is asked for 4 but only 2 remain in the quota, so it places those 2 and
        // stops.
        street.Spawn(4, Pc);
        Assert.Equal(before + 2, street.passengerList.Count);
        // The spawner states saved under the key "0Harbor" end with this spawner's entry, which
        // lists only the two passengers it actually placed.
        var saved = Pc.passengerSpawnerState["0Harbor"].Last();
        Assert.Equal("StreetSpawner1", saved.name);
        Assert.Equal(new[] { "Lakeside", "Lakeside" }, saved.passengerDestinations);
    }
}
