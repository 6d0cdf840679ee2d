/*
 * Every handler below turns one event into one or more PlayFab or Facebook calls and reports back
 * only through the callbacks the event carries. Multi-step requests, such as logging in, linking,
 * fetching the profile and then loading data, are chained with Sequence, where each step receives
 * a "next" and a "fail" continuation. Cloud functions go through CloudScript, which turns their
 * loose JSON result into one of the small typed result classes. Shared state is the _offline pair
 * set by OnStartOfflineMode and cleared by LoggedIn, the stamina field, and GameController's
 * player and account info, whose cash is kept in step with what the back end answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusSimulator.Backend.Client.Account;
using BusSimulator.BackendController;
using BusSimulator.Core;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// Answers the requests to the online back end: every BackendEvent, and the GameplayEvents that
/// pay or charge through it (BuyFuel, FarePayment, MoneyExchangeEmptyFuel, PlayMultiplayerConvoy,
/// PlayMultiplayerLodger). Each request calls the PlayFab client API (cloud functions for the
/// game's own rules) and answers its callbacks, its error callback when a call fails. Sits on the
/// GameController's object, which GameController.backendListener refers to.
/// </summary>
public class BackendListener : MonoBehaviour
{
    // Virtual currencies of the back end: money, stamina and side jobs.
    const string MONEY = "RP";
    const string STAMINA = "ST";
    const string SIDE_JOB = "SJ";
    /// <summary>
    /// The order matters: OnLoadCurrency answers values in this order and takes values[0] as the
    /// player's cash, so moving MONEY from the front would change both.
    /// </summary>
    static readonly string[] CURRENCIES = { MONEY, STAMINA, SIDE_JOB };

    // User data keys.
    const string PLAYER_DATA = "PlayerData";
    /// <summary>
    /// Kept apart from PLAYER_DATA so OnSetPlayerBus can change the bus alone. LoadPlayerData reads
    /// it after the PLAYER_DATA JSON, so this key wins over any bus id inside that JSON.
    /// </summary>
    const string SELECTED_BUS = "SelectedBus";
    const string FACEBOOK_DATA = "FacebookData";

    /// <summary>
    /// The read permissions FacebookSignIn asks for. The profile call in FetchFacebookProfile reads
    /// fields these cover.
    /// </summary>
    static readonly List<string> FB_PERMISSIONS = new List<string> { "public_profile", "email" };

    /// <summary>
    /// The stamina time token as GetAvailableStamina and StaminaBonusReward last read it.
    /// </summary>
    public TimeTokenBackend.ReturnData stamina;

    /// <summary>
    /// Set by OnStartOfflineMode and cleared by LoggedIn. Only LoadPlayerData reads it; every other
    /// handler still calls PlayFab whatever its value.
    /// </summary>
    bool _offline;
    /// <summary>
    /// Decides whether an offline LoadPlayerData answers onDone (the PlayerPrefs data stands in for
    /// the account) or onError.
    /// </summary>
    bool _offlineHasAccount;
    /// <summary>
    /// True only for the instance that subscribed in OnEnable, so OnDisable of the silent duplicate
    /// leaves the subscriptions alone.
    /// </summary>
    bool _listening;

    /// <summary>
    /// The one place the picture is kept: SaveFacebookData writes it and OnDeleteFacebookData
    /// deletes it.
    /// </summary>
    static string ProfilePicturePath
    {
        get { return Application.persistentDataPath + "/ProfilePicture.png"; }
    }

    #region MonoBehaviour

    void OnEnable()
    {
        // A second GameController (the one a reloaded Main scene brings) destroys itself at the end
        // of the frame; its listener stays silent so no request is answered twice.
        if (GameController.Instance != null && GameController.Instance.backendListener != null && GameController.Instance.backendListener != this)
            return;

        // Each request type added here needs its matching RemoveListener in OnDisable, with the
        // same handler.
        _listening = true;
        EventManager.AddListener<BackendEvent.LoadTitleData>(OnLoadTitleData);
        EventManager.AddListener<BackendEvent.DeviceIDLogin>(OnDeviceIDLogin);
        EventManager.AddListener<BackendEvent.StartOfflineMode>(OnStartOfflineMode);
        EventManager.AddListener<BackendEvent.FacebookLogin>(OnFacebookLogin);
        EventManager.AddListener<BackendEvent.FetchFBProfileEvent>(OnFetchFBProfile);
        EventManager.AddListener<BackendEvent.LoginPlayfabWithFacebook>(OnLoginPlayfabWithFacebook);
        EventManager.AddListener<BackendEvent.LinkDeviceID>(OnLinkDeviceID);
        EventManager.AddListener<BackendEvent.UnlinkDeviceID>(OnUnlinkDeviceID);
        EventManager.AddListener<BackendEvent.LinkFacebookAccount>(OnLinkFacebookAccount);
        EventManager.AddListener<BackendEvent.UnlinkFacebookAccount>(OnUnlinkFacebookAccount);
        EventManager.AddListener<BackendEvent.SavePlayerData>(OnSavePlayerData);
        EventManager.AddListener<BackendEvent.LoadPlayerData>(OnLoadPlayerData);
        EventManager.AddListener<BackendEvent.SaveFacebookData>(OnSaveFacebookData);
        EventManager.AddListener<BackendEvent.DeleteFacebookData>(OnDeleteFacebookData);
        EventManager.AddListener<BackendEvent.LoadUserInfo>(OnLoadUserInfo);
        EventManager.AddListener<BackendEvent.SavePlayerName>(OnSavePlayerName);
        EventManager.AddListener<BackendEvent.DeleteThisUser>(OnDeleteThisUser);
        EventManager.AddListener<BackendEvent.CheckCurrentPlayerNoFBThenDelete>(OnCheckCurrentPlayerNoFBThenDelete);
        EventManager.AddListener<BackendEvent.LoadCurrency>(OnLoadCurrency);
        EventManager.AddListener<BackendEvent.CheckAvailableSideJobs>(OnCheckAvailableSideJobs);
        EventManager.AddListener<BackendEvent.GetAvailableStamina>(OnGetAvailableStamina);
        EventManager.AddListener<BackendEvent.RewardProcess>(OnRewardProcess);
        EventManager.AddListener<BackendEvent.StaminaBonusReward>(OnStaminaBonusReward);
        EventManager.AddListener<BackendEvent.ResetCurrency>(OnResetCurrency);
        EventManager.AddListener<BackendEvent.GetLeaderboard>(OnGetLeaderboard);
        EventManager.AddListener<BackendEvent.PlayCareer>(OnPlayCareer);
        EventManager.AddListener<BackendEvent.GetCareerSession>(OnGetCareerSession);
        EventManager.AddListener<BackendEvent.GetUserFuel>(OnGetUserFuel);
        EventManager.AddListener<BackendEvent.ResetUserFuel>(OnResetUserFuel);
        EventManager.AddListener<BackendEvent.OnPurchasedAccessoryFetch>(OnPurchasedAccessoryFetch);
        EventManager.AddListener<BackendEvent.LoadStoreItems>(OnLoadStoreItems);
        EventManager.AddListener<BackendEvent.LoadCatalogItems>(OnLoadCatalogItems);
        EventManager.AddListener<BackendEvent.PurchaseItem>(OnPurchaseItem);
        EventManager.AddListener<BackendEvent.SetPlayerBus>(OnSetPlayerBus);
        EventManager.AddListener<GameplayEvent.BuyFuel>(OnBuyFuel);
        EventManager.AddListener<GameplayEvent.FarePayment>(OnFarePayment);
        EventManager.AddListener<GameplayEvent.MoneyExchangeEmptyFuel>(OnMoneyExchangeEmptyFuel);
        EventManager.AddListener<GameplayEvent.PlayMultiplayerConvoy>(OnPlayMultiplayerConvoy);
        EventManager.AddListener<GameplayEvent.PlayMultiplayerLodger>(OnPlayMultiplayerLodger);
    }

    void OnDisable()
    {
        // An instance that returned early from OnEnable added nothing, so it has nothing to
        // remove.
        if (!_listening)
            return;

        _listening = false;
        EventManager.RemoveListener<BackendEvent.LoadTitleData>(OnLoadTitleData);
        EventManager.RemoveListener<BackendEvent.DeviceIDLogin>(OnDeviceIDLogin);
        EventManager.RemoveListener<BackendEvent.StartOfflineMode>(OnStartOfflineMode);
        EventManager.RemoveListener<BackendEvent.FacebookLogin>(OnFacebookLogin);
        EventManager.RemoveListener<BackendEvent.FetchFBProfileEvent>(OnFetchFBProfile);
        EventManager.RemoveListener<BackendEvent.LoginPlayfabWithFacebook>(OnLoginPlayfabWithFacebook);
        EventManager.RemoveListener<BackendEvent.LinkDeviceID>(OnLinkDeviceID);
        EventManager.RemoveListener<BackendEvent.UnlinkDeviceID>(OnUnlinkDeviceID);
        EventManager.RemoveListener<BackendEvent.LinkFacebookAccount>(OnLinkFacebookAccount);
        EventManager.RemoveListener<BackendEvent.UnlinkFacebookAccount>(OnUnlinkFacebookAccount);
        EventManager.RemoveListener<BackendEvent.SavePlayerData>(OnSavePlayerData);
        EventManager.RemoveListener<BackendEvent.LoadPlayerData>(OnLoadPlayerData);
        EventManager.RemoveListener<BackendEvent.SaveFacebookData>(OnSaveFacebookData);
        EventManager.RemoveListener<BackendEvent.DeleteFacebookData>(OnDeleteFacebookData);
        EventManager.RemoveListener<BackendEvent.LoadUserInfo>(OnLoadUserInfo);
        EventManager.RemoveListener<BackendEvent.SavePlayerName>(OnSavePlayerName);
        EventManager.RemoveListener<BackendEvent.DeleteThisUser>(OnDeleteThisUser);
        EventManager.RemoveListener<BackendEvent.CheckCurrentPlayerNoFBThenDelete>(OnCheckCurrentPlayerNoFBThenDelete);
        EventManager.RemoveListener<BackendEvent.LoadCurrency>(OnLoadCurrency);
        EventManager.RemoveListener<BackendEvent.CheckAvailableSideJobs>(OnCheckAvailableSideJobs);
        EventManager.RemoveListener<BackendEvent.GetAvailableStamina>(OnGetAvailableStamina);
        EventManager.RemoveListener<BackendEvent.RewardProcess>(OnRewardProcess);
        EventManager.RemoveListener<BackendEvent.StaminaBonusReward>(OnStaminaBonusReward);
        EventManager.RemoveListener<BackendEvent.ResetCurrency>(OnResetCurrency);
        EventManager.RemoveListener<BackendEvent.GetLeaderboard>(OnGetLeaderboard);
        EventManager.RemoveListener<BackendEvent.PlayCareer>(OnPlayCareer);
        EventManager.RemoveListener<BackendEvent.GetCareerSession>(OnGetCareerSession);
        EventManager.RemoveListener<BackendEvent.GetUserFuel>(OnGetUserFuel);
        EventManager.RemoveListener<BackendEvent.ResetUserFuel>(OnResetUserFuel);
        EventManager.RemoveListener<BackendEvent.OnPurchasedAccessoryFetch>(OnPurchasedAccessoryFetch);
        EventManager.RemoveListener<BackendEvent.LoadStoreItems>(OnLoadStoreItems);
        EventManager.RemoveListener<BackendEvent.LoadCatalogItems>(OnLoadCatalogItems);
        EventManager.RemoveListener<BackendEvent.PurchaseItem>(OnPurchaseItem);
        EventManager.RemoveListener<BackendEvent.SetPlayerBus>(OnSetPlayerBus);
        EventManager.RemoveListener<GameplayEvent.BuyFuel>(OnBuyFuel);
        EventManager.RemoveListener<GameplayEvent.FarePayment>(OnFarePayment);
        EventManager.RemoveListener<GameplayEvent.MoneyExchangeEmptyFuel>(OnMoneyExchangeEmptyFuel);
        EventManager.RemoveListener<GameplayEvent.PlayMultiplayerConvoy>(OnPlayMultiplayerConvoy);
        EventManager.RemoveListener<GameplayEvent.PlayMultiplayerLodger>(OnPlayMultiplayerLodger);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Read on each use instead of cached, so callbacks that arrive later still reach whichever
    /// GameController is current then.
    /// </summary>
    static GameController GC
    {
        get { return GameController.Instance; }
    }

    /// <summary>
    /// Request events may leave their callbacks null, for example OnFetchFBProfile passes null for
    /// both, so every optional callback is invoked through this.
    /// </summary>
    static void Call(Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Logs a failed call and hands back an error callback for it.
    /// </summary>
    static Action<PlayFabError> Failed(Action onError)
    {
        // The lambda does both jobs for one failure: it logs the PlayFab report, then calls
        // onError. With onError null it only logs.
        return error =>
        {
            Debug.LogError("Backend: " + error.GenerateErrorReport());
            Call(onError);
        };
    }

    /// <summary>A step that runs only when the request asks for it, and else goes straight on.</summary>
    static Action<Action, Action> WhenAsked(bool asked, Action<Action, Action> step)
    {
        // asked is captured when the step is built. When it is false, the step never runs, its
        // fail continuation is unused and the chain moves straight on.
        return (n, f) =>
        {
            if (asked)
                step(n, f);
            else
                n();
        };
    }

    /// <summary>
    /// Runs steps one after another; each gets what to call next and what to call on an error.
    /// </summary>
    static void Sequence(Action onDone, Action onError, params Action<Action, Action>[] steps)
    {
        // Example with Sequence(done, err, A, B): A gets (next = run B, err). When A calls next, B
        // runs with (next = done, err). When B calls next, index 2 reaches the length of 2 and
        // done runs. A step that calls fail ends the chain, and the steps after it never run. Each
        // step must call exactly one of its two continuations, and only once.
        RunStep(0, steps, onDone, onError);
    }

    static void RunStep(int index, Action<Action, Action>[] steps, Action onDone, Action onError)
    {
        // An empty step list, or the end of one, completes at once with onDone.
        if (index >= steps.Length)
        {
            Call(onDone);
            return;
        }

        // The next continuation is handed to the step rather than called here, so an asynchronous
        // step resumes the chain from its own callback.
        steps[index](() => RunStep(index + 1, steps, onDone, onError), onError);
    }

    /// <summary>
    /// Calls a cloud function of the back end and reads its result as T. A function that fails on
    /// the server answers onScriptError (onError when that is not given).
    /// </summary>
    static void CloudScript<T>(string functionName, object parameter, Action<T> onResult, Action onError, Action onScriptError = null)
    {
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
        {
            FunctionName = functionName,
            FunctionParameter = parameter
        },
        result =>
        {
            // A cloud function that threw still returns a successful API call with result.Error
            // set. Such script errors go here, while network or API failures go to
            // Failed(onError).
            if (result.Error != null)
            {
                Debug.LogError("Backend: " + functionName + ": " + result.Error.Error + ": " + result.Error.Message);
                // PayMultiplayer uses onScriptError to turn a failed script into a
                // TransactionResult.Error answer instead of an error callback.
                Call(onScriptError ?? onError);
                return;
            }

            // FunctionResult comes back as an untyped JSON object. Serializing it and reading it
            // back as T maps its fields by name, so {"fuel":12.5} becomes a FuelReturnData with
            // fuel 12.5. The field names of the result classes must match what the cloud function
            // returns.
            onResult(JsonWrapper.DeserializeObject<T>(JsonWrapper.SerializeObject(result.FunctionResult)));
        },
        Failed(onError));
    }

    /// <summary>
    /// What a cloud function that only reports a fuel level answers.
    /// </summary>
    class FuelReturnData
    {
        /// <summary>
        /// Read by OnGetUserFuel and OnResetUserFuel, which answer only this number.
        /// </summary>
        public float fuel;
    }

    class FarePaymentReturnData
    {
        /// <summary>
        /// success picks whether OnFarePayment answers amount or -1.
        /// </summary>
        public bool success;
        public int amount;
        public int currentMoney;
    }

    class ExchangeReturnData
    {
        /// <summary>
        /// Only success is handed on to the caller.
        /// </summary>
        public bool success;
        public float currentFuel;
        public int currentMoney;
    }

    class TransactionReturnData
    {
        /// <summary>
        /// currentMoney becomes the player's cash only when result is Success.
        /// </summary>
        public TransactionResult result;
        public int currentMoney;
    }

    class CurrencyReturnData
    {
        /// <summary>
        /// Balances keyed by currency code; OnResetCurrency reads the MONEY entry.
        /// </summary>
        public Dictionary<string, int> currency;
    }

    static GetPlayerCombinedInfoRequestParams AccountInfoParams()
    {
        // Every login request here passes this, because LoggedIn reads AccountInfo from the login
        // result's InfoResultPayload.
        return new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true };
    }

    void LoggedIn(LoginResult result)
    {
        // Clearing _offline sends later LoadPlayerData calls to the back end again, even after an
        // earlier offline start.
        _offline = false;
        GC.userAccountInfo = result.InfoResultPayload.AccountInfo;
        GC.firstLoginExecuted = true;
    }

    static LoginResultCode CodeOf(LoginResult result)
    {
        // NewlyCreated can only be true when the request allowed CreateAccount, so NewAccount
        // tells the caller that this login made the account.
        return result.NewlyCreated ? LoginResultCode.NewAccount : LoginResultCode.Success;
    }

    /// <summary>
    /// Reads the account again, after a link or an unlink changed it.
    /// </summary>
    static void RefreshAccountInfo(Action onDone, Action onError)
    {
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), result =>
        {
            // Replaces the whole cached account, so the links it lists match the server after the
            // change.
            GC.userAccountInfo = result.AccountInfo;
            Call(onDone);
        }, Failed(onError));
    }

    /// <summary>
    /// Loads the player's saved data, money and inventory into GameController.player, and keeps
    /// them in PlayerPrefs.
    /// </summary>
    void LoadPlayerData(Action onDone, Action onError)
    {
        if (_offline)
        {
            // Offline, the data kept from the last session is the player's data, if there was an
            // account.
            if (_offlineHasAccount)
                Call(onDone);
            else
                Call(onError);
            return;
        }

        // Data first, then inventory. The player is only written inside the inner callback, so a
        // failure of either call leaves GameController.player untouched.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), dataResult =>
        {
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), inventoryResult =>
            {
                BusSimulator.Core.Player player = GC.player;
                UserDataRecord record;
                if (dataResult.Data.TryGetValue(PLAYER_DATA, out record))
                {
                    // FromJsonOverwrite only sets the fields present in the JSON; fields missing
                    // from an older save keep their current values.
                    JsonUtility.FromJsonOverwrite(record.Value, player);
                }
                // Read after the JSON so that this key's bus id replaces the one the JSON held.
                if (dataResult.Data.TryGetValue(SELECTED_BUS, out record))
                {
                    player.selectedBusID = record.Value;
                }

                // Cash always comes from the back-end balance and overrides any value read above.
                player.cash = inventoryResult.VirtualCurrency[MONEY];
                player.inventory = inventoryResult.Inventory;
                // Written to PlayerPrefs only after both calls succeeded. This is the data an
                // offline start with an account later relies on.
                player.SaveToPlayerPref();
                Call(onDone);
            }, Failed(onError));
        }, Failed(onError));
    }

    /// <summary>
    /// Logs in to Facebook unless already logged in.
    /// </summary>
    static void FacebookSignIn(Action onDone, Action onError)
    {
        // An existing session is reused, so no login dialog appears.
        if (FB.IsLoggedIn)
        {
            Call(onDone);
            return;
        }

        // Wrapped so it can run either now or from FB.Init's callback below.
        Action logIn = () => FB.LogInWithReadPermissions(FB_PERMISSIONS, result =>
        {
            // A null result, a cancel and an error message are all treated as failure; only a
            // clean result goes on.
            if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("Facebook login failed: " + (result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error));
                Call(onError);
            }
            else
            {
                Call(onDone);
            }
        });

        // The login waits for initialisation when the SDK is not ready yet.
        if (FB.IsInitialized)
            logIn();
        else
            FB.Init(() => logIn());
    }

    /// <summary>
    /// Fetches the Facebook profile and picture into AccountController and shows the picture.
    /// </summary>
    static void FetchFacebookProfile(Action onDone, Action onError)
    {
        // Profile first, then picture. Nothing is stored in AccountController unless both succeed,
        // so the two always come from the same fetch.
        FB.API("/me?fields=id,name,first_name", HttpMethod.GET, profile =>
        {
            if (!string.IsNullOrEmpty(profile.Error))
            {
                Debug.LogError("Facebook profile: " + profile.Error);
                Call(onError);
                return;
            }

            FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET, picture =>
            {
                if (!string.IsNullOrEmpty(picture.Error) || picture.Texture == null)
                {
                    Debug.LogError("Facebook picture: " + picture.Error);
                    Call(onError);
                    return;
                }

                Texture2D texture = picture.Texture;
                // Holds the id, name and first_name fields asked for above.
                AccountController.Instance.FacebookUserInfo = profile.ResultDictionary;
                // The sprite covers the whole texture with its pivot at the centre.
                AccountController.Instance.ProfilePicture = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                EventManager.TriggerEvent(new UIEvent.SetProfilePictureFromFB(AccountController.Instance.ProfilePicture));
                Call(onDone);
            });
        });
    }

    /// <summary>
    /// Keeps the Facebook profile with the account and its picture in ProfilePicture.png, where
    /// DisplayPicture reads it after a restart.
    /// </summary>
    static void SaveFacebookData(Action onDone, Action onError)
    {
        AccountController account = AccountController.Instance;
        // Needs a profile fetched first, which is why the callers always chain
        // FetchFacebookProfile before this.
        if (account.FacebookUserInfo == null)
        {
            Call(onError);
            return;
        }

        if (account.ProfilePicture != null)
        {
            // The local file is written before the upload, so it stays even when the upload below
            // fails.
            File.WriteAllBytes(ProfilePicturePath, account.ProfilePicture.texture.EncodeToPNG());
        }

        // User data values are strings, so the profile dictionary is stored as one JSON string.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> { { FACEBOOK_DATA, JsonWrapper.SerializeObject(account.FacebookUserInfo) } }
        }, result => Call(onDone), Failed(onError));
    }

    #endregion

    #region Account

    void OnLoadTitleData(BackendEvent.LoadTitleData e)
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = e.Keys }, result =>
        {
            // The values in the order of the keys asked for; a key the title lacks gives null.
            List<string> values = new List<string>();
            // Example: keys [A, B] where the title only has B answer [null, valueOfB], so the
            // caller can match values to keys by position.
            foreach (string key in e.Keys)
            {
                string value;
                result.Data.TryGetValue(key, out value);
                values.Add(value);
            }
            e.OnComplete(values);
        }, Failed(e.OnError));
    }

    void OnDeviceIDLogin(BackendEvent.DeviceIDLogin e)
    {
        PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest
        {
            TitleId = PlayFabSettings.TitleId,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            AndroidDevice = SystemInfo.deviceModel,
            OS = SystemInfo.operatingSystem,
            CreateAccount = e.CreateAccount,
            InfoRequestParameters = AccountInfoParams()
        },
        result =>
        {
            LoggedIn(result);
            LoginResultCode code = CodeOf(result);
            // With LoadData, OnComplete waits until the player data is loaded; a failed load
            // reaches OnError even though the login itself worked.
            if (e.LoadData)
                LoadPlayerData(() => e.OnComplete(code), e.OnError);
            else
                e.OnComplete(code);
        },
        error =>
        {
            // With CreateAccount false and no account for this device, the answer is a result code
            // through OnComplete, not an error, so the caller can decide what to do next.
            if (error.Error == PlayFabErrorCode.AccountNotFound)
            {
                e.OnComplete(LoginResultCode.AccountNotFound);
            }
            else
            {
                Failed(e.OnError)(error);
            }
        });
    }

    /// <summary>
    /// Plays without the back end: requests fail, and the player's data is what PlayerPrefs kept
    /// from the last session when there is an account.
    /// </summary>
    void OnStartOfflineMode(BackendEvent.StartOfflineMode e)
    {
        _offline = true;
        _offlineHasAccount = e.HasAccount;
        // Dropping the session keeps later PlayFab calls from running as the previous user.
        PlayFabClientAPI.ForgetAllCredentials();
        // Code that reads the account info has to allow null while offline; OnSavePlayerName
        // checks for it.
        GC.userAccountInfo = null;
        GC.firstLoginExecuted = true;
        Debug.Log("Backend: offline mode" + (e.HasAccount ? " with the saved account data" : string.Empty));
    }

    void OnFacebookLogin(BackendEvent.FacebookLogin e)
    {
        // Both locals are captured by the steps below and may be changed by them. The final
        // callback reads their values only when the chain ends.
        LoginResultCode code = LoginResultCode.Success;
        bool accountFound = true;

        Sequence(() =>
        {
            // A missing account outranks any code a step set.
            e.OnComplete(accountFound ? code : LoginResultCode.AccountNotFound);
        }, e.OnError,
        FacebookSignIn,
        (next, fail) => PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest
        {
            TitleId = PlayFabSettings.TitleId,
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            CreateAccount = e.CreateAccount,
            InfoRequestParameters = AccountInfoParams()
        },
        result =>
        {
            LoggedIn(result);
            code = CodeOf(result);
            // The inner chain finishes with the outer next, so when it completes the outer
            // Sequence reaches its final callback; a failure anywhere in it ends the outer chain
            // through fail.
            Sequence(next, fail,
                (n, f) =>
                {
                    // Without a name of its own the account shows the Facebook name for now.
                    UserTitleInfo title = GC.userAccountInfo.TitleInfo;
                    // Changes only the cached account info; nothing is sent, so the server's
                    // display name stays empty.
                    if (e.LoadTempName && string.IsNullOrEmpty(title.DisplayName))
                    {
                        title.DisplayName = GC.userAccountInfo.FacebookInfo.FullName;
                    }
                    n();
                },
                WhenAsked(e.LoadFBProfile, (n, f) => Sequence(n, f, FetchFacebookProfile, SaveFacebookData)),
                (n, f) =>
                {
                    if (!e.LinkDeviceID)
                    {
                        n();
                        return;
                    }

                    // ForceLink is false here, so a device already linked to another account is
                    // not taken over.
                    PlayFabClientAPI.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest
                    {
                        AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                        AndroidDevice = SystemInfo.deviceModel,
                        OS = SystemInfo.operatingSystem,
                        ForceLink = false
                    },
                    linked => RefreshAccountInfo(n, f),
                    error =>
                    {
                        // A device claimed elsewhere is not fatal: the code reports it, the
                        // account refresh is skipped, and the chain goes on to load the data.
                        if (error.Error == PlayFabErrorCode.LinkedDeviceAlreadyClaimed)
                        {
                            code = LoginResultCode.DeviceLinkedToOtherAccount;
                            n();
                        }
                        else
                        {
                            Failed(f)(error);
                        }
                    });
                },
                WhenAsked(e.LoadData, LoadPlayerData));
        },
        error =>
        {
            // The login step is the last outer step, so next() goes straight to the final
            // callback, which answers AccountNotFound. The Facebook session from the first step
            // stays logged in.
            if (error.Error == PlayFabErrorCode.AccountNotFound)
            {
                accountFound = false;
                next();
            }
            else
            {
                Failed(fail)(error);
            }
        }));
    }

    void OnFetchFBProfile(BackendEvent.FetchFBProfileEvent e)
    {
        // Runs with no callbacks: a failure is only logged, and a success reaches the UI through
        // the SetProfilePictureFromFB event.
        FetchFacebookProfile(null, null);
    }

    void OnLoginPlayfabWithFacebook(BackendEvent.LoginPlayfabWithFacebook e)
    {
        // Needs an existing Facebook session; unlike OnFacebookLogin, this handler never opens the
        // login dialog.
        if (!FB.IsLoggedIn)
        {
            Debug.LogError("Backend: not logged in to Facebook");
            Call(e.OnError);
            return;
        }

        PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest
        {
            TitleId = PlayFabSettings.TitleId,
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            CreateAccount = e.CreateAccount,
            InfoRequestParameters = AccountInfoParams()
        },
        result =>
        {
            LoggedIn(result);
            Sequence(e.OnComplete, e.OnError,
                WhenAsked(e.LoadFBProfile, (n, f) => Sequence(n, f, FetchFacebookProfile, SaveFacebookData)),
                WhenAsked(e.LoadData, LoadPlayerData));
        }, Failed(e.OnError));
    }

    void OnLinkDeviceID(BackendEvent.LinkDeviceID e)
    {
        PlayFabClientAPI.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            AndroidDevice = SystemInfo.deviceModel,
            OS = SystemInfo.operatingSystem,
            ForceLink = e.ForceLink
        }, result => RefreshAccountInfo(e.OnComplete, e.OnError), Failed(e.OnError));
    }

    void OnUnlinkDeviceID(BackendEvent.UnlinkDeviceID e)
    {
        PlayFabClientAPI.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
        }, result => RefreshAccountInfo(e.OnComplete, e.OnError), Failed(e.OnError));
    }

    void OnLinkFacebookAccount(BackendEvent.LinkFacebookAccount e)
    {
        Sequence(e.OnComplete, e.OnError,
            (n, f) =>
            {
                // With Login set, the login dialog may appear. Otherwise the step needs an
                // existing session, and without one it fails the whole chain before any link is
                // tried.
                if (e.Login)
                    FacebookSignIn(n, f);
                else if (FB.IsLoggedIn)
                    n();
                else
                    Call(f);
            },
            (n, f) => PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                ForceLink = e.ForceLink
            }, result => RefreshAccountInfo(n, f), Failed(f)),
            WhenAsked(e.LoadFBProfile, (n, f) => Sequence(n, f, FetchFacebookProfile, SaveFacebookData)),
            WhenAsked(e.LoadData, LoadPlayerData));
    }

    void OnUnlinkFacebookAccount(BackendEvent.UnlinkFacebookAccount e)
    {
        PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), result =>
        {
            // Facebook is logged out only after the server has removed the link, so a failed
            // unlink leaves the Facebook session as it was.
            FB.LogOut();
            RefreshAccountInfo(e.OnComplete, e.OnError);
        }, Failed(e.OnError));
    }

    void OnSavePlayerData(BackendEvent.SavePlayerData e)
    {
        // Both keys go in one request, so the saved data and the selected bus are stored together
        // or not at all.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>
            {
                { PLAYER_DATA, JsonUtility.ToJson(e.PlayerData) },
                { SELECTED_BUS, e.PlayerData.selectedBusID }
            }
        }, result => Call(e.OnComplete), Failed(e.OnError));
    }

    void OnLoadPlayerData(BackendEvent.LoadPlayerData e)
    {
        LoadPlayerData(e.OnComplete, e.OnError);
    }

    void OnSaveFacebookData(BackendEvent.SaveFacebookData e)
    {
        SaveFacebookData(e.OnComplete, e.OnError);
    }

    void OnDeleteFacebookData(BackendEvent.DeleteFacebookData e)
    {
        // The local profile, file and picture are cleared before the server call and whatever its
        // outcome.
        AccountController.Instance.FacebookUserInfo = null;
        AccountController.Instance.ProfilePicture = null;
        if (File.Exists(ProfilePicturePath))
        {
            File.Delete(ProfilePicturePath);
        }
        EventManager.TriggerEvent(new UIEvent.SetProfilePictureFromFB(null));

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
        {
            KeysToRemove = new List<string> { FACEBOOK_DATA }
        }, result => Call(e.OnComplete), Failed(e.OnError));
    }

    void OnLoadUserInfo(BackendEvent.LoadUserInfo e)
    {
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), result =>
        {
            GC.userAccountInfo = result.AccountInfo;
            e.OnComplete(result.AccountInfo);
        }, Failed(e.OnError));
    }

    void OnSavePlayerName(BackendEvent.SavePlayerName e)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = e.Name }, result =>
        {
            // The account info is null offline and after a deletion; then only the server copy
            // changes. The name cached is the one the server answers.
            if (GC.userAccountInfo != null)
            {
                GC.userAccountInfo.TitleInfo.DisplayName = result.DisplayName;
            }
            Call(e.OnComplete);
        },
        error =>
        {
            Debug.LogError("Backend: " + error.GenerateErrorReport());
            // Here OnError receives the PlayFabError itself rather than a plain callback, and it
            // is only called when it is set.
            if (e.OnError != null)
            {
                e.OnError(error);
            }
        });
    }

    void DeleteUser(Action onDone, Action onError)
    {
        CloudScript<object>("DeleteUser", null, result =>
        {
            // The cloud function's result is ignored; success only clears the cached account.
            GC.userAccountInfo = null;
            Call(onDone);
        }, onError);
    }

    void OnDeleteThisUser(BackendEvent.DeleteThisUser e)
    {
        DeleteUser(e.OnComplete, e.OnError);
    }

    /// <summary>
    /// Deletes the account only when no Facebook user is linked to it; OnComplete tells whether it
    /// was deleted.
    /// </summary>
    void OnCheckCurrentPlayerNoFBThenDelete(BackendEvent.CheckCurrentPlayerNoFBThenDelete e)
    {
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), result =>
        {
            // A null FacebookInfo means no Facebook user is linked, so only such accounts reach
            // DeleteUser.
            if (result.AccountInfo.FacebookInfo == null)
                DeleteUser(() => e.OnComplete(true), e.OnError);
            else
                e.OnComplete(false);
        }, Failed(e.OnError));
    }

    #endregion

    #region Currency

    /// <summary>
    /// Answers money, stamina and side jobs, in that order; the money becomes the player's cash.
    /// </summary>
    void OnLoadCurrency(BackendEvent.LoadCurrency e)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            // Example: balances of 500 money, 3 stamina and 2 side jobs answer [500, 3, 2] and set
            // cash to 500.
            int[] values = CURRENCIES.Select(code => result.VirtualCurrency[code]).ToArray();
            GC.player.cash = values[0];
            e.OnSuccess(values);
        }, Failed(e.OnError));
    }

    void OnCheckAvailableSideJobs(BackendEvent.CheckAvailableSideJobs e)
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            e.OnComplete(result.VirtualCurrency[SIDE_JOB]);
        }, Failed(e.OnError));
    }

    void OnGetAvailableStamina(BackendEvent.GetAvailableStamina e)
    {
        TimeTokenBackend.GetTimeTokenInfo(STAMINA, data =>
        {
            // Stored before OnComplete, so the caller reads the new token from this field.
            stamina = data;
            Call(e.OnComplete);
        }, Failed(e.OnError));
    }

    void OnRewardProcess(BackendEvent.RewardProcess e)
    {
        CloudScript<Reward>("RewardProcess", null, reward =>
        {
            // Only a money reward is added to the cached cash; rewards in other currencies change
            // nothing here.
            if (reward.currency == MONEY)
            {
                GC.player.cash += reward.amount;
            }
            e.OnComplete(reward);
        }, e.OnError);
    }

    void OnStaminaBonusReward(BackendEvent.StaminaBonusReward e)
    {
        CloudScript<TimeTokenBackend.ReturnData>("StaminaBonusReward", null, data =>
        {
            stamina = data;
            e.OnComplete(data);
        }, e.OnError);
    }

    void OnResetCurrency(BackendEvent.ResetCurrency e)
    {
        CloudScript<CurrencyReturnData>("ResetCurrency", null, result =>
        {
            GC.player.cash = result.currency[MONEY];
            Call(e.OnComplete);
        }, e.OnError);
    }

    #endregion

    #region Leaderboard

    static LeaderboardItemData[] ToItems(List<PlayerLeaderboardEntry> entries)
    {
        // Copies each PlayFab entry into the game's own item type, keeping the leaderboard's
        // order.
        return entries.Select(entry => new LeaderboardItemData
        {
            PlayFabId = entry.PlayFabId,
            DisplayName = entry.DisplayName,
            Position = entry.Position,
            StatValue = entry.StatValue
        }).ToArray();
    }

    void OnGetLeaderboard(BackendEvent.GetLeaderboard e)
    {
        // Around the player, the leaderboard gives a window that holds the player's own rank;
        // otherwise it starts at the top, position 0.
        if (e.ArroundPlayer)
        {
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = e.LeaderboardName,
                MaxResultsCount = e.MaxResult
            }, result => e.OnComplete(ToItems(result.Leaderboard)), Failed(e.OnError));
        }
        else
        {
            PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
            {
                StatisticName = e.LeaderboardName,
                StartPosition = 0,
                MaxResultsCount = e.MaxResult
            }, result => e.OnComplete(ToItems(result.Leaderboard)), Failed(e.OnError));
        }
    }

    #endregion

    #region Career and fuel

    void OnPlayCareer(BackendEvent.PlayCareer e)
    {
        CloudScript<JsonDatabase.PlayCareerReturnData>("PlayCareer", new { cityPath = e.cityPath }, result => e.onComplete(result), e.onError);
    }

    void OnGetCareerSession(BackendEvent.GetCareerSession e)
    {
        CloudScript<JsonDatabase.CareerSession>("GetCareerSession", null, result => e.OnComplete(result), e.OnError);
    }

    void OnGetUserFuel(BackendEvent.GetUserFuel e)
    {
        CloudScript<FuelReturnData>("GetUserFuel", null, result => e.OnComplete(result.fuel), e.OnError);
    }

    void OnResetUserFuel(BackendEvent.ResetUserFuel e)
    {
        CloudScript<FuelReturnData>("ResetUserFuel", null, result => e.OnComplete(result.fuel), e.OnError);
    }

    /// <summary>
    /// The back end answers the money left after the purchase; it becomes the player's cash.
    /// </summary>
    void OnBuyFuel(GameplayEvent.BuyFuel e)
    {
        CloudScript<JsonDatabase.BuyFuelReturnData>("BuyFuel", new
        {
            fuelId = e.FuelID,
            currentFuel = e.CurrentFuel,
            fuelNeeded = e.FuelNeeded,
            useMoney = e.UseMoney
        },
        result =>
        {
            // Cash is replaced only on success, but the result is answered either way, so the
            // caller has to check success.
            if (result.success)
            {
                GC.player.cash = result.currentMoney;
            }
            e.OnComplete(result);
        }, e.OnError);
    }

    /// <summary>
    /// Sends each trip that carried passengers with its route. The caller adds the amount paid to
    /// the player's cash; a refused payment answers -1.
    /// </summary>
    void OnFarePayment(GameplayEvent.FarePayment e)
    {
        // Trips with no passengers are dropped. Example: A to B with 5 passengers and B to C with
        // 0 send only the A to B trip, with passengers 5.
        var trips = e.TripRecords.Where(pair => pair.Value > 0).Select(pair => new
        {
            source = pair.Key.sourceCity,
            destination = pair.Key.destinationCity,
            route = pair.Key.routePassed,
            passengers = pair.Value
        }).ToArray();

        CloudScript<FarePaymentReturnData>("FarePayment", new
        {
            token = e.CareerToken,
            bonusTaken = e.BonusTaken,
            trips = trips
        }, result => e.OnComplete(result.success ? result.amount : -1), e.OnError);
    }

    /// <summary>
    /// The caller takes the exchange's price from the player's cash when it went through.
    /// </summary>
    void OnMoneyExchangeEmptyFuel(GameplayEvent.MoneyExchangeEmptyFuel e)
    {
        CloudScript<ExchangeReturnData>("ExchangeEmptyFuel", null, result => e.OnComplete(result.success), e.OnError);
    }

    void PayMultiplayer(string functionName, Action<TransactionResult> onComplete, Action onError)
    {
        // Three outcomes: a result code, where Success also replaces cash; a failed script,
        // answered as TransactionResult.Error through onComplete; and a failed call, sent to
        // onError.
        CloudScript<TransactionReturnData>(functionName, null, result =>
        {
            if (result.result == TransactionResult.Success)
            {
                GC.player.cash = result.currentMoney;
            }
            onComplete(result.result);
        }, onError, () => onComplete(TransactionResult.Error));
    }

    void OnPlayMultiplayerConvoy(GameplayEvent.PlayMultiplayerConvoy e)
    {
        PayMultiplayer("PlayMultiplayerConvoy", e.OnComplete, e.OnError);
    }

    void OnPlayMultiplayerLodger(GameplayEvent.PlayMultiplayerLodger e)
    {
        PayMultiplayer("PlayMultiplayerLodger", e.OnComplete, e.OnError);
    }

    #endregion

    #region Shop

    void OnPurchasedAccessoryFetch(BackendEvent.OnPurchasedAccessoryFetch e)
    {
        PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest(), result => e.onComplete(result.Data), Failed(e.onError));
    }

    void OnLoadStoreItems(BackendEvent.LoadStoreItems e)
    {
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest
        {
            CatalogVersion = e.CatalogVersion,
            StoreId = e.StoreId
        }, result => e.OnComplete(result.Store), error =>
        {
            Debug.LogError("Backend: " + error.GenerateErrorReport());
            // OnError receives the PlayFabError here, while OnLoadCatalogItems below passes only
            // the error message.
            e.OnError(error);
        });
    }

    void OnLoadCatalogItems(BackendEvent.LoadCatalogItems e)
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest
        {
            CatalogVersion = e.CatalogVersion
        }, result => e.OnComplete(result.Catalog), error =>
        {
            Debug.LogError("Backend: " + error.GenerateErrorReport());
            e.OnError(error.ErrorMessage);
        });
    }

    /// <summary>
    /// The bought items join the player's inventory and a money price leaves the player's cash.
    /// </summary>
    void OnPurchaseItem(BackendEvent.PurchaseItem e)
    {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
        {
            ItemId = e.Item.ItemId,
            CatalogVersion = e.Item.CatalogVersion,
            StoreId = e.Item.StoreId,
            VirtualCurrency = e.Item.VirtualCurrency,
            Price = e.Item.Price
        },
        result =>
        {
            // The cache is updated from the purchase result instead of being reloaded. Only a
            // money price is taken off the cached cash, by the price sent in the request.
            GC.player.inventory.AddRange(result.Items);
            if (e.Item.VirtualCurrency == MONEY)
            {
                GC.player.cash -= e.Item.Price;
            }
            e.OnComplete(result);
        },
        error =>
        {
            Debug.LogError("Backend: " + error.GenerateErrorReport());
            e.OnError(error);
        });
    }

    void OnSetPlayerBus(BackendEvent.SetPlayerBus e)
    {
        // Only the bus key is written and the PLAYER_DATA JSON is left as it is. Because
        // LoadPlayerData lets this key win, the next load picks this bus.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> { { SELECTED_BUS, e.BusId } }
        }, result => Call(e.OnComplete), Failed(e.OnError));
    }

    #endregion
}
