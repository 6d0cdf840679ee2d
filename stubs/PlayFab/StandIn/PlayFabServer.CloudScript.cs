// Stands in for the game's PlayFab CloudScript (server functions, not rebuilt): fuel, fares, the fuel
// exchange, career sessions, multiplayer fees, rewards, time tokens and account reset/removal, each computed
// from the title data of ServerData.json (Fuels, Fares, Transactions, Rewards, Career ...) and the account.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public partial class PlayFabServer
    {
        /// <summary>
        /// ExecuteCloudScript looks the function name up in the static table and turns
        /// FunctionParameter into a JObject. It then calls the entry with the caller's account, so
        /// an unknown player still fails as an API error. Inside a function, a refusal or a bad or
        /// missing argument only sets result.Error, and the call itself succeeds, as a script
        /// exception does on the service. Fuel, the career session and the reward streak are kept
        /// as strings in the account's InternalData. The state file is rewritten after a call on a
        /// kept account and after DeleteUser.
        /// </summary>
        const string Money = "RP";
        const string FuelKey = "Fuel";
        const string CareerKey = "CareerSession";

        class CareerSettings
        {
            public string StaminaCurrency;
            public int StaminaCost;
            public int PassengersMin;
            public int PassengersMax;
        }

        public ExecuteCloudScriptResult ExecuteCloudScript(string playFabId, ExecuteCloudScriptRequest request)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            Func<PlayFabServer, Account, JObject, object> function;
            if (request.FunctionName == null || !functions.TryGetValue(request.FunctionName, out function))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" };
                return result;
            }
            Account account = Get(playFabId);
            JObject args = request.FunctionParameter == null ? new JObject()
                : request.FunctionParameter as JObject ?? JObject.FromObject(request.FunctionParameter);
            try
            {
                object value = function(this, account, args);
                result.FunctionResult = value == null ? null : JToken.FromObject(value);
            }
            catch (Exception e) when (e is PlayFabApiException || e is FormatException || e is ArgumentException || e is InvalidCastException || e is JsonException)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message };
            }
            if (Kept.Accounts.Contains(account) || request.FunctionName == "DeleteUser") Save();
            return result;
        }

        static readonly Dictionary<string, Func<PlayFabServer, Account, JObject, object>> functions = new Dictionary<string, Func<PlayFabServer, Account, JObject, object>>
        {
            { "GetUserFuel", (s, a, p) => s.GetUserFuel(a) },
            { "ResetUserFuel", (s, a, p) => s.ResetUserFuel(a) },
            { "BuyFuel", (s, a, p) => s.BuyFuel(a, (string)p["fuelId"], (float)p["currentFuel"], (float)p["fuelNeeded"], (bool)p["useMoney"]) },
            { "ExchangeEmptyFuel", (s, a, p) => s.ExchangeEmptyFuel(a) },
            { "FarePayment", (s, a, p) => s.FarePayment(a, (string)p["token"], (bool)p["bonusTaken"], (JArray)p["trips"]) },
            { "PlayCareer", (s, a, p) => s.PlayCareer(a, p["cityPath"].ToObject<string[]>()) },
            { "GetCareerSession", (s, a, p) => s.GetCareerSession(a) },
            { "PlayMultiplayerConvoy", (s, a, p) => s.PayTransaction(a, "MultiplayerConvoy") },
            { "PlayMultiplayerLodger", (s, a, p) => s.PayTransaction(a, "MultiplayerLodger") },
            { "RewardProcess", (s, a, p) => s.RewardProcess(a) },
            { "StaminaBonusReward", (s, a, p) => s.StaminaBonusReward(a) },
            { "GetTimeToken", (s, a, p) => s.TimeToken(a, (string)p["id"]) },
            { "ResetCurrency", (s, a, p) => s.ResetCurrency(a) },
            { "DeleteUser", (s, a, p) => { s.Kept.Accounts.Remove(a); return new { success = true }; } }
        };

        // ---- fuel -------------------------------------------------------------------------------------

        float StoredFuel(Account a)
        {
            string value;
            return a.InternalData.TryGetValue(FuelKey, out value) ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : TitleData<float>("FuelReset");
        }

        void StoreFuel(Account a, float fuel)
        {
            a.InternalData[FuelKey] = fuel.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        object GetUserFuel(Account a)
        {
            return new { fuel = StoredFuel(a) };
        }

        object ResetUserFuel(Account a)
        {
            float fuel = TitleData<float>("FuelReset");
            StoreFuel(a, fuel);
            return new { fuel };
        }

        /// <summary>
        /// Adds fuelNeeded litres to currentFuel; paid with money at the fuel's price per litre (rounded to
        /// whole money), or free when it is an ad's reward. Not enough money: no fuel, success false.
        /// </summary>
        object BuyFuel(Account a, string fuelId, float currentFuel, float fuelNeeded, bool useMoney)
        {
            JToken fuelRow = TitleData<JObject>("Fuels")["fuels"].FirstOrDefault(f => (string)f["id"] == fuelId);
            if (fuelRow == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Unknown fuel " + fuelId);
            if (fuelNeeded < 0) throw Fail(PlayFabErrorCode.InvalidParams, "fuelNeeded must not be negative");
            int price = useMoney ? (int)Math.Round((float)fuelRow["price"] * fuelNeeded) : 0;
            int money = Balance(a, Money);
            if (money < price)
            {
                return new { success = false, currentFuel, currentMoney = money };
            }
            money = AddCurrency(a, Money, -price);
            float fuel = currentFuel + fuelNeeded;
            StoreFuel(a, fuel);
            return new { success = true, currentFuel = fuel, currentMoney = money };
        }

        int TransactionValue(string name)
        {
            JToken row = TitleData<JObject>("Transactions")["transaction"].FirstOrDefault(t => (string)t["Name"] == name);
            if (row == null) throw Fail(PlayFabErrorCode.InvalidParams, "Unknown transaction " + name);
            return (int)row["Value"];
        }

        /// <summary>The tank ran empty: the exchange's price buys the reset amount of fuel.</summary>
        object ExchangeEmptyFuel(Account a)
        {
            int price = TransactionValue("ExchangeEmptyFuel");
            int money = Balance(a, Money);
            if (money < price)
            {
                return new { success = false, currentFuel = StoredFuel(a), currentMoney = money };
            }
            money = AddCurrency(a, Money, -price);
            float fuel = TitleData<float>("FuelReset");
            StoreFuel(a, fuel);
            return new { success = true, currentFuel = fuel, currentMoney = money };
        }

        /// <summary>A multiplayer fee: Success and the money left, or OutOfMoney.</summary>
        object PayTransaction(Account a, string name)
        {
            int price = TransactionValue(name);
            int money = Balance(a, Money);
            if (money < price)
            {
                return new { result = "OutOfMoney", currentMoney = money };
            }
            return new { result = "Success", currentMoney = AddCurrency(a, Money, -price) };
        }

        // ---- career ---------------------------------------------------------------------------------------

        /// <summary>
        /// Starts a career run along cityPath (destination first): costs stamina; for every two cities of the
        /// path, passengers from the later city to the earlier one, a random amount within the title's range.
        /// </summary>
        object PlayCareer(Account a, string[] cityPath)
        {
            var settings = TitleData<CareerSettings>("Career");
            if (cityPath == null || cityPath.Length < 2) throw Fail(PlayFabErrorCode.InvalidParams, "cityPath needs two cities");
            if (Balance(a, settings.StaminaCurrency) < settings.StaminaCost)
            {
                return new { success = false, careerSession = (object)null };
            }
            AddCurrency(a, settings.StaminaCurrency, -settings.StaminaCost);
            var passengers = new JArray();
            for (int i = cityPath.Length - 1; i > 0; i--)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    int amount = random.Next(settings.PassengersMin, settings.PassengersMax + 1);
                    passengers.Add(new JObject
                    {
                        ["source"] = cityPath[i],
                        ["destination"] = cityPath[j],
                        ["amount"] = amount,
                        ["currentAmount"] = amount
                    });
                }
            }
            var session = new JObject
            {
                ["token"] = Guid.NewGuid().ToString("N"),
                ["passenger"] = passengers,
                ["cityPath"] = new JArray(cityPath)
            };
            a.InternalData[CareerKey] = session.ToString(Formatting.None);
            return new { success = true, careerSession = session };
        }

        object GetCareerSession(Account a)
        {
            string value;
            if (!a.InternalData.TryGetValue(CareerKey, out value)) throw Fail(PlayFabErrorCode.InvalidParams, "No career session");
            return JObject.Parse(value);
        }

        /// <summary>The fare of one passenger along a route: the sum of the fares between each two cities that follow each other.</summary>
        int RouteFare(JArray fares, string[] route)
        {
            int total = 0;
            for (int i = route.Length - 1; i > 0; i--)
            {
                string from = route[i], to = route[i - 1];
                JToken fare = fares.FirstOrDefault(f => ((string)f["sourceCity"] == from && (string)f["destinationCity"] == to)
                    || ((string)f["sourceCity"] == to && (string)f["destinationCity"] == from));
                if (fare != null) total += (int)fare["price"];
            }
            return total;
        }

        /// <summary>
        /// Pays the passengers of a stop: for each trip its passengers times the route's fare, times the bonus
        /// multiplier when the bonus was taken. Refused (-1) without the running career session's token.
        /// </summary>
        object FarePayment(Account a, string token, bool bonusTaken, JArray trips)
        {
            string value;
            if (token == null || !a.InternalData.TryGetValue(CareerKey, out value) || (string)JObject.Parse(value)["token"] != token)
            {
                return new { success = false, amount = -1, currentMoney = Balance(a, Money) };
            }
            JArray fares = (JArray)TitleData<JObject>("Fares")["fares"];
            int amount = 0, passengers = 0;
            foreach (JToken trip in trips ?? new JArray())
            {
                int count = (int)trip["passengers"];
                amount += count * RouteFare(fares, trip["route"].ToObject<string[]>());
                passengers += count;
            }
            if (bonusTaken) amount *= TitleData<int>("FareBonusMultiplier");
            int money = AddCurrency(a, Money, amount);
            AddStatistic(a, "Income", amount);
            AddStatistic(a, "Passengers", passengers);
            return new { success = true, amount, currentMoney = money };
        }

        // ---- rewards and time tokens -----------------------------------------------------------------------

        /// <summary>
        /// The daily reward: once a day; the day of a streak of daily visits picks the reward (the last one
        /// repeats), a missed day starts the streak again.
        /// </summary>
        object RewardProcess(Account a)
        {
            JArray rewards = (JArray)TitleData<JObject>("Rewards")["rewards"];
            DateTime today = Now().Date;
            string last, streakText;
            int streak = 0;
            if (a.InternalData.TryGetValue("LastReward", out last))
            {
                DateTime lastDay = DateTime.Parse(last, System.Globalization.CultureInfo.InvariantCulture).Date;
                if (lastDay == today) throw Fail(PlayFabErrorCode.InvalidParams, "The reward of today was already taken");
                if (lastDay == today.AddDays(-1) && a.InternalData.TryGetValue("RewardStreak", out streakText)) streak = int.Parse(streakText);
            }
            streak++;
            JToken reward = rewards.FirstOrDefault(r => (int)r["day"] == streak) ?? rewards.OrderBy(r => (int)r["day"]).Last();
            AddCurrency(a, (string)reward["currency"], (int)reward["amount"]);
            a.InternalData["LastReward"] = today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            a.InternalData["RewardStreak"] = streak.ToString();
            return reward;
        }

        object TimeToken(Account a, string id)
        {
            if (string.IsNullOrEmpty(id) || !Seed.Currencies.Any(c => c.Code == id && c.RechargeSeconds > 0))
            {
                return new { CurrentValue = 0, RechargeMax = 0, SecondsToRecharge = 0, RechargeTime = Now(), Error = "Unknown time token " + id };
            }
            VirtualCurrencyRechargeTime recharge = RechargeTime(a, id);
            return new
            {
                CurrentValue = Balance(a, id),
                RechargeMax = recharge.RechargeMax,
                SecondsToRecharge = recharge.SecondsToRecharge,
                RechargeTime = recharge.RechargeTime,
                Error = (string)null
            };
        }

        /// <summary>The stamina bonus (an ad's reward): the title's bonus amount of stamina, then the token's state.</summary>
        object StaminaBonusReward(Account a)
        {
            var settings = TitleData<CareerSettings>("Career");
            AddCurrency(a, settings.StaminaCurrency, TitleData<int>("StaminaBonus"));
            return TimeToken(a, settings.StaminaCurrency);
        }

        /// <summary>Every currency back to its starting value.</summary>
        object ResetCurrency(Account a)
        {
            foreach (CurrencyDefinition c in Seed.Currencies)
            {
                a.Currency[c.Code] = c.Initial;
                a.RechargeFrom[c.Code] = Now();
            }
            return new { currency = new Dictionary<string, int>(a.Currency) };
        }
    }
}
