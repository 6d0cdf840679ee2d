// The start: GameController and the title screen, a new free-mode game, the saved session across
// a restart of the program (continue, restart), leaving the game; the rules these rest on.
using BusSimulator.CustomEVP;
using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Looks a UI object up by its hierarchy path and reads its Text. GameObject.Find returns null
    /// for a missing or inactive object, so a wrong path throws instead of comparing against an
    /// empty string.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>Free mode on the route Harbor - Riverton, from the title.</summary>
    static void PlayFreeMode()
    {
        // Each string is one typed command. It picks free mode, the two cities of the route and
        // Play, then advances 100 frames so callers can assert on a running drive.
        World.Run("click TitleScreen/TitleMenu/FreeMode", "click City_Harbor", "click City_Riverton", "click TitleScreen/MapMenu/Play", "frames 100");
    }

    /// <summary>
    /// Returns the folder World.Start used, or a new temporary one when null is passed, so a later
    /// Restart can reuse the same save and storage.
    /// </summary>
    static string Start(string folder = null) => World.Start(folder);

    /// <summary>Quits the program (prefs written as at quit) and starts it again on the same folders.</summary>
    static void Restart(string folder)
    {
        // Quit must come first. World.Start then resets the engine and replaces the static
        // game-mode objects, so anything the restarted program knows of the old session came
        // through the save folder.
        Engine.Quit();
        Start(folder);
    }

    [Fact]
    public void StartMakesTheOneControllerAndShowsTheTitleInTheInterfaceLanguage()
    {
        Start();
        var gc = GameController.Instance;
        // The controller lives in the DontDestroyOnLoad scene, so it survives scene changes such
        // as leaving a drive for Main.
        Assert.Equal("DontDestroyOnLoad", gc.gameObject.scene.name);
        Assert.Equal("CityBus", gc.player.selectedBusID);
        // shortest_path lists the route from destination back to origin: Harbor to Lakeside gives
        // Lakeside, Hillside, Harbor.
        Assert.Equal(new[] { "Lakeside", "Hillside", "Harbor" }, gc.database.worldMap.shortest_path("Harbor", "Lakeside"));
        // Start stamps the running build's version into prefs.
        // ANewBuildWipesTheSavedFreeAndCareerSessions relies on a differing stamp.
        Assert.Equal(Application.version, PlayerPrefs.GetString("GameVersion"));
        Assert.Equal("Free mode", Text("TitleScreen/TitleMenu/FreeMode/Label"));
        // An unknown key comes back unchanged, not as null or empty.
        Assert.Equal("no_such_key", gc.GetLanguage("no_such_key"));
        gc.LoadLanguage(SystemLanguage.Japanese);
        Assert.Equal("Career mode", gc.GetLanguage("title_careermode"));
    }

    [Fact]
    public void FreeModeSpawnsTheSelectedBusFollowedByTheCameraWithTheHud()
    {
        Start();
        PlayFreeMode();
        var gc = GameController.Instance;
        // States and modes are compared by reference, so each one is a single shared object.
        Assert.Same(GameState.ON_GOING, gc.GameState);
        Assert.Same(GameMode.FREE_MODE, gc.gameMode);
        Assert.Equal("Bus_CityBus(Clone)", gc.playerBus.name);
        Assert.Same(gc.playerSpawner.transform, gc.playerBus.transform.parent);
        Assert.Same(gc.playerBus.transform, Camera.main.GetComponent<BUSSIDVehicleCameraController>().target);
        Assert.NotNull(gc.todController);
        Assert.True(gc.uiController.controllerRig.activeInHierarchy);
        Assert.True(gc.uiController.dashboardCanvas.activeInHierarchy);
        Assert.Equal("", Text("RouteCanvas/Loading/Message"));
    }

    [Fact]
    public void ASessionSavedOnLosingFocusContinuesOrRestartsAfterARestart()
    {
        string folder = Start();
        PlayFreeMode();
        // Holds throttle for 100 frames, then a loss of window focus saves the free-mode session.
        World.Run("axis Vertical 1 100", "focus false");
        Vector3 saved = GameMode.FREE_MODE.LastState.worldPosition;
        float timeToRain = GameMode.FREE_MODE.LastRainData.timeToRain;
        // The bus spawns at z 30, so a saved z above 32 shows the save caught the driven position
        // rather than the spawn point. The vector is the failure message.
        Assert.True(saved.z > 32f, saved.ToString());

        Restart(folder);
        World.Run("click TitleScreen/TitleMenu/FreeMode");
        Assert.Equal("You have an unfinished free drive. Continue it or start again?", Text("TitleUI/Popup/Message"));
        // FREE_MODE is a new object after the restart, so an equal rain timer must have been read
        // back from prefs.
        Assert.Equal(timeToRain, GameMode.FREE_MODE.LastRainData.timeToRain);
        World.Run("click Popup/Buttons/popup_contCareer", "frames 100");
        var bus = GameController.Instance.playerBus.transform.position;
        // Only x and z are compared, each to one decimal place.
        Assert.Equal(saved.x, bus.x, 1);
        Assert.Equal(saved.z, bus.z, 1);
        Assert.Same(GameState.ON_GOING, GameController.Instance.GameState);
        // Saves again so the next restart still finds an unfinished session.
        World.Run("focus false");

        Restart(folder);
        World.Run("click TitleScreen/TitleMenu/FreeMode", "click Popup/Buttons/popup_restartCareer");
        Assert.Equal("Are you sure?", Text("TitleUI/Popup/Title"));
        // Confirming must delete all three free-mode keys, mark the mode finished and close the
        // popup.
        World.Run("click Popup/Buttons/popup_yes");
        Assert.False(PlayerPrefs.HasKey("fState") || PlayerPrefs.HasKey("fRain") || PlayerPrefs.HasKey("fFuelSecure"));
        Assert.True(GameMode.FREE_MODE.IsFinished());
        Assert.False(GameObject.Find("TitleUI/Popup") != null);
    }

    [Fact]
    public void LeavingTheGameSavesClearsTheSessionAndReturnsToTheTitle()
    {
        Start();
        PlayFreeMode();
        // Drives away from the spawn first so there is a moved position to save. Exit then leads
        // back to Main within five frames.
        World.Run("axis Vertical 1 100", "click UIController(Clone)/Dashboard/Exit", "frames 5");
        var gc = GameController.Instance;
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Same(GameState.NOT_STARTED, gc.GameState);
        Assert.Null(gc.playerBus);
        Assert.Null(gc.uiController);
        Assert.Empty(gc.playerTracks);
        // Returning to Main must not create a second controller beside the kept one.
        Assert.Single(Object.FindObjectsOfType<GameController>());
        Assert.Equal("Free mode", Text("TitleScreen/TitleMenu/FreeMode/Label"));
        // After leaving, the session survives both in memory and in prefs, so the title offers
        // Continue.
        Assert.True(GameMode.FREE_MODE.LastState.worldPosition.z > 32f);
        Assert.True(PlayerPrefs.HasKey("fState"));
        World.Run("click TitleScreen/TitleMenu/FreeMode");
        Assert.Equal("Continue", Text("TitleUI/Popup/Buttons/popup_contCareer/Label"));
    }

    [Fact]
    public void ANewBuildWipesTheSavedFreeAndCareerSessions()
    {
        string folder = Start();
        PlayFreeMode();
        World.Run("focus false");
        // Makes the saved data look older than the running build and adds cState and mState before
        // the restart compares versions.
        PlayerPrefs.SetString("GameVersion", "0.9");
        PlayerPrefs.SetString("cState", "{}");
        PlayerPrefs.SetString("mState", "{}");
        Restart(folder);
        Assert.Equal(Application.version, PlayerPrefs.GetString("GameVersion"));
        // A version mismatch deletes the free-mode keys and cState, keeps mState, and restamps the
        // current version.
        Assert.False(PlayerPrefs.HasKey("fState") || PlayerPrefs.HasKey("fRain") || PlayerPrefs.HasKey("cState"));
        Assert.True(PlayerPrefs.HasKey("mState"));
        World.Run("click TitleScreen/TitleMenu/FreeMode");
        Assert.Null(GameObject.Find("TitleUI/Popup"));
    }

    [Fact]
    public void PopupsGoBackToTheTitleOrPauseTheSessionUntilClosed()
    {
        string folder = Start();
        PlayFreeMode();
        var gc = GameController.Instance;
        var pause = gc.playerBus.GetComponent<BUSSIDRigidbodyPause>();
        Popups.SimplePopup(PopupMode.Error, "fbwarning_title", "popup_startgame_error");
        World.Run("frames 1");
        Assert.Equal("The game could not be started. Please try again.", Text("UIController(Clone)/Popup/Message"));
        // While the popup is open the session is paused and the bus's rigidbody pause flag is set;
        // OK clears both.
        Assert.Same(GameState.ON_PAUSED, gc.GameState);
        Assert.True(pause.pause);
        World.Run("click UIController(Clone)/Popup/Buttons/popup_ok", "frames 1");
        Assert.Same(GameState.ON_GOING, gc.GameState);
        Assert.False(pause.pause);
        World.Run("focus false");

        // An unfinished session's popup: closing it, or No on the restart's confirmation, goes back to the
        // title and keeps the session.
        Restart(folder);
        World.Run("click TitleScreen/TitleMenu/FreeMode", "click Popup/Close");
        Assert.NotNull(GameObject.Find("TitleScreen/TitleMenu"));
        World.Run("click TitleScreen/TitleMenu/FreeMode", "click Popup/Buttons/popup_restartCareer", "click Popup/Buttons/popup_no");
        Assert.NotNull(GameObject.Find("TitleScreen/TitleMenu"));
        // Closing the popup and answering No both leave the saved keys in place and the mode
        // unfinished.
        Assert.True(PlayerPrefs.HasKey("fState"));
        Assert.False(GameMode.FREE_MODE.IsFinished());
    }

    [Fact]
    public void AnInstalledModBusIsListedAtStartAndDrivenInFreeMode()
    {
        string folder = Start();
        // The mod bus is written before the restart so that the installed list built at start
        // includes it.
        ModVehicleTests.WriteBus("Shuttle");
        Restart(folder);
        Assert.Contains(ModSystem.I.installedVehicles, v => v.fileName == "Shuttle");
        var gc = GameController.Instance;
        // A mod bus is selected by MOD_ followed by its file name.
        gc.player.selectedBusID = "MOD_Shuttle";
        PlayFreeMode();
        Assert.NotNull(gc.playerBus.GetComponent<NORLANIAVehicle>());
        float z = gc.playerBus.transform.position.z;
        World.Run("axis Vertical 1 100");
        Assert.True(gc.playerBus.transform.position.z > z + 2f);
    }
}
