// The back end: logging in at start (and offline mode), buying fuel at the station, the requests of BackendEvent
// answered from the stand-in server's data, the profile picture and the table exports.
using System;
using System.IO;
using System.Linq;
using BusSimulator.Backend.Client.Account;
using BusSimulator.BackendController;
using BusSimulator.Modules;
using BusSimulator.Vehicle;
using PlayFab;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BackendTests
{
    static GameController GC => GameController.Instance;
    /// <summary>
    /// Looked up through GC.userAccountInfo, so it works only while an account is logged in; in
    /// offline mode userAccountInfo is null and this getter would throw.
    /// </summary>
    static PlayFabServer.Account Account => PlayFabServer.Instance.Get(GC.userAccountInfo.PlayFabId);

    // Callbacks run on a later frame and their exceptions are logged, so a wrong answer is counted here.
    int errors;
    /// <summary>
    /// Passed as the error callback of requests that must succeed; the test then asserts errors is
    /// 0.
    /// </summary>
    void Fail() => errors++;

    /// <summary>Sends a request and runs the frames its answers (and the requests it chains) take.</summary>
    static void Send(GameEvent request)
    {
        EventManager.TriggerEvent(request);
        // If a request's chain needs more than these six frames, its callback has not run yet when
        // the test asserts, and the test's flag still holds its first value.
        World.Run("frames 6");
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so a popup that is not showing makes this throw
    /// a NullReferenceException instead of returning its text.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>Starts a session from Harbor, drives along the lane and turns off it into the city's fuel station.</summary>
    static (MachineController machine, FuelMenu menu) DriveIntoTheStation(string mode)
    {
        World.Start();
        // The route comes from these inputs and frame counts alone; if the driving or the scene
        // changes, the bus can end up outside the station, and inSPBU below fails first.
        World.Run("click TitleScreen/TitleMenu/" + mode, "click City_Harbor", "click City_Hillside", "click TitleScreen/MapMenu/Play",
            "frames 200", "axis Vertical 1 500", "axis Horizontal 1 60", "axis Horizontal -1 60", "axis Horizontal 0 200");
        var machine = GC.playerBus.GetComponent<MachineController>();
        var menu = GC.uiController.GetComponentInChildren<FuelMenu>(true);
        Assert.True(machine.inSPBU);
        Assert.True(menu.gameObject.activeSelf);
        // Entering the station pauses the game and opens the menu with the slider at the tank's
        // current level, compared to 3 decimals.
        Assert.Same(GameState.ON_PAUSED, GC.GameState);
        Assert.Equal((float)machine.FuelLevel, menu.slider.value, 3);
        return (machine, menu);
    }

    [Fact]
    public void LoginAtStartLoadsTheAccountAndOfflineModeKeepsTheSavedData()
    {
        // Start returns the save folder; passing it to a later Start runs the game again on this
        // device's saved data.
        string folder = World.Start();
        Assert.True(GC.firstLoginExecuted);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, GC.userAccountInfo.AndroidDeviceInfo.AndroidDeviceId);
        // A new account starts with 150000 RP and only the CityBus.
        Assert.Equal(150000, GC.player.cash);
        Assert.Equal(new[] { "CityBus" }, GC.player.inventory.Select(i => i.ItemId));

        // The next start logs in to the same account and takes the server's balance.
        string id = GC.userAccountInfo.PlayFabId;
        // The server's balance is set apart from the saved one, so the next assert shows the cash
        // comes from the server at login.
        Account.Currency["RP"] = 777777;
        World.Start(folder);
        Assert.Equal(id, GC.userAccountInfo.PlayFabId);
        Assert.Equal(777777, GC.player.cash);

        // With the back end off: offline mode with what this device kept; requests answer their error callback.
        Account.Currency["RP"] = 1;
        // This is a static setting, so the finally below restores it; otherwise later tests would
        // run offline.
        PlayFabSettings.ServerOnline = false;
        try
        {
            World.Start(folder);
            Assert.True(GC.firstLoginExecuted);
            Assert.Null(GC.userAccountInfo);
            // 777777 is what the earlier start saved, not the server's 1, so offline mode uses the
            // local data.
            Assert.Equal(777777, GC.player.cash);
            bool failed = false;
            // The success callback would increment errors, so only the error callback may run.
            Send(new BackendEvent.LoadCurrency(v => errors++, () => failed = true));
            Assert.True(failed);
            Assert.Equal(0, errors);
        }
        finally
        {
            PlayFabSettings.ServerOnline = true;
        }
    }

    [Fact]
    public void PayingAtTheStationChargesTheMoneyAndFillsTheTank()
    {
        var (machine, menu) = DriveIntoTheStation("CareerMode");
        float level = machine.FuelLevel;
        World.Run("slider FuelMenu/Slider 80");
        // The price is 5000 per unit added, rounded: at level 75.5 the price is 5000 × 4.5 =
        // 22500; the menu's text is trimmed before comparing.
        int price = (int)Math.Round(5000f * (80f - level));
        Assert.Equal(price.ToString(), menu.totalPriceText.text.Trim());
        World.Run("click FuelMenu/Pay", "frames 2");
        Assert.Equal(80f, machine.FuelLevel, 1);
        Assert.Equal(150000 - price, GC.player.cash);
        // The server's balance matching the local one shows that the charge went through the back
        // end.
        Assert.Equal(150000 - price, Account.Currency["RP"]);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Same(GameState.ON_GOING, GC.GameState);
        Assert.True(GC.uiController.controllerRig.activeSelf);

        // An empty tank later: the exchange's price buys a third of the tank.
        machine.SetFuel(0f);
        // An empty tank brings up a popup after a frame; its exchange adds 200 / 3 ≈ 66.7 and
        // costs 50000, so the cash goes from 150000 − price to 100000 − price.
        World.Run("frames 2", "click UIController(Clone)/Popup/Buttons/Pay for fuel", "frames 2");
        Assert.Equal(200f / 3f, machine.FuelLevel, 1);
        Assert.Equal(100000 - price, GC.player.cash);
        Assert.Equal(100000 - price, Account.Currency["RP"]);
    }

    [Fact]
    public void WithoutEnoughMoneyTheErrorPopupShowsAndNothingIsCharged()
    {
        var (machine, menu) = DriveIntoTheStation("CareerMode");
        float level = machine.FuelLevel;
        // Filling to 200 costs 5000 × (200 − level), which is more than 150000 for any level under
        // 170, so the purchase is refused.
        World.Run("slider FuelMenu/Slider 200", "click FuelMenu/Pay", "frames 2");
        Assert.Equal("The fuel purchase failed.", Text("UIController(Clone)/Popup/Message"));
        Assert.Equal(level, machine.FuelLevel, 1);
        Assert.Equal(150000, GC.player.cash);
        Assert.Equal(150000, Account.Currency["RP"]);
        Assert.False(menu.gameObject.activeSelf);
        // The game stays paused until the popup's OK button is clicked.
        World.Run("click UIController(Clone)/Popup/Buttons/popup_ok", "frames 2");
        Assert.Same(GameState.ON_GOING, GC.GameState);
    }

    [Fact]
    public void AnAdRefillFillsTheTankWithoutMoney()
    {
        var (machine, _) = DriveIntoTheStation("CareerMode");
        // The Ad button fills to the slider's value, and neither the local nor the server balance
        // changes.
        World.Run("slider FuelMenu/Slider 200", "click FuelMenu/Ad", "frames 2");
        Assert.Equal(200f, machine.FuelLevel, 1);
        Assert.Equal(150000, GC.player.cash);
        Assert.Equal(150000, Account.Currency["RP"]);
        Assert.Same(GameState.ON_GOING, GC.GameState);
    }

    [Fact]
    public void InFreeModeTheStationFillsTheTankWithoutTheBackEndOrAnAd()
    {
        var (machine, menu) = DriveIntoTheStation("FreeMode");
        // In free mode the Ad button is hidden and Pay fills the tank without touching the money.
        Assert.False(menu.adButton.gameObject.activeSelf);
        World.Run("slider FuelMenu/Slider 120", "click FuelMenu/Pay", "frames 2");
        Assert.Equal(120f, machine.FuelLevel, 1);
        Assert.Equal(150000, GC.player.cash);
        Assert.Same(GameState.ON_GOING, GC.GameState);
    }

    [Fact]
    public void CancelLetsTheGameGoOnAlsoWhenAContinuedSessionStartsInTheStation()
    {
        var (machine, menu) = DriveIntoTheStation("CareerMode");
        float level = machine.FuelLevel;
        World.Run("click FuelMenu/Cancel", "frames 5");
        Assert.False(menu.gameObject.activeSelf);
        Assert.Same(GameState.ON_GOING, GC.GameState);
        Assert.Equal(level, machine.FuelLevel, 1);
        // A forward velocity after Cancel shows that the game has resumed and the bus drives on.
        Assert.True(GC.playerBus.GetComponent<Rigidbody>().velocity.z > 1f);

        // The session saved in the station continues there: the menu opens once the section has loaded.
        World.Run("click UIController(Clone)/Dashboard/Exit", "frames 5", "click TitleScreen/TitleMenu/CareerMode", "frames 2",
            "click popup_contCareer", "frames 200");
        // Both are looked up again instead of reusing the references taken before the exit.
        machine = GC.playerBus.GetComponent<MachineController>();
        menu = GC.uiController.GetComponentInChildren<FuelMenu>(true);
        Assert.True(machine.inSPBU);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Same(GameState.ON_PAUSED, GC.GameState);
        World.Run("click FuelMenu/Cancel", "frames 2", "key O", "axis Vertical 1 50");
        Assert.Same(GameState.ON_GOING, GC.GameState);
        Assert.True(GC.playerBus.GetComponent<Rigidbody>().velocity.z > 1f);
    }

    [Fact]
    public void CloudscriptTestSwitchesSendTheirRequests()
    {
        World.Start();
        var test = UnityEngine.Object.FindObjectOfType<CloudscriptTest>();
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // Debug output reaches the captured Console only while the logger is enabled, so the
        // finally turns it off again and restores the console for other tests.
        Debug.unityLogger.logEnabled = true;
        try
        {
            // Each switch sends its request when it is next polled; the two frames after each let
            // the answer be logged before the next switch is set.
            test.DoGetUserFuel = true;
            World.Run("frames 2");
            test.DoBuyFuel = true;
            World.Run("frames 2");
            test.DoResetFuel = true;
            World.Run("frames 2");
            test.timeTokenId = "ST";
            test.DoGetTimeToken = true;
            World.Run("frames 2");
        }
        finally
        {
            Debug.unityLogger.logEnabled = false;
            Console.SetOut(console);
        }
        string[] lines = log.ToString().Split(Environment.NewLine);
        // 66.666664 is 200/3 as a float, the same third of the tank as the exchange, and 145000 is
        // 150000 less one 5000 purchase.
        Assert.Contains("Fuel value:66.666664", lines);
        Assert.Contains("is success:True", lines);
        Assert.Contains("current money:145000", lines);
        Assert.Contains("endVal:16", lines);
        Assert.Contains("Setelah direset, bensin sekarang jadi:66.666664", lines);
        Assert.Contains("current value:5", lines);
        Assert.Contains("recharge max:5", lines);
        // No request may reach its error callback, since those log lines start with Error.
        Assert.DoesNotContain(lines, l => l.StartsWith("Error"));
        // Only DoBuyFuel charges, so the server's balance drops by 5000 once.
        Assert.Equal(145000, Account.Currency["RP"]);
    }

    [Fact]
    public void RequestsAnswerFromTheServersDataAndRefusalsReachTheErrorCallbacks()
    {
        World.Start();
        int[] currency = null;
        Send(new BackendEvent.LoadCurrency(v => currency = v, Fail));
        Assert.Equal(new[] { 150000, 5, 3 }, currency);

        PlayFabError refusal = null;
        Send(new BackendEvent.PurchaseItem(new PurchaseModel { ItemId = "Coach", CatalogVersion = "main", VirtualCurrency = "RP", Price = 300000 },
            r => errors++, e => refusal = e));
        Assert.NotNull(refusal);
        Assert.Equal(0, errors);
    }

    [Fact]
    public void ProfilePictureShowsTheFacebookOneAndLaterTheSavedOne()
    {
        string folder = World.Start();
        // Found again on each call, because every start builds a new title screen.
        DisplayPicture Photo() => GameObject.Find("TitleScreen/Header/ProfilePicture").GetComponent<DisplayPicture>();
        Assert.Same(Photo().DefaultPhoto, Photo().DisplayPhoto.sprite);
        bool linked = false;
        try
        {
            Send(new BackendEvent.LinkFacebookAccount(true, true, false, false, () => linked = true, Fail));
            Assert.True(linked);
            Assert.True(AccountController.Instance.isConnectedWithFB());
            // A width of 128 shows the linked account's picture replaced the default sprite.
            Assert.Equal(128, Photo().DisplayPhoto.sprite.texture.width);

            // A new start: the account is linked; the title shows the picture saved beside the player's data.
            AccountController.Instance.FacebookUserInfo = null;
            AccountController.Instance.ProfilePicture = null;
            Facebook.Unity.FB.LogOut();
            World.Start(folder);
            World.Run("click SceneLoadingTest/Main/Button", "frames 3");
            Assert.Equal(128, Photo().DisplayPhoto.sprite.texture.width);
            Assert.NotNull(AccountController.Instance.ProfilePicture);
            // Shown again, it is the picture read the first time, not a new copy of the file.
            var shown = Photo().DisplayPhoto.sprite;
            World.Run("click SceneLoadingTest/Main/Button", "frames 3");
            // Assert.Same compares references, so a second read of the file would fail here even
            // with the same pixels.
            Assert.Same(shown, Photo().DisplayPhoto.sprite);

            // Unlinked and its data deleted: the default picture again.
            Send(new BackendEvent.UnlinkFacebookAccount(() => { }, Fail));
            Send(new BackendEvent.DeleteFacebookData(null, Fail));
            Assert.False(AccountController.Instance.isConnectedWithFB());
            Assert.Same(Photo().DefaultPhoto, Photo().DisplayPhoto.sprite);
            // Deleting the Facebook data also removes the saved picture file from
            // persistentDataPath.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "ProfilePicture.png")));
            Assert.Equal(0, errors);
        }
        finally
        {
            // These values are static, so they are reset for the tests that follow even when an
            // assert above fails.
            AccountController.Instance.FacebookUserInfo = null;
            AccountController.Instance.ProfilePicture = null;
            Facebook.Unity.FB.LogOut();
        }
    }

    [Fact]
    public void TableExportsWriteTheTablesAsJson()
    {
        World.Start();
        var tool = new GameObject("JsonDatabase").AddComponent<JsonDatabase>();
        tool.rewardData = new[] { new Reward { day = 1, currency = "RP", amount = 10000 } };
        tool.transactions = GC.database.transactions;
        tool.sdks = new[] { new SDK { Name = "Tapdaq", Enabled = true } };
        tool.externalLinks = GC.database.externalLinks;
        tool.ConvertRewardToJson(false);
        // The JSON's key names ("rewards", "SDK", "Links", "transaction") and its field names,
        // with their case, must match exactly.
        Assert.Equal("{\"rewards\":[{\"day\":1,\"currency\":\"RP\",\"amount\":10000}]}", tool.JsonData);
        tool.ConvertTransactionDataToJson(false);
        // Only the start is checked, because the values come from the game's database; its first
        // entry has to be ExchangeEmptyFuel.
        Assert.StartsWith("{\"transaction\":[{\"Name\":\"ExchangeEmptyFuel\",\"Value\":", tool.JsonData);
        tool.ConvertSDKDataToJson(false);
        Assert.Equal("{\"SDK\":[{\"Name\":\"Tapdaq\",\"Enabled\":true}]}", tool.JsonData);
        tool.ConvertLinkDataToJson(false);
        Assert.StartsWith("{\"Links\":[{\"Name\":\"LiveryTemplate\",\"BrowserLink\":", tool.JsonData);
    }
}
