/*
 * Groups backend request messages, each a GameEvent subclass that only stores its inputs and the
 * callbacks for success and failure. Nothing here performs any work: each constructor assigns
 * public fields, and whatever handles the event reads them and decides when to invoke which
 * callback. The success result type varies by request, from no argument to strings, PlayFab
 * models, shop items and career data. The error callback varies too: no argument, a PlayFabError
 * or a string, so a handler must match each event's own signature.
 */
using System;
using System.Collections.Generic;
using BusSimulator.Backend.Client.Account;
using BusSimulator.Core;
using BusSimulator.Shop;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The outer class has no members of its own and serves only to group the nested event types under
/// one name.
/// </summary>
public class BackendEvent
{
    /// <summary>
    /// Carries the keys to fetch and a success callback typed to receive a list of strings; OnError
    /// takes no argument, so no failure detail is passed back through it.
    /// </summary>
    public class LoadTitleData : GameEvent
    {
        public List<string> Keys;
        public Action<List<string>> OnComplete;
        public Action OnError;

        public LoadTitleData(List<string> Keys, Action<List<string>> OnComplete, Action OnError)
        {
            this.Keys = Keys;
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    /// <summary>
    /// Both flags travel with the request unchanged; the success callback receives a
    /// LoginResultCode rather than a bare completion signal.
    /// </summary>
    public class DeviceIDLogin : GameEvent
    {
        public bool CreateAccount;
        public bool LoadData;
        public Action<LoginResultCode> OnComplete;
        public Action OnError;

        public DeviceIDLogin(bool CreateAccount, bool LoadData, Action<LoginResultCode> OnComplete, Action OnError)
        {
            this.CreateAccount = CreateAccount;
            this.LoadData = LoadData;
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    /// <summary>
    /// The only event here with no callbacks; it carries a single flag copied from the lower-case
    /// constructor parameter.
    /// </summary>
    public class StartOfflineMode : GameEvent
    {
        public bool HasAccount;

        public StartOfflineMode(bool hasAccount)
        {
            this.HasAccount = hasAccount;
        }
    }
    
    public class FacebookLogin : GameEvent
    {
        public bool CreateAccount;
        public bool LoadFBProfile;
        public bool LinkDeviceID;
        public bool LoadData;
        public bool LoadTempName;

        public Action<LoginResultCode> OnComplete;
        public Action OnError;

        /// <summary>
        /// Parameter order differs from field order: loadTempName comes first here although its
        /// field is declared last, so positional callers must pass it first.
        /// </summary>
        public FacebookLogin(bool loadTempName,  bool CreateAccount, bool LoadFBProfile, bool LinkDeviceID, bool LoadData,
            Action<LoginResultCode> OnComplete, Action OnError)
        {
            LoadTempName = loadTempName;
            this.CreateAccount = CreateAccount;
            this.LoadFBProfile = LoadFBProfile;
            this.LinkDeviceID = LinkDeviceID;
            this.LoadData = LoadData;
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }
    
    /// <summary>
    /// Carries no data and no callbacks, so raising the event is the whole message.
    /// </summary>
    public class FetchFBProfileEvent : GameEvent
    {
        public FetchFBProfileEvent()
        {
        }
    }

    /// <summary>
    /// Unlike FacebookLogin, its success callback takes no LoginResultCode, and it has no
    /// LinkDeviceID or LoadTempName flag.
    /// </summary>
    public class LoginPlayfabWithFacebook : GameEvent
    {
        public bool CreateAccount;
        public bool LoadFBProfile;
        public bool LoadData;

        public Action OnComplete;
        public Action OnError;

        public LoginPlayfabWithFacebook(bool CreateAccount, bool LoadFBProfile, bool LoadData, Action OnComplete, Action OnError)
        {
            this.CreateAccount = CreateAccount;
            this.LoadFBProfile = LoadFBProfile;
            this.LoadData = LoadData;

            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class LinkDeviceID : GameEvent
    {
        public bool ForceLink;

        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// ForceLink is stored as given, and both callbacks are required parameters here.
        /// </summary>
        public LinkDeviceID(bool ForceLink, Action OnComplete, Action OnError)
        {
            this.ForceLink = ForceLink;

            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    /// <summary>
    /// Holds only the two callbacks; no device value travels with the request.
    /// </summary>
    public class UnlinkDeviceID : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        public UnlinkDeviceID(Action OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class LinkFacebookAccount : GameEvent
    {
        public bool Login;
        public bool LoadFBProfile;
        public bool ForceLink;
        public bool LoadData;

        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// Assignments run in a different order from the parameters, LoadData before ForceLink, but
        /// each field takes the parameter of the same name, so the order has no effect.
        /// </summary>
        public LinkFacebookAccount(bool Login, bool LoadFBProfile, bool ForceLink, bool LoadData, Action OnComplete,
            Action OnError)
        {
            this.Login = Login;
            this.LoadFBProfile = LoadFBProfile;
            this.LoadData = LoadData;
            this.ForceLink = ForceLink;

            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class UnlinkFacebookAccount : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        public UnlinkFacebookAccount(Action OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    /// <summary>
    /// Carries the Player value to save along with the callbacks; the other save events in this
    /// class take only callbacks or a name.
    /// </summary>
    public class SavePlayerData : GameEvent
    {
        public Player PlayerData;

        public Action OnComplete;
        public Action OnError;

        public SavePlayerData(Player PlayerData, Action OnComplete, Action OnError)
        {
            this.PlayerData = PlayerData;

            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class LoadPlayerData : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        public LoadPlayerData(Action OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class SaveFacebookData : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// Both callbacks default to null, so an event raised with no arguments reaches its handler
        /// with neither callback set.
        /// </summary>
        public SaveFacebookData(Action OnComplete = null, Action OnError = null)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class DeleteFacebookData : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// Same null defaults as SaveFacebookData, so either callback may be absent.
        /// </summary>
        public DeleteFacebookData(Action OnComplete = null, Action OnError = null)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class LoadUserInfo : GameEvent
    {
        /// <summary>
        /// Success delivers PlayFab's UserAccountInfo model directly instead of a game type.
        /// </summary>
        public Action<UserAccountInfo> OnComplete;
        public Action OnError;

        public LoadUserInfo(Action<UserAccountInfo> OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class SavePlayerName : GameEvent
    {
        public string Name;

        public Action OnComplete;
        public Action<PlayFabError> OnError;

        /// <summary>
        /// Only OnError is optional here, and it receives the PlayFabError, so a caller can see why
        /// the save failed.
        /// </summary>
        public SavePlayerName(string Name, Action OnComplete, Action<PlayFabError> OnError = null)
        {
            this.Name = Name;

            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class DeleteThisUser : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        public DeleteThisUser(Action OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class CheckCurrentPlayerNoFBThenDelete : GameEvent
    {
        /// <summary>
        /// The check's outcome comes back as a bool argument to the success callback rather than as
        /// a separate event.
        /// </summary>
        public Action<bool> OnComplete;
        public Action OnError;

        public CheckCurrentPlayerNoFBThenDelete(Action<bool> OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class LoadCurrency : GameEvent
    {
        /// <summary>
        /// Named OnSuccess, not OnComplete as in the other events; it receives an int array.
        /// </summary>
        public Action<int[]> OnSuccess;
        public Action OnError;

        public LoadCurrency(Action<int[]> OnSuccess, Action OnError)
        {
            this.OnSuccess = OnSuccess;
            this.OnError = OnError;
        }
    }

    public class CheckAvailableSideJobs : GameEvent
    {
        public Action<int> OnComplete;
        public Action OnError;

        /// <summary>
        /// OnError defaults to null; success delivers a single int.
        /// </summary>
        public CheckAvailableSideJobs(Action<int> OnComplete, Action OnError = null)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class GetAvailableStamina : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// OnError is optional, and success passes no value, so the result must be read from
        /// somewhere else once OnComplete runs.
        /// </summary>
        public GetAvailableStamina(Action onComplete, Action onError = null)
        {
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    public class RewardProcess : GameEvent
    {
        public Action<Reward> OnComplete;
        public Action OnError;

        public RewardProcess(Action<Reward> OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class StaminaBonusReward : GameEvent
    {
        /// <summary>
        /// Success delivers the ReturnData type nested in TimeTokenBackend.
        /// </summary>
        public Action<TimeTokenBackend.ReturnData> OnComplete;
        public Action OnError;

        public StaminaBonusReward(Action<TimeTokenBackend.ReturnData> onComplete, Action onError)
        {
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class ResetCurrency : GameEvent
    {
        public Action OnComplete;
        public Action OnError;

        public ResetCurrency(Action OnComplete, Action OnError)
        {
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class GetLeaderboard : GameEvent
    {
        public bool ArroundPlayer;
        public string LeaderboardName;
        public int MaxResult;

        public Action<LeaderboardItemData[]> OnComplete;
        public Action OnError;

        /// <summary>
        /// The three query values are stored as given; nothing here checks maxResult, so zero or
        /// negative values reach the handler unchanged.
        /// </summary>
        public GetLeaderboard(bool arroundPlayer, string leaderboardName, int maxResult,
            Action<LeaderboardItemData[]> OnComplete, Action OnError)
        {
            this.ArroundPlayer = arroundPlayer;
            this.LeaderboardName = leaderboardName;
            this.MaxResult = maxResult;
            this.OnComplete = OnComplete;
            this.OnError = OnError;
        }
    }

    public class PlayCareer : GameEvent
    {
        /// <summary>
        /// Fields in this event, and in OnPurchasedAccessoryFetch, use lower-case names, unlike
        /// most events here.
        /// </summary>
        public string[] cityPath;

        /// <summary>
        /// Success delivers JsonDatabase.PlayCareerReturnData, defined in JsonDatabase.cs.
        /// </summary>
        public Action<JsonDatabase.PlayCareerReturnData> onComplete;
        public Action onError;

        public PlayCareer(string[] cityPath, Action<JsonDatabase.PlayCareerReturnData> onComplete, Action onError)
        {
            this.cityPath = cityPath;
            this.onComplete = onComplete;
            this.onError = onError;
        }
    }
    
    public class GetCareerSession : GameEvent
    {
        /// <summary>
        /// Success delivers a JsonDatabase.CareerSession, the same type carried inside
        /// PlayCareerReturnData.
        /// </summary>
        public Action<JsonDatabase.CareerSession> OnComplete;
        public Action OnError;

        public GetCareerSession(Action<JsonDatabase.CareerSession> onComplete, Action onError)
        {
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class GetUserFuel : GameEvent
    {
        /// <summary>
        /// Success delivers the fuel amount as a float; ResetUserFuel below uses the same callback
        /// shape.
        /// </summary>
        public Action<float> OnComplete;
        public Action OnError;

        public GetUserFuel(Action<float> onComplete, Action onError)
        {
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class ResetUserFuel : GameEvent
    {
        public Action<float> OnComplete;
        public Action OnError;

        public ResetUserFuel(Action<float> onComplete, Action onError)
        {
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class OnPurchasedAccessoryFetch : GameEvent
    {
        /// <summary>
        /// Success delivers the raw PlayFab user data records keyed by string.
        /// </summary>
        public Action<Dictionary<string, UserDataRecord>> onComplete;
        public Action onError;

        public OnPurchasedAccessoryFetch(Action<Dictionary<string, UserDataRecord>> onComplete, Action onError)
        {
            this.onComplete = onComplete;
            this.onError = onError;
        }
    }

    public class LoadStoreItems : GameEvent
    {
        public string CatalogVersion;
        public string StoreId;
        public Action<List<StoreItem>> OnComplete;
        /// <summary>
        /// Failure delivers the PlayFabError itself, as for PurchaseItem.
        /// </summary>
        public Action<PlayFabError> OnError;

        public LoadStoreItems(string catalogVersion, string storeId, Action<List<StoreItem>> onComplete,
            Action<PlayFabError> onError)
        {
            this.CatalogVersion = catalogVersion;
            this.StoreId = storeId;
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class LoadCatalogItems : GameEvent
    {
        public string CatalogVersion;
        public Action<List<CatalogItem>> OnComplete;
        /// <summary>
        /// Here failure arrives as a string rather than a PlayFabError.
        /// </summary>
        public Action<string> OnError;

        public LoadCatalogItems(string catalogVersion, Action<List<CatalogItem>> onComplete, Action<string> onError)
        {
            this.CatalogVersion = catalogVersion;
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class PurchaseItem : GameEvent
    {
        /// <summary>
        /// The item to buy is a PurchaseModel; success delivers PlayFab's PurchaseItemResult.
        /// </summary>
        public PurchaseModel Item;
        public Action<PurchaseItemResult> OnComplete;
        public Action<PlayFabError> OnError;

        public PurchaseItem(PurchaseModel item, Action<PurchaseItemResult> onComplete, Action<PlayFabError> onError)
        {
            this.Item = item;
            this.OnComplete = onComplete;
            this.OnError = onError;
        }
    }

    public class SetPlayerBus : GameEvent
    {
        public string BusId;
        public Action OnComplete;
        public Action OnError;

        /// <summary>
        /// The bus is identified by its string id; no result value is passed on success.
        /// </summary>
        public SetPlayerBus(string busId, Action onComplete, Action onError)
        {
            BusId = busId;
            OnComplete = onComplete;
            OnError = onError;
        }
    }
}
