// Multiplayer: convoy and lodger sessions (fee, no money, continue, spawn), disconnect, ghosting,
// ping, the chat preview and the bad-word checks; Photon is a stand-in room with the local player alone.
using System;
using System.Collections.Generic;
using System.Linq;
using BusSimulator.Modules;
using BusSimulator.Online;
using Host;
using PlayFab.StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so every test starts the
/// program itself and leaves the PhotonServer settings as it found them.
/// </summary>
public class MultiplayerTests : IDisposable
{
    /// <summary>
    /// This is an expression-bodied property, so it reads the current singleton on every use,
    /// including after a test calls World.Start again.
    /// </summary>
    static GameController GC => GameController.Instance;

    /// <summary>A fresh program in the given multiplayer mode (and money on the server).</summary>
    static void Start(MultiplayerMode.MultiplayerGameMode mode = MultiplayerMode.MultiplayerGameMode.HAPPY_CONVOY, int money = -1)
    {
        World.Start();
        GameMode.MULTIPLAYER_MODE.mode = mode;
        // The default of -1 leaves the server account untouched. Any value of 0 or more overwrites
        // the "RP" balance before the session starts.
        if (money >= 0) PlayFabServer.Instance.Get(GC.userAccountInfo.PlayFabId).Currency["RP"] = money;
    }

    /// <summary>Multiplayer on the route Harbor - Riverton, from the title.</summary>
    static void Play() => World.Run("click TitleScreen/TitleMenu/MultiplayerMode", "click City_Harbor", "click City_Riverton", "click TitleScreen/MapMenu/Play", "frames 150");

    /// <summary>
    /// The text reads "ping:&lt;ms&gt; ms" while connected and is empty otherwise.
    /// </summary>
    static string Ping() => GameObject.Find("UIController(Clone)/Dashboard/Ping").GetComponent<TextMeshProUGUI>().text;

    public void Dispose()
    {
        PhotonServer.Reachable = true;
        // 45 is the value the ping test expects first, so each test has to leave the round-trip
        // time at 45.
        PhotonServer.RoundTripTime = 45;
    }

    [Fact]
    public void ConvoyJoinsItsRoomPaysOnceSpawnsWhenAllAreReadyAndContinuesFree()
    {
        Start();
        Play();
        Assert.Equal("HAPPY_CONVOY", PhotonNetwork.room.Name);
        // The bus can only be placed once every player in the room is ready. With the local player
        // alone, being ready settles it.
        Assert.True(BOGameObjectHandler.Instance.IsAllPlayerReady);
        Assert.Equal(GameState.ON_GOING, GC.GameState);
        // 140000 is the cash after the one-time fee. The lodger test, which pays nothing, shows
        // 150000.
        Assert.Equal(140000, GC.player.cash);
        // The spawn point is found by the queue position. For example, position 2 means the object
        // "MultiplayerSpawn2".
        Assert.Equal(GameObject.Find("MultiplayerSpawn" + BOPlayerQueuer.Instance.GetPlayerPosition()).transform.position, GC.playerBus.transform.position);
        Assert.True(GC.playerBus.GetComponent<NetworkCollisionPenalty>().isLocalPlayer);
        World.Run("axis Vertical 1 100", "frames 20");
        // The networked car listed under the local player's UserId is the local bus itself. After
        // the drive it must share its position.
        Assert.Equal(GC.playerBus.transform.position, BOGameObjectHandler.Instance.NetworkCarDictionary[PhotonNetwork.player.UserId].transform.position);
        Vector3 left = GC.playerBus.transform.position;

        // Leaving ends the session and the connection; continuing joins again, pays nothing, resumes there.
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.connected);
        World.Run("click TitleScreen/TitleMenu/MultiplayerMode", "click TitleUI/Popup/Buttons/popup_contCareer", "frames 150");
        Assert.True(PhotonNetwork.inRoom);
        // The cash is still 140000 after rejoining, so continuing does not charge the fee a second
        // time.
        Assert.Equal(140000, GC.player.cash);
        // The bus resumes within 0.5 units of where it left.
        Assert.True(Vector3.Distance(left, GC.playerBus.transform.position) < 0.5f);
    }

    [Fact]
    public void AModBusJoinsTheRoomToo()
    {
        Start();
        ModVehicleTests.WriteBus("Shuttle");
        GC.player.selectedBusID = "MOD_Shuttle";
        Play();
        Assert.NotNull(GC.playerBus.GetComponent<NORLANIAVehicle>());
        Assert.Equal(GameState.ON_GOING, GC.GameState);
    }

    [Fact]
    public void LodgerWithoutEnoughMoneyOffersOnlyLeavingWhichDisconnects()
    {
        Start(MultiplayerMode.MultiplayerGameMode.LODGER, 4000);
        Play();
        Assert.Equal("LODGER", PhotonNetwork.room.Name);
        Assert.Equal(150000, GC.player.cash);
        // When the player cannot pay, the server balance is not charged.
        Assert.Equal(4000, PlayFabServer.Instance.Get(GC.userAccountInfo.PlayFabId).Currency["RP"]);
        // This compares both the count and the names of the popup's buttons, so leaving has to be
        // the only choice.
        Assert.Equal(new[] { "rest_btnexit_multiplayer" }, Ui.Find("UIController(Clone)/Popup/Buttons").transform.Cast<Transform>().Select(t => t.name));
        World.Run("click UIController(Clone)/Popup/Buttons/rest_btnexit_multiplayer", "frames 5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void LosingTheConnectionEndsTheSessionAndAnUnreachableServerFailsTheStart()
    {
        Start();
        Play();
        PhotonServer.DropConnection();
        World.Run("frames 5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // A dropped connection tears down the queue and the networked cars, not only the scene.
        Assert.Null(BOPlayerQueuer.Instance);
        Assert.Empty(BOGameObjectHandler.Instance.NetworkCarDictionary);

        PhotonServer.Reachable = false;
        bool failed = false;
        // The first callback fails the test if the game starts. The second callback records the
        // failure.
        GameMode.MULTIPLAYER_MODE.StartGame(false, () => Assert.Fail("started"), () => failed = true);
        World.Run("frames 5");
        Assert.True(failed);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ARemoteBusThatKeepsPushingBecomesAGhostUntilNoPlayerIsNear()
    {
        Start();
        Play();
        GameObject bus = GC.playerBus;
        // A second bus, 11 units ahead on z, plays the remote car that keeps pushing into the
        // player.
        var remote = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Bus/CityBus"), bus.transform.position + new Vector3(0f, 0f, 11f), Quaternion.identity);
        var body = remote.GetComponent<Rigidbody>();
        int untouchables = LayerMask.NameToLayer("Untouchables"), player = LayerMask.NameToLayer("Player");
        // At the 50 fps the overlay test reports, 240 frames is 4.8 s, which is still too soon for
        // ghosting. 280 frames is 5.6 s, which is past it.
        World.Run("frames 240");
        Assert.False(body.isKinematic);
        World.Run("frames 40");
        Assert.True(body.isKinematic);
        // Every child goes to Untouchables. The player's bus keeps its layer and its physics.
        Assert.All(remote.GetComponentsInChildren<Transform>(), t => Assert.Equal(untouchables, t.gameObject.layer));
        Assert.Equal(player, bus.layer);
        Assert.False(bus.GetComponent<Rigidbody>().isKinematic);

        // Near the player it stays a ghost; 5 s with nobody within 10 m gives it back its layers.
        World.Run("frames 300");
        Assert.True(body.isKinematic);
        remote.transform.position = bus.transform.position + new Vector3(0f, 0f, 40f);
        // With the bus 40 units away, nobody is within 10 m. 240 frames is 4.8 s, which is just
        // short of the 5 s, and 260 frames is 5.2 s, which is just past it.
        World.Run("frames 240");
        Assert.True(body.isKinematic);
        World.Run("frames 20");
        Assert.False(body.isKinematic);
        Assert.Equal(player, remote.layer);
        // Each object gets its own earlier layer back: the root returns to Player and the Body
        // child returns to Exterior.
        Assert.Equal(LayerMask.NameToLayer("Exterior"), remote.transform.Find("Body").gameObject.layer);
    }

    [Fact]
    public void PingShowsTheRoundTripTimeWhileConnected()
    {
        Start();
        Play();
        Assert.Equal("ping:45 ms", Ping());
        PhotonServer.RoundTripTime = 120;
        World.Run("frames 1");
        Assert.Equal("ping:120 ms", Ping());
        PhotonNetwork.Disconnect();
        World.Run("frames 1");
        // Once disconnected the label is cleared rather than left showing the last time.
        Assert.Equal("", Ping());
        // Driving in free mode, a connection that drops and comes back shows the same round-trip time again.
        World.Run("frames 5", "click TitleScreen/TitleMenu/FreeMode", "click City_Harbor", "click City_Riverton", "click TitleScreen/MapMenu/Play", "frames 100");
        PhotonNetwork.ConnectUsingSettings("1");
        World.Run("frames 2");
        PhotonNetwork.Disconnect();
        World.Run("frames 2");
        Assert.Equal("", Ping());
        PhotonNetwork.ConnectUsingSettings("1");
        World.Run("frames 2");
        // RoundTripTime is still 120, because Dispose only resets it after the test. So a
        // reconnect in free mode shows the current time again.
        Assert.Equal("ping:120 ms", Ping());
    }

    [Fact]
    public void ChatPreviewSlidesOpenWithTheTextThenClosesAndTheClickOpensTheHistory()
    {
        World.Start();
        var go = new GameObject("Chat", typeof(RectTransform), typeof(Button));
        // The object is kept inactive so that the ChatButton's Awake runs only on activation,
        // after the fields below are set.
        go.SetActive(false);
        var chat = go.AddComponent<ChatButton>();
        chat.OpenSize = new GameObject("Open", typeof(RectTransform)).GetComponent<RectTransform>();
        chat.OpenSize.sizeDelta = new Vector2(400f, 80f);
        chat.CloseSize = new GameObject("Close", typeof(RectTransform)).GetComponent<RectTransform>();
        chat.CloseSize.sizeDelta = new Vector2(80f, 80f);
        var peek = new GameObject("Peek").AddComponent<TextMeshProUGUI>();
        // ChatPeekText is a non-public instance field, so the test sets it through reflection.
        typeof(ChatButton).GetField("ChatPeekText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(chat, peek);
        bool history = false;
        chat.historyOnClick = new Button.ButtonClickedEvent();
        chat.historyOnClick.AddListener(() => history = true);
        // A message sent while the button is inactive does not reach the preview.
        chat.ShowText("hidden");
        Assert.Empty(peek.text);

        go.SetActive(true);
        var rect = go.GetComponent<RectTransform>();
        // On activation the button takes the CloseSize, 80 by 80.
        Assert.Equal(new Vector2(80f, 80f), rect.sizeDelta);
        chat.ShowText("see you at Riverton");
        Assert.Equal("see you at Riverton", peek.text);
        // After 30 frames the button has opened to the OpenSize, 400 by 80. After 60 more it has
        // closed again.
        World.Run("frames 30");
        Assert.Equal(new Vector2(400f, 80f), rect.sizeDelta);
        World.Run("frames 60");
        Assert.Equal(new Vector2(80f, 80f), rect.sizeDelta);
        // A click goes to the history listener.
        go.GetComponent<Button>().onClick.Invoke();
        Assert.True(history);

        // A message while a slow close runs: the button opens and stays open.
        chat.CloseDuration = 1f;
        chat.ShowText("one");
        World.Run("frames 70");
        // "two" arrives 70 frames into the one-second close that "one" started.
        chat.ShowText("two");
        World.Run("frames 30");
        Assert.Equal(new Vector2(400f, 80f), rect.sizeDelta);
    }

    [Fact]
    public void BadWordsShowThePopupWithTheFirstOneAndFilterMarksThem()
    {
        Start();
        var popups = new List<PopupParam>();
        EventManager.DelegateEvent<UIEvent.ShowPopup> record = e => popups.Add(e.parameter);
        EventManager.AddListener(record);
        // The word is matched although it is written in capitals. The popup names it as it appears
        // in the text, and only the first match is named.
        Assert.True(BadWordChecker.CheckBad("you BASTARD, see shit.com"));
        Assert.Equal("Your text contains a word that is not allowed: BASTARD", popups[0].message);
        Assert.False(BadWordChecker.CheckBad("See you in Harbor!"));
        Assert.True(BadWordChecker.CheckBadUsername("cheapfuel.xyz"));
        Assert.False(BadWordChecker.CheckBadUsername("Budi"));
        // Each true result raises one popup and each false result raises none. That gives two
        // popups.
        Assert.Equal(2, popups.Count);
        // The match is replaced by one asterisk per letter, four for this word, and wrapped in
        // bold red tags.
        Assert.Equal("what the <b><color=red>****</color></b>", BadWordChecker.FilterBad("what the shit"));
        // The listener is removed so that later tests' popups are not recorded into this list.
        EventManager.RemoveListener(record);
    }
}
