/*
 * Unity component that holds data arrays and turns selected ones into JSON text. Each Convert
 * method wraps one array in its matching holder class and stores the result of
 * JsonWrapper.SerializeObject in JsonData, replacing the previous contents, so only the last
 * conversion is kept. The nested classes fall into three groups: holders for those arrays,
 * save-state classes built on GameplayData with Reset methods, and result shapes such as those the
 * career events in BackendEvent deliver.
 */
using System.Collections.Generic;
using BusSimulator.Backend.Client.Account;
using BusSimulator.Core;
using BusSimulator.Shop;
using PlayFab.Json;
using UnityEngine;

public class JsonDatabase : MonoBehaviour
{
    [System.Serializable]
    public class FuelData
    {
        public Fuel[] fuels;

        /// <summary>
        /// The default constructor sets an empty array, so code reading fuels on a new holder finds
        /// zero items instead of null; the other constructor stores the given array as is, null
        /// included. The other holders below follow the same pattern.
        /// </summary>
        public FuelData()
        {
            this.fuels = new Fuel[]{};
        }
        
        public FuelData(Fuel[] fuels)
        {
            this.fuels = fuels;
        }
    }
    /// <summary>
    /// Base class for the save-state classes; their Reset methods assign these two values to
    /// numeric fields that hold no value yet. They are static fields rather than constants, so
    /// changing either at run time affects every later Reset.
    /// </summary>
    public class GameplayData
    {
        public static int EMPTY_INT = -99;
        public static float EMPTY_FLOAT = -99;
    }
    
    [System.Serializable]
    public class GameplayRoute : GameplayData
    {
        public string sourceCity;
        public string destinationCity;
        public int trackIndex;
        public string[] enterGate;
        public string[] exitGate;
        public List<string> visitedStations;

        /// <summary>
        /// Calling Reset here makes a new route start in exactly the same state as a reset one.
        /// </summary>
        public GameplayRoute()
        {
            this.Reset();
        }
        
        /// <summary>
        /// Strings become empty, trackIndex becomes EMPTY_INT and the gate arrays become null; a
        /// new station list replaces the old one instead of clearing it, so a list obtained earlier
        /// keeps its contents.
        /// </summary>
        public void Reset()
        {
            this.sourceCity = string.Empty;
            this.destinationCity = string.Empty;
            this.trackIndex = EMPTY_INT;
            this.enterGate = null;
            this.exitGate = null;
            this.visitedStations = new List<string>();
        }

        public void VisitStation(string s)
        {
            this.visitedStations.Add(s);
        }

        /// <summary>
        /// Only the argument is trimmed, and stored names are compared as added: after
        /// VisitStation("A "), IsStationVisited("A ") looks for "A" and returns false. A null
        /// argument throws from Trim.
        /// </summary>
        public bool IsStationVisited(string s)
        {
            if (this.visitedStations.Contains(s.Trim()))
            {
                return true;
            }
            return false;
        }
    }


    [System.Serializable]
    public class GameplayState : GameplayData
    {
        public Vector3 worldPosition;
        public Vector3 worldEulerAngles;
        public float cycleTime;
        public float travelDur;
        public float avgSpeed;
        public float maxSpeed;
        
        // Respawn point
        public Vector3 restorePosition;
        public Vector3 restoreEulerAngles;

        public float fullDayDelta;

        public GameplayState()
        {
            this.Reset();
        }

        /// <summary>
        /// Vectors go to zero and every float goes to EMPTY_FLOAT; a zero vector cannot be told
        /// apart from a real position at the world origin, so only the floats carry an empty
        /// marker.
        /// </summary>
        public void Reset()
        {
            this.worldPosition = Vector3.zero;
            this.worldEulerAngles = Vector3.zero;
            this.cycleTime = EMPTY_FLOAT;
            travelDur = EMPTY_FLOAT;
            avgSpeed = EMPTY_FLOAT;
            maxSpeed = EMPTY_FLOAT;
            restorePosition = Vector3.zero;
            restoreEulerAngles = Vector3.zero;
            fullDayDelta = EMPTY_FLOAT;
        }
    }

    [System.Serializable]
    public class RainData : GameplayData
    {
        public BUSSIDRain.State targetState;
        public BUSSIDRain.State currentState;
        public float timeToRain;
        public float timeToChange;
        public float rainDuration;
        public bool isStorm;
        public float timeToLightning;

        public RainData()
        {
            this.Reset();
        }

        /// <summary>
        /// Both rain states go to Stop, the storm flag goes off, and every timer goes to
        /// EMPTY_FLOAT.
        /// </summary>
        public void Reset()
        {
            this.targetState = BUSSIDRain.State.Stop;
            this.currentState = BUSSIDRain.State.Stop;
            this.timeToRain = EMPTY_FLOAT;
            this.timeToChange = EMPTY_FLOAT;
            this.rainDuration = EMPTY_FLOAT;
            this.isStorm = false;
            this.timeToLightning = EMPTY_FLOAT;
        }
    }
    
    
    [System.Serializable]
    public class PassengerData : GameplayData
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these collections already exist
        /// when the constructor's Reset call clears them.
        /// </summary>
        public List<PassengerState> passengerStates = new List<PassengerState>();
        public List<PassengerSpawnerState> passengerSpawnerStates = new List<PassengerSpawnerState>();
        public Dictionary<string, string> passengerDroppedPerCity = new Dictionary<string, string>();
        public List<string> visitedCityTerminals = new List<string>();
        public PassengerDestination[] passengerDestination;
        public string careerToken;
        
        public PassengerData()
        {
            this.Reset();
        }
        
        /// <summary>
        /// Clears the four collections in place but leaves passengerDestination and careerToken as
        /// they were, so a reset keeps the current token and destination array.
        /// </summary>
        public void Reset()
        {
            this.visitedCityTerminals.Clear();
            this.passengerStates.Clear();
            this.passengerSpawnerStates.Clear();
            this.passengerDroppedPerCity.Clear();
        }
    }
    
    [System.Serializable]
    public class PassengerState : GameplayData
    {
        public string passengerName;
        public string sourceCity;
        public string destinationCity;
        
        public PassengerState()
        {
            this.Reset();
        }

        public void Reset()
        {
            this.passengerName = string.Empty;
            this.sourceCity = string.Empty;
            this.destinationCity = string.Empty;
        }
    }
    
    [System.Serializable]
    public class PassengerSpawnerState : GameplayData
    {
        public string trackID;
        public List<PassengerSpawnerInfo> spawnerInfo = new List<PassengerSpawnerInfo>();

        public PassengerSpawnerState()
        {
            this.Reset();
        }

        /// <summary>
        /// spawnerInfo is cleared in place, so any other holder of that list sees it emptied;
        /// GameplayRoute instead swaps in a new list.
        /// </summary>
        public void Reset()
        {
            this.trackID = string.Empty;
            this.spawnerInfo.Clear();
        }
    }

    [System.Serializable]
    public class RewardData
    {
        public Reward[] rewards;

        public RewardData()
        {
            this.rewards = new Reward[] { };
        }

        public RewardData(Reward[] rewards)
        {
            this.rewards = rewards;
        }
    }

    [System.Serializable]
    public class ReportInfos
    {
        public ReportReason[] reportReasons;
        public string secretKey;
    }

    [System.Serializable]
    public class TransactionData
    {
        public Transaction[] transaction;
        
        public TransactionData()
        {
            this.transaction = new Transaction[] { };
        }
        
        public TransactionData(Transaction[] transaction)
        {
            this.transaction = transaction;
        }
    }

    [System.Serializable]
    public class SDKData
    {
        public SDK[] SDK;
        
        public SDKData()
        {
            this.SDK = new SDK[] { };
        }

        public SDKData(SDK[] sdk)
        {
            this.SDK = sdk;
        }
    }
    
    [System.Serializable]
    public class ExternalLinkData
    {
        public ExternalLink[] Links;

        public ExternalLinkData()
        {
            this.Links = new ExternalLink[] { };
        }
        
        public ExternalLinkData(ExternalLink[] links)
        {
            this.Links = links;
        }
    }

    public class BuyFuelReturnData
    {
        public bool success;
        public float currentFuel;
        public int currentMoney;
    }

    /// <summary>
    /// Result shape of BackendEvent.PlayCareer; careerSession pairs a token with passenger
    /// destinations.
    /// </summary>
    public class PlayCareerReturnData
    {
        public bool success;
        public CareerSession careerSession;

    }

    public class CareerSession
    {
        public string token;
        public PassengerDestination[] passenger;
    }
    
    /// <summary>
    /// amount and currentAmount sit side by side; nothing here keeps currentAmount within amount.
    /// </summary>
    public class PassengerDestination
    {
        public string source;
        public string destination;
        public int amount;
        public int currentAmount;
    }

    public class BuyAccessoriesReturnData
    {
        public bool success;
        public int currentMoney;
    }
    
    /// <summary>
    /// rewardData, transactions, sdks and externalLinks each feed one Convert method below.
    /// </summary>
    public Reward[] rewardData;
    public Transaction[] transactions;
    public SDK[] sdks;
    public ExternalLink[] externalLinks;
    public Fare[] fares;

    public Database Source;
    /// <summary>
    /// Holds the output of the most recent Convert call; each call overwrites it.
    /// </summary>
    public string JsonData;

    /// <summary>
    /// Serializes the RewardData holder rather than the bare array; a null rewardData goes through
    /// the one-argument constructor unchanged and is not replaced with an empty array.
    /// </summary>
    public void ConvertRewardToJson(bool PrettyPrint)
    {
        RewardData data = new RewardData(rewardData);
        JsonData = JsonWrapper.SerializeObject(data);
    }

    public void ConvertTransactionDataToJson(bool PrettyPrint)
    {
        // Same wrap-then-serialize steps as ConvertRewardToJson, using transactions.
        TransactionData data = new TransactionData(transactions);
        JsonData = JsonWrapper.SerializeObject(data);
    }

    public void ConvertSDKDataToJson(bool PrettyPrint)
    {
        // Same steps again for sdks, wrapped in SDKData.
        SDKData data = new SDKData(sdks);
        JsonData = JsonWrapper.SerializeObject(data);
    }

    public void ConvertLinkDataToJson(bool PrettyPrint)
    {
        // Same steps for externalLinks, wrapped in ExternalLinkData, with the output again
        // overwriting JsonData.
        ExternalLinkData data = new ExternalLinkData(externalLinks);
        JsonData = JsonWrapper.SerializeObject(data);
    }
}
