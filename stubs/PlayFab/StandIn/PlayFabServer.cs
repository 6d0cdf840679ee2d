// Stands in for the PlayFab service (the game's back end, not rebuilt): a plain in-process server behind
// PlayFabClientAPI. Accounts by device id or Facebook id, user data, virtual currency with recharge,
// inventory, catalog and store, title data and statistics, seeded from PlayFab/ServerData.json; the cloud
// functions are in PlayFabServer.CloudScript.cs. Accounts are kept in a state file between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    /// <summary>A refused call: the error the client's error callback gets.</summary>
    public class PlayFabApiException : Exception
    {
        /// <summary>
        /// PlayFabClientAPI reaches the server through Instance, which builds one server for each
        /// state file path. Building it reads the seed from ServerData.json, loads the kept
        /// accounts from the state file and adds each seed account whose id is not there yet. Most
        /// calls find their account with Get, change Kept and then call Save, which rewrites the
        /// whole state file. Each refusal is a PlayFabApiException that the client side turns into
        /// an error callback. Every Balance read first brings a recharging currency up to date
        /// through Recharge.
        /// </summary>
        public readonly PlayFabErrorCode Code;

        public PlayFabApiException(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    public partial class PlayFabServer
    {
        // ---- seed data (ServerData.json) ----------------------------------------------------------

        public class CurrencyDefinition
        {
            public string Code;
            public int Initial;
            public int RechargeMax;
            public int RechargeSeconds;
        }

        public class NewPlayerDefinition
        {
            public string CatalogVersion;
            public List<string> Inventory = new List<string>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        public class SeedAccount
        {
            public string PlayFabId;
            public string DisplayName;
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        public class SeedData
        {
            public List<CurrencyDefinition> Currencies = new List<CurrencyDefinition>();
            public Dictionary<string, List<CatalogItem>> Catalogs = new Dictionary<string, List<CatalogItem>>();
            public Dictionary<string, Dictionary<string, List<StoreItem>>> Stores = new Dictionary<string, Dictionary<string, List<StoreItem>>>();
            public NewPlayerDefinition NewPlayer = new NewPlayerDefinition();
            public Dictionary<string, JToken> TitleData = new Dictionary<string, JToken>();
            public List<SeedAccount> Accounts = new List<SeedAccount>();
        }

        // ---- kept state (the state file) ------------------------------------------------------------

        public class Account
        {
            public string PlayFabId;
            public DateTime Created;
            public DateTime? LastLogin;
            public string DisplayName;
            public string AndroidDeviceId;
            public string FacebookId;
            public string FacebookName;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, string> InternalData = new Dictionary<string, string>();
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
            public Dictionary<string, DateTime> RechargeFrom = new Dictionary<string, DateTime>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        public class State
        {
            public int NextId = 1;
            public List<Account> Accounts = new List<Account>();
        }

        // ---- the running server ---------------------------------------------------------------------

        static PlayFabServer current;

        /// <summary>The server's clock (UTC); tests may move it.</summary>
        public static Func<DateTime> Now = () => DateTime.UtcNow;

        public readonly SeedData Seed;
        public readonly State Kept;
        readonly string statePath;
        // Seeded from the engine's random numbers: a fresh engine (the tests) draws the same amounts.
        readonly Random random = new Random(UnityEngine.Random.Range(0, int.MaxValue));

        PlayFabServer(string dataPath, string statePath)
        {
            this.statePath = statePath;
            Seed = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(dataPath));
            Kept = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
            foreach (SeedAccount seed in Seed.Accounts)
            {
                if (Kept.Accounts.Any(a => a.PlayFabId == seed.PlayFabId)) continue;
                Kept.Accounts.Add(new Account
                {
                    PlayFabId = seed.PlayFabId,
                    DisplayName = seed.DisplayName,
                    Created = Now(),
                    Statistics = new Dictionary<string, int>(seed.Statistics)
                });
            }
        }

        static string StatePath()
        {
            return PlayFabSettings.ServerStatePath ?? Path.Combine(UnityEngine.Application.persistentDataPath, "ServerState.json");
        }

        /// <summary>The server for the current settings; a new state file path starts another server.</summary>
        public static PlayFabServer Instance
        {
            get
            {
                string path = StatePath();
                if (current == null || current.statePath != path)
                {
                    current = new PlayFabServer(PlayFabSettings.ServerDataPath, path);
                }
                return current;
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(statePath)));
            File.WriteAllText(statePath, JsonConvert.SerializeObject(Kept, Formatting.Indented));
        }

        static PlayFabApiException Fail(PlayFabErrorCode code, string message)
        {
            return new PlayFabApiException(code, message);
        }

        public Account Get(string playFabId)
        {
            Account account = Kept.Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
            if (account == null) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            return account;
        }

        // ---- accounts -----------------------------------------------------------------------------------

        Account Create()
        {
            var account = new Account
            {
                PlayFabId = (0x5A000000 + Kept.NextId++).ToString("X8"),
                Created = Now()
            };
            foreach (CurrencyDefinition c in Seed.Currencies)
            {
                account.Currency[c.Code] = c.Initial;
                account.RechargeFrom[c.Code] = Now();
            }
            foreach (string itemId in Seed.NewPlayer.Inventory)
            {
                account.Inventory.Add(NewInstance(Catalog(Seed.NewPlayer.CatalogVersion).First(i => i.ItemId == itemId), "Grant", 0));
            }
            foreach (var pair in Seed.NewPlayer.Data)
            {
                account.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = Now(), Permission = UserDataPermission.Private };
            }
            Kept.Accounts.Add(account);
            return account;
        }

        LoginResult Login(Account account, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            DateTime? last = account.LastLogin;
            account.LastLogin = Now();
            Save();
            var result = new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N"),
                NewlyCreated = created,
                LastLoginTime = last
            };
            if (info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload();
                if (info.GetUserAccountInfo) result.InfoResultPayload.AccountInfo = AccountInfo(account);
                if (info.GetUserData) result.InfoResultPayload.UserData = Records(account.Data, info.UserDataKeys);
                if (info.GetUserInventory) result.InfoResultPayload.UserInventory = Inventory(account);
                if (info.GetUserVirtualCurrency || info.GetUserInventory)
                {
                    var inventory = GetUserInventory(account.PlayFabId);
                    result.InfoResultPayload.UserVirtualCurrency = inventory.VirtualCurrency;
                    result.InfoResultPayload.UserVirtualCurrencyRechargeTimes = inventory.VirtualCurrencyRechargeTimes;
                }
                if (info.GetTitleData) result.InfoResultPayload.TitleData = GetTitleData(info.TitleDataKeys).Data;
            }
            return result;
        }

        public LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
        {
            if (string.IsNullOrEmpty(request.AndroidDeviceId)) throw Fail(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
            Account account = Kept.Accounts.FirstOrDefault(a => a.AndroidDeviceId == request.AndroidDeviceId);
            bool created = false;
            if (account == null)
            {
                if (request.CreateAccount != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                account = Create();
                account.AndroidDeviceId = request.AndroidDeviceId;
                created = true;
            }
            return Login(account, created, request.InfoRequestParameters);
        }

        public LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
        {
            var user = Facebook.Unity.FB.VerifyAccessToken(request.AccessToken);
            if (user == null) throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            Account account = Kept.Accounts.FirstOrDefault(a => a.FacebookId == user.Value.id);
            bool created = false;
            if (account == null)
            {
                if (request.CreateAccount != true) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                account = Create();
                account.FacebookId = user.Value.id;
                created = true;
            }
            account.FacebookName = user.Value.name;
            return Login(account, created, request.InfoRequestParameters);
        }

        public void LinkAndroidDeviceID(string playFabId, LinkAndroidDeviceIDRequest request)
        {
            Account account = Get(playFabId);
            Account other = Kept.Accounts.FirstOrDefault(a => a.AndroidDeviceId == request.AndroidDeviceId && a != account);
            if (other != null)
            {
                if (request.ForceLink != true) throw Fail(PlayFabErrorCode.LinkedDeviceAlreadyClaimed, "This device is already linked to another account");
                other.AndroidDeviceId = null;
            }
            account.AndroidDeviceId = request.AndroidDeviceId;
            Save();
        }

        public void UnlinkAndroidDeviceID(string playFabId, UnlinkAndroidDeviceIDRequest request)
        {
            Account account = Get(playFabId);
            if (account.AndroidDeviceId == null || (request.AndroidDeviceId != null && account.AndroidDeviceId != request.AndroidDeviceId))
                throw Fail(PlayFabErrorCode.AccountNotLinked, "No such device is linked to this account");
            account.AndroidDeviceId = null;
            Save();
        }

        public void LinkFacebookAccount(string playFabId, LinkFacebookAccountRequest request)
        {
            Account account = Get(playFabId);
            var user = Facebook.Unity.FB.VerifyAccessToken(request.AccessToken);
            if (user == null) throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            if (account.FacebookId != null && account.FacebookId != user.Value.id)
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another Facebook user");
            Account other = Kept.Accounts.FirstOrDefault(a => a.FacebookId == user.Value.id && a != account);
            if (other != null)
            {
                if (request.ForceLink != true) throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook user is already linked to another account");
                other.FacebookId = null;
                other.FacebookName = null;
            }
            account.FacebookId = user.Value.id;
            account.FacebookName = user.Value.name;
            Save();
        }

        public void UnlinkFacebookAccount(string playFabId)
        {
            Account account = Get(playFabId);
            if (account.FacebookId == null) throw Fail(PlayFabErrorCode.AccountNotLinked, "No Facebook user is linked to this account");
            account.FacebookId = null;
            account.FacebookName = null;
            Save();
        }

        UserAccountInfo AccountInfo(Account account)
        {
            return new UserAccountInfo
            {
                PlayFabId = account.PlayFabId,
                Created = account.Created,
                TitleInfo = new UserTitleInfo
                {
                    DisplayName = account.DisplayName,
                    Created = account.Created,
                    FirstLogin = account.Created,
                    LastLogin = account.LastLogin,
                    isBanned = false
                },
                FacebookInfo = account.FacebookId == null ? null : new UserFacebookInfo { FacebookId = account.FacebookId, FullName = account.FacebookName },
                AndroidDeviceInfo = account.AndroidDeviceId == null ? null : new UserAndroidDeviceInfo { AndroidDeviceId = account.AndroidDeviceId }
            };
        }

        public GetAccountInfoResult GetAccountInfo(string playFabId, GetAccountInfoRequest request)
        {
            return new GetAccountInfoResult { AccountInfo = AccountInfo(Get(request.PlayFabId ?? playFabId)) };
        }

        public UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(string playFabId, UpdateUserTitleDisplayNameRequest request)
        {
            Account account = Get(playFabId);
            string name = request.DisplayName;
            if (name == null || name.Length < 3 || name.Length > 25)
                throw Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be between 3 and 25 characters");
            if (Kept.Accounts.Any(a => a != account && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
            account.DisplayName = name;
            Save();
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        // ---- data -----------------------------------------------------------------------------------------

        static Dictionary<string, UserDataRecord> Records(Dictionary<string, UserDataRecord> data, List<string> keys)
        {
            return data.Where(p => keys == null || keys.Count == 0 || keys.Contains(p.Key))
                .ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value.Value, LastUpdated = p.Value.LastUpdated, Permission = p.Value.Permission });
        }

        public GetUserDataResult GetUserData(string playFabId, GetUserDataRequest request)
        {
            // When request.PlayFabId names another player, this returns all of that player's
            // records whatever their Permission; the service gives only the public ones then.
            return new GetUserDataResult { Data = Records(Get(request.PlayFabId ?? playFabId).Data, request.Keys) };
        }

        public GetUserDataResult GetUserReadOnlyData(string playFabId, GetUserDataRequest request)
        {
            return new GetUserDataResult { Data = Records(Get(request.PlayFabId ?? playFabId).ReadOnlyData, request.Keys) };
        }

        public UpdateUserDataResult UpdateUserData(string playFabId, UpdateUserDataRequest request)
        {
            Account account = Get(playFabId);
            if (request.Data != null)
            {
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null) account.Data.Remove(pair.Key);
                    else account.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = Now(), Permission = request.Permission ?? UserDataPermission.Private };
                }
            }
            if (request.KeysToRemove != null)
            {
                foreach (string key in request.KeysToRemove) account.Data.Remove(key);
            }
            Save();
            return new UpdateUserDataResult();
        }

        public GetTitleDataResult GetTitleData(List<string> keys)
        {
            return new GetTitleDataResult
            {
                Data = Seed.TitleData.Where(p => keys == null || keys.Count == 0 || keys.Contains(p.Key))
                    .ToDictionary(p => p.Key, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))
            };
        }

        /// <summary>A title data entry read as a type (the cloud functions' tables).</summary>
        public T TitleData<T>(string key)
        {
            JToken value;
            if (!Seed.TitleData.TryGetValue(key, out value)) throw Fail(PlayFabErrorCode.InvalidParams, "Title data " + key + " is missing");
            return value.ToObject<T>();
        }

        // ---- virtual currency ---------------------------------------------------------------------------

        /// <summary>Adds what has recharged since the currency's last stamp, up to its maximum.</summary>
        void Recharge(Account account, CurrencyDefinition c)
        {
            if (c.RechargeSeconds <= 0) return;
            int value;
            account.Currency.TryGetValue(c.Code, out value);
            DateTime from;
            if (!account.RechargeFrom.TryGetValue(c.Code, out from)) from = Now();
            if (value >= c.RechargeMax)
            {
                account.RechargeFrom[c.Code] = Now();
                return;
            }
            // The service sets recharge as a rate per day. Here each whole RechargeSeconds since
            // the stamp adds one unit. For example, 250 s at 60 s a unit adds 4 units and moves
            // the stamp on by 240 s, unless the maximum is reached, which stamps now.
            long units = (long)((Now() - from).TotalSeconds / c.RechargeSeconds);
            if (units > 0)
            {
                value = (int)Math.Min(c.RechargeMax, value + units);
                from = value >= c.RechargeMax ? Now() : from.AddSeconds(units * c.RechargeSeconds);
            }
            account.Currency[c.Code] = value;
            account.RechargeFrom[c.Code] = from;
        }

        CurrencyDefinition Currency(string code)
        {
            CurrencyDefinition c = Seed.Currencies.FirstOrDefault(x => x.Code == code);
            if (c == null) throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "Unknown virtual currency " + code);
            return c;
        }

        public int Balance(Account account, string code)
        {
            Recharge(account, Currency(code));
            return account.Currency[code];
        }

        /// <summary>Adds amount (negative: subtracts); the balance after it. A balance never goes below 0.</summary>
        public int AddCurrency(Account account, string code, int amount)
        {
            int before = Balance(account, code);
            if (before + amount < 0) throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            CurrencyDefinition c = Currency(code);
            if (c.RechargeSeconds > 0 && before >= c.RechargeMax && before + amount < c.RechargeMax)
            {
                account.RechargeFrom[code] = Now();
            }
            account.Currency[code] = before + amount;
            return before + amount;
        }

        public VirtualCurrencyRechargeTime RechargeTime(Account account, string code)
        {
            CurrencyDefinition c = Currency(code);
            if (c.RechargeSeconds <= 0) return null;
            int value = Balance(account, code);
            int seconds = value >= c.RechargeMax ? 0 : c.RechargeSeconds - (int)(Now() - account.RechargeFrom[code]).TotalSeconds;
            return new VirtualCurrencyRechargeTime
            {
                RechargeMax = c.RechargeMax,
                SecondsToRecharge = seconds,
                RechargeTime = Now().AddSeconds(seconds)
            };
        }

        static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance
            {
                ItemId = i.ItemId,
                ItemInstanceId = i.ItemInstanceId,
                ItemClass = i.ItemClass,
                CatalogVersion = i.CatalogVersion,
                DisplayName = i.DisplayName,
                PurchaseDate = i.PurchaseDate,
                UnitCurrency = i.UnitCurrency,
                UnitPrice = i.UnitPrice,
                RemainingUses = i.RemainingUses,
                CustomData = i.CustomData == null ? null : new Dictionary<string, string>(i.CustomData)
            };
        }

        List<ItemInstance> Inventory(Account account)
        {
            return account.Inventory.Select(Copy).ToList();
        }

        public GetUserInventoryResult GetUserInventory(string playFabId)
        {
            Account account = Get(playFabId);
            var result = new GetUserInventoryResult
            {
                Inventory = Inventory(account),
                VirtualCurrency = new Dictionary<string, int>(),
                VirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>()
            };
            foreach (CurrencyDefinition c in Seed.Currencies)
            {
                result.VirtualCurrency[c.Code] = Balance(account, c.Code);
                VirtualCurrencyRechargeTime recharge = RechargeTime(account, c.Code);
                if (recharge != null) result.VirtualCurrencyRechargeTimes[c.Code] = recharge;
            }
            Save();
            return result;
        }

        // ---- catalog, store, purchase ------------------------------------------------------------------------

        List<CatalogItem> Catalog(string version)
        {
            List<CatalogItem> catalog;
            if (!Seed.Catalogs.TryGetValue(version ?? string.Empty, out catalog)) throw Fail(PlayFabErrorCode.CatalogNotFound, "Catalog not found");
            return catalog;
        }

        public GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            return new GetCatalogItemsResult
            {
                Catalog = Catalog(request.CatalogVersion).Select(i => new CatalogItem
                {
                    ItemId = i.ItemId,
                    ItemClass = i.ItemClass,
                    CatalogVersion = request.CatalogVersion,
                    DisplayName = i.DisplayName,
                    Description = i.Description,
                    VirtualCurrencyPrices = i.VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(i.VirtualCurrencyPrices),
                    Tags = i.Tags == null ? null : new List<string>(i.Tags),
                    CustomData = i.CustomData,
                    IsStackable = i.IsStackable
                }).ToList()
            };
        }

        List<StoreItem> Store(string version, string storeId)
        {
            Dictionary<string, List<StoreItem>> stores;
            List<StoreItem> store;
            if (!Seed.Stores.TryGetValue(version ?? string.Empty, out stores) || !stores.TryGetValue(storeId ?? string.Empty, out store))
                throw Fail(PlayFabErrorCode.StoreNotFound, "Store not found");
            return store;
        }

        public GetStoreItemsResult GetStoreItems(GetStoreItemsRequest request)
        {
            return new GetStoreItemsResult
            {
                CatalogVersion = request.CatalogVersion,
                StoreId = request.StoreId,
                Store = Store(request.CatalogVersion, request.StoreId).Select(i => new StoreItem
                {
                    ItemId = i.ItemId,
                    VirtualCurrencyPrices = i.VirtualCurrencyPrices == null ? null : new Dictionary<string, uint>(i.VirtualCurrencyPrices),
                    DisplayPosition = i.DisplayPosition,
                    CustomData = i.CustomData
                }).ToList()
            };
        }

        ItemInstance NewInstance(CatalogItem item, string currency, uint price)
        {
            return new ItemInstance
            {
                ItemId = item.ItemId,
                ItemInstanceId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
                ItemClass = item.ItemClass,
                CatalogVersion = Seed.NewPlayer.CatalogVersion,
                DisplayName = item.DisplayName,
                PurchaseDate = Now(),
                UnitCurrency = currency,
                UnitPrice = price
            };
        }

        /// <summary>The price is the store's (or else the catalog's) price in that currency; the caller must state it.</summary>
        public PurchaseItemResult PurchaseItem(string playFabId, PurchaseItemRequest request)
        {
            Account account = Get(playFabId);
            CatalogItem item = Catalog(request.CatalogVersion).FirstOrDefault(i => i.ItemId == request.ItemId);
            if (item == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found");
            Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
            if (request.StoreId != null)
            {
                StoreItem storeItem = Store(request.CatalogVersion, request.StoreId).FirstOrDefault(i => i.ItemId == request.ItemId);
                if (storeItem == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found in store");
                prices = storeItem.VirtualCurrencyPrices;
            }
            uint price;
            if (prices == null || request.VirtualCurrency == null || !prices.TryGetValue(request.VirtualCurrency, out price))
                throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item cannot be bought with this currency");
            // The service has no sell-back through PurchaseItem. Here a negative price, down to
            // minus the listed price, removes the first owned instance of the item and adds that
            // many units. For example, a price of 500 with Price -300 refunds 300.
            if (request.Price < 0 && -request.Price <= price)
            {
                // A negative price sells an owned item back (the garage's refund) for that amount.
                ItemInstance owned = account.Inventory.FirstOrDefault(i => i.ItemId == request.ItemId);
                if (owned == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item not owned");
                account.Inventory.Remove(owned);
                AddCurrency(account, request.VirtualCurrency, -request.Price);
                Save();
                return new PurchaseItemResult { Items = new List<ItemInstance>() };
            }
            if (price != request.Price) throw Fail(PlayFabErrorCode.WrongPrice, "Wrong price");
            AddCurrency(account, request.VirtualCurrency, -(int)price);
            ItemInstance instance = NewInstance(item, request.VirtualCurrency, price);
            instance.CatalogVersion = request.CatalogVersion;
            account.Inventory.Add(instance);
            Save();
            return new PurchaseItemResult { Items = new List<ItemInstance> { Copy(instance) } };
        }

        // ---- statistics, leaderboards ----------------------------------------------------------------------

        public void AddStatistic(Account account, string name, int amount)
        {
            int value;
            account.Statistics.TryGetValue(name, out value);
            account.Statistics[name] = value + amount;
        }

        List<PlayerLeaderboardEntry> Ranking(string statistic)
        {
            return Kept.Accounts.Where(a => a.Statistics.ContainsKey(statistic))
                .OrderByDescending(a => a.Statistics[statistic]).ThenBy(a => a.Created)
                .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, Position = i, StatValue = a.Statistics[statistic] })
                .ToList();
        }

        public GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
        {
            int max = request.MaxResultsCount ?? 10;
            return new GetLeaderboardResult { Leaderboard = Ranking(request.StatisticName).Skip(request.StartPosition).Take(max).ToList() };
        }

        /// <summary>The entries around the player, the player in the middle; a player without a value ranks last with 0.</summary>
        public GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(string playFabId, GetLeaderboardAroundPlayerRequest request)
        {
            Account account = Get(request.PlayFabId ?? playFabId);
            List<PlayerLeaderboardEntry> ranking = Ranking(request.StatisticName);
            if (!ranking.Any(e => e.PlayFabId == account.PlayFabId))
            {
                ranking.Add(new PlayerLeaderboardEntry { PlayFabId = account.PlayFabId, DisplayName = account.DisplayName, Position = ranking.Count, StatValue = 0 });
            }
            int max = request.MaxResultsCount ?? 10;
            int at = ranking.FindIndex(e => e.PlayFabId == account.PlayFabId);
            int start = Math.Max(0, Math.Min(at - max / 2, ranking.Count - max));
            return new GetLeaderboardAroundPlayerResult { Leaderboard = ranking.Skip(start).Take(max).ToList() };
        }
    }
}
