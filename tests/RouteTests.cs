// The route: the map's route, driving through the gates of the streamed sections, continuing a
// route, the ad between sections, day / night and rain, the map's new-city button, the streamer's loading
// screen; and the flares the sections hold.
using System;
using System.Collections.Generic;
using System.Linq;
using BusSimulator.Modules;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RouteTests
{
    static GameController Gc => GameController.Instance;
    static RouteSceneController Route => Gc.sceneController;

    static string Scenes() => string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));

    /// <summary>Free mode: picks the two cities on the map.</summary>
    static void Pick(string from, string to, string folder = null)
    {
        World.Start(folder);
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "frames 5", "click City_" + from, "click City_" + to);
    }

    /// <summary>Picks the route and starts driving in its first city.</summary>
    static void StartRoute(string from, string to, string folder = null)
    {
        Pick(from, to, folder);
        World.Run("click TitleScreen/MapMenu/Play", "frames 300");
    }

    /// <summary>Puts the bus on the road at speed and drives on until the next section is set up and running.</summary>
    static void DriveThrough(float x, float z, float heading)
    {
        var bus = Gc.playerBus.transform;
        bus.position = new Vector3(x, 0f, z);
        bus.eulerAngles = new Vector3(0f, heading, 0f);
        bus.GetComponent<Rigidbody>().velocity = bus.forward * 15f;
        World.Run("axis Vertical 1 60", "frames 200");
    }

    static float Speed => Gc.playerBus.GetComponent<EVP.VehicleController>().speed;

    static string[] Closed() => Route.CurrentSceneData.gates.Where(g => g.portal != null && g.portal.GetComponentsInChildren<Collider>().Any(c => !c.isTrigger)).Select(g => g.id).ToArray();

    [Fact]
    public void ChooseRoute_ListsTheSectionsInOrderAlongTheShortestPath()
    {
        Pick("Lakeside", "Harbor");

        // Via Hillside (30 + 40) rather than Riverton (50 + 35); each section entered by the road from the city before.
        Assert.Equal(new[] { "Lakeside", "Hillside_Lakeside", "Hillside", "Harbor_Hillside", "Harbor" }, Gc.playerTracks.Select(t => t.Name));
        Assert.Equal(new[] { "S-01", "Lakeside", "Lakeside", "Hillside", "Hillside" }, Gc.playerTracks.Select(t => t.GateId));
        Assert.Equal(new[] { false, true, false, true, false }, Gc.playerTracks.Select(t => t.IsInBetween));
        Assert.Equal(new[] { "Map_Lakeside", "Map_Hillside_Lakeside", "Map_Hillside", "Map_Harbor_Hillside", "Map_Harbor" }, Gc.minimapIDs);
        Assert.Equal("Lakeside - Hillside Pass - Hillside - Harbor-Hillside Toll Road - Harbor", GameObject.Find("TitleScreen/MapMenu/Route").GetComponent<Text>().text);
        var play = GameObject.Find("TitleScreen/MapMenu/Play").GetComponent<Button>();
        Assert.True(play.interactable);

        // A third pick starts a new choice from that city; the same city again is no destination.
        World.Run("click City_Riverton", "click City_Riverton");
        Assert.False(play.interactable);
        Assert.Equal("Riverton", GameObject.Find("TitleScreen/MapMenu/Route").GetComponent<Text>().text);
        World.Run("click City_Harbor");
        Assert.Equal(new[] { "Riverton", "Harbor_Riverton", "Harbor" }, Gc.playerTracks.Select(t => t.Name));
        Assert.True(play.interactable);
    }

    [Fact]
    public void DriveThroughGates_StreamsTheSectionsAndPlacesTheBusAtTheMatchingGate()
    {
        StartRoute("Harbor", "Hillside");
        Assert.Equal("Gameplay,Harbor", Scenes());
        Assert.Equal(new[] { "S-01" }, Route.GateVisited.GetEnterGateArray());

        var spawned = new List<(Vector3 position, float heading, string portal)>();
        EventManager.DelegateEvent<GameplayEvent.PlayerSpawnedOnPortal> onSpawned = e =>
            spawned.Add((Gc.playerBus.transform.position, Gc.playerBus.transform.eulerAngles.y, e.spawnArea.PortalId));
        EventManager.AddListener(onSpawned);
        try
        {
            // Harbor's gate to Hillside is at the start of its road (z 0, facing +z): the bus turns round to leave
            // by it, in the lane back (x -3). It comes out in the section's lane on (x 3), heading into the section.
            DriveThrough(-3f, 16f, 180f);
            Assert.Equal("Gameplay,Harbor_Hillside", Scenes());
            Assert.Equal(1, Route.TrackIndex);
            Assert.Equal("Harbor", spawned[0].portal);
            Assert.Equal(3f, spawned[0].position.x, 1);
            Assert.InRange(spawned[0].position.z, 5f, 15f);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, spawned[0].heading), 1);
            Assert.InRange(Speed, 10f, 20f);
            Assert.True(Gc.playerBus.transform.position.z > spawned[0].position.z);
            Assert.Equal("Map_Harbor_Hillside", Route.MinimapCameraUI.MinimapId);
            Assert.Equal(("Harbor", "", "Hillside"), (Route.licensePlateSetter.prevCity, Route.licensePlateSetter.currentCity, Route.licensePlateSetter.nextCity));
            Assert.Equal(new[] { "S-01", "Harbor" }, Route.GateVisited.GetEnterGateArray());
            Assert.Equal(new[] { "Hillside" }, Route.GateVisited.GetExitGateArray());
            Assert.Contains("\"trackIndex\":1", ObscuredPrefs.GetString("fRoute"));

            // A gate at the same heading keeps the lateral offset and the heading relative to the gate.
            var busBefore = new Vector3(2f, 0f, 380f);
            DriveThrough(busBefore.x, busBefore.z, 4f);
            Assert.Equal("Gameplay,Hillside", Scenes());
            Assert.Equal("Harbor", spawned[1].portal);
            Assert.InRange(spawned[1].position.x, 2.5f, 4f);
            Assert.Equal(4f, Mathf.DeltaAngle(0f, spawned[1].heading), 1);
            Assert.Equal("Map_Hillside", Route.MinimapCameraUI.MinimapId);
            // The last section: every road gate but the one the bus came in by is closed.
            Assert.Equal(new[] { "Lakeside" }, Closed());

            // Back through the gate it came in by: the previous section, with the last gates taken off.
            DriveThrough(-3f, 16f, 180f);
            Assert.Equal("Gameplay,Harbor_Hillside", Scenes());
            Assert.Equal(1, Route.TrackIndex);
            Assert.Equal("Hillside", spawned[2].portal);
            Assert.InRange(spawned[2].position.z, 385f, 400f);
            Assert.Equal(0f, Mathf.DeltaAngle(180f, spawned[2].heading), 1);
            Assert.Equal(new[] { "S-01", "Harbor" }, Route.GateVisited.GetEnterGateArray());
            Assert.Equal(new[] { "Hillside" }, Route.GateVisited.GetExitGateArray());

            // Each save adds the time since the last one: the saved travel time is the time driven.
            float travelled = JsonUtility.FromJson<JsonDatabase.GameplayState>(ObscuredPrefs.GetString("fState")).travelDur;
            Assert.InRange(travelled, Time.timeSinceLevelLoad - 10f, Time.timeSinceLevelLoad);
        }
        finally
        {
            EventManager.RemoveListener(onSpawned);
        }
    }

    [Fact]
    public void ContinueRoute_StartsInTheSavedSectionAtTheSavedPlaceWithTheVisitedGates()
    {
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bus-test-" + Guid.NewGuid().ToString("N"));
        StartRoute("Harbor", "Riverton", folder);
        DriveThrough(3f, 380f, 0f);
        World.Run("axis Vertical 1 100");
        Vector3 saved = Gc.playerBus.transform.position;
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 20");
        Assert.Equal("Main", Scenes());

        // The program again, on the same save: the free mode offers to continue.
        World.Start(folder);
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "frames 5", "click TitleUI/Popup/Buttons/popup_contCareer", "frames 300");
        Assert.Equal("Gameplay,Harbor_Riverton", Scenes());
        Assert.Equal(1, Route.TrackIndex);
        Assert.Equal(saved.z, Gc.playerBus.transform.position.z, 0);
        Assert.Equal(new[] { "S-01", "Harbor" }, Route.GateVisited.GetEnterGateArray());
        Assert.Equal(new[] { "Riverton" }, Route.GateVisited.GetExitGateArray());
        // The gate it came in by is closed; on through the other it is the destination.
        Assert.Equal(new[] { "Harbor" }, Closed());
        DriveThrough(3f, 380f, 0f);
        Assert.Equal("Gameplay,Riverton", Scenes());
        Assert.Equal(new[] { "S-01", "Harbor", "Harbor" }, Route.GateVisited.GetEnterGateArray());
    }

    [Fact]
    public void AdBetweenSections_IsOfferedOnlineWhenTheSettingAsksAtThisCount()
    {
        StartRoute("Harbor", "Lakeside");
        var popups = new List<string>();
        EventManager.DelegateEvent<UIEvent.ShowPopup> onPopup = e => popups.Add(e.parameter.title);
        EventManager.AddListener(onPopup);
        int shown = Tapdaq.AdManager.Shown.Count;
        try
        {
            // Even counts: not at the first section change, at the second; the next section waits for the answer.
            Gc.database.adSetting.inGameMapLoadMode = AdSetting.LoadAdsMode.Even;
            DriveThrough(-3f, 16f, 180f);
            Assert.Equal("Gameplay,Harbor_Hillside", Scenes());
            Assert.Empty(popups);

            DriveThrough(3f, 380f, 0f);
            Assert.Equal(new[] { "Advertisement" }, popups);
            Assert.Equal("Gameplay,Harbor_Hillside", Scenes());
            World.Run("click UIController(Clone)/Popup/Buttons/popup_ok", "frames 200");
            Assert.Equal("VIDEO", Tapdaq.AdManager.Shown.Last());
            Assert.Equal(shown + 1, Tapdaq.AdManager.Shown.Count);
            Assert.Equal("Gameplay,Hillside", Scenes());

            // Offline: none, whatever the setting.
            Gc.database.adSetting.inGameMapLoadMode = AdSetting.LoadAdsMode.Always;
            Application.internetReachability = NetworkReachability.NotReachable;
            DriveThrough(3f, 380f, 0f);
            Assert.Equal("Gameplay,Hillside_Lakeside", Scenes());
            Assert.Single(popups);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            EventManager.RemoveListener(onPopup);
        }
    }

    [Fact]
    public void DayNightAndRain_RunAndAreSavedWithTheSession()
    {
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bus-test-" + Guid.NewGuid().ToString("N"));
        StartRoute("Harbor", "Riverton", folder);
        DayNightController tod = Gc.todController;
        RainGenerator rain = tod.rainManager;
        var turned = new List<bool>();
        tod.TurnLight += turned.Add;

        // Dusk: the lights go on once; past midnight the day goes on from 0.
        tod.currentCycleTime = 0.7495f;
        World.Run("frames 60");
        Assert.Equal(new[] { true }, turned);
        Assert.True(tod.IsLightTurnedOn);
        tod.currentCycleTime = 0.2495f;
        World.Run("frames 60");
        Assert.Equal(new[] { true, false }, turned);
        tod.currentCycleTime = 0.99995f;
        World.Run("frames 5");
        Assert.InRange(tod.currentCycleTime, 0f, 0.01f);

        // Rain: due now, it starts and gets one strength harder each change time, up to its target.
        rain.timeToRain = 0.01f;
        World.Run("frames 2");
        Assert.NotEqual(BUSSIDRain.State.NoRain, rain.TargetState);
        Assert.Equal(BUSSIDRain.State.NoRain, rain.CurrentState);
        World.Run("frames 260");
        Assert.Equal(BUSSIDRain.State.RainLight, rain.CurrentState);
        Assert.True(rain.rain.lightRain.activeSelf);
        BUSSIDRain.State target = rain.TargetState;
        float cycle = tod.currentCycleTime;

        // Saved on leaving, restored when the session goes on after a restart.
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 20");
        World.Start(folder);
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "frames 5", "click TitleUI/Popup/Buttons/popup_contCareer", "frames 300");
        rain = Gc.todController.rainManager;
        Assert.InRange(Gc.todController.currentCycleTime, cycle, cycle + 0.01f);
        Assert.Equal(target, rain.TargetState);
        Assert.NotEqual(BUSSIDRain.State.NoRain, rain.CurrentState);

        // It stops: the rain fades out a strength at a time.
        rain.rainDuration = 0.01f;
        World.Run("frames 800");
        Assert.Equal(BUSSIDRain.State.NoRain, rain.TargetState);
        Assert.Equal(BUSSIDRain.State.NoRain, rain.CurrentState);
        Assert.False(rain.rain.lightRain.activeSelf);
    }

    [Fact]
    public void NewCityButton_PointsAtTheCityOffTheMapAndScrollsTheMapToIt()
    {
        World.Start();
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "frames 5");
        var button = GameObject.Find("TitleScreen/MapMenu/NewCityButton");
        var city = (RectTransform)GameObject.Find("TitleScreen/MapMenu/Content/City_Riverton").transform;
        Assert.True(city.position.x > Screen.width);
        Assert.True(button.activeSelf);
        // At the right edge, its arrow turned to the right.
        Assert.Equal(1f, ((RectTransform)button.transform).anchorMin.x);
        Assert.Equal(90f, button.transform.GetChild(0).eulerAngles.z, 1);

        World.Run("click TitleScreen/MapMenu/NewCityButton", "frames 60");
        Vector2 scrolled = GameObject.Find("TitleScreen/MapMenu").GetComponent<ScrollRect>().normalizedPosition;
        Assert.Equal((1f, 0f), ((float)Math.Round(scrolled.x, 3), (float)Math.Round(scrolled.y, 3)));
        Assert.InRange(city.position.x, 0f, Screen.width);
        Assert.False(button.activeSelf);

        // The city on screen sideways but below it: the button keeps its place and its arrow to the right.
        GameObject.Find("TitleScreen/MapMenu").GetComponent<ScrollRect>().normalizedPosition = new Vector2(1f, 1f);
        World.Run("frames 2");
        Assert.True(button.activeSelf && city.position.y < 0f);
        Assert.Equal((1f, 90f), (((RectTransform)button.transform).anchorMin.x, (float)Math.Round(button.transform.GetChild(0).eulerAngles.z)));
    }

    [Fact]
    public void LoadingStreamer_HoldsTheLoadingStateAndPausesAudioWhileTheStreamerLoads()
    {
        // No scene of the game holds the World Streamer's loading screen any more: it is put together here.
        World.Start();
        var streamer = new GameObject("World").AddComponent<Streamer>();
        streamer.tilesToLoad = 3;
        var screen = new GameObject("StreamerLoading");
        var ui = screen.AddComponent<UILoadingStreamer>();
        ui.streamer = new[] { streamer };
        int done = 0;
        ui.onDone.AddListener(() => done++);
        screen.AddComponent<BUSSIDLoadingStreamer>();
        Assert.Same(GameState.ON_LOADING, Gc.GameState);
        Assert.True(AudioListener.pause);

        World.Run("frames 5");
        Assert.True(AudioListener.pause);
        streamer.tilesLoaded = 3;
        World.Run("frames 1");
        Assert.False(AudioListener.pause);
        // Its listeners go with it: a later load reports to none of them.
        int reported = done;
        ui.onDone.Invoke();
        Assert.Equal(reported, done);
    }

    [Fact]
    public void TurboFlares_BatchesAgainTheLightsThatStayLoadedAndLetsTheOldMeshesGo()
    {
        StartRoute("Harbor", "Lakeside");
        // A street light in the gameplay scene, which stays while the sections change.
        var kept = new GameObject("KeptLights").AddComponent<TFFlaresRoot>();
        kept.transform.SetParent(GameObject.FindWithTag("SceneStreamer").transform);
        var lamp = new GameObject("Lamp");
        lamp.transform.SetParent(kept.transform);
        lamp.AddComponent<MeshFilter>();
        lamp.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>(Host.Registry.FlareMaterial);
        DriveThrough(-3f, 16f, 180f);
        Mesh first = UnityEngine.Object.FindObjectOfType<TurboFlares>().transform.Find("Chunks").GetComponentInChildren<MeshFilter>().sharedMesh;
        Assert.Equal(20, first.vertexCount);

        DriveThrough(3f, 380f, 0f);
        Assert.Equal("Gameplay,Hillside", Scenes());
        Assert.Equal(20, UnityEngine.Object.FindObjectOfType<TurboFlares>().transform.Find("Chunks").GetComponentInChildren<MeshFilter>().sharedMesh.vertexCount);
        Assert.True(first == null);
    }

    [Fact]
    public void TurboFlares_BatchesTheStreetLightsOfEachSectionThatLoads()
    {
        StartRoute("Harbor", "Riverton");
        var flares = UnityEngine.Object.FindObjectOfType<TurboFlares>().transform.Find("Chunks");
        var lamps = GameObject.Find("Harbor/StreetLights").GetComponentsInChildren<MeshRenderer>(true);
        Assert.Equal(4, lamps.Length);
        Assert.All(lamps, l => Assert.False(l.gameObject.activeSelf));
        Assert.Equal(1, flares.childCount);
        var mesh = flares.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(lamps.SelectMany(l => Enumerable.Repeat(l.transform.position, 4)), mesh.vertices);
        Assert.Equal(24, mesh.triangles.Length);
        Assert.Same(Resources.Load<Material>(Host.Registry.BatchedFlareMaterial), flares.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial);

        // The next section: its own lights only, the old batch gone.
        DriveThrough(3f, 380f, 0f);
        flares = UnityEngine.Object.FindObjectOfType<TurboFlares>().transform.Find("Chunks");
        Assert.Equal(1, flares.childCount);
        Assert.Equal(16, flares.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.All(GameObject.Find("Harbor_Riverton/StreetLights").GetComponentsInChildren<MeshRenderer>(true), l => Assert.False(l.gameObject.activeSelf));
    }
}
