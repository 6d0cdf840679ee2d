/*
 * Defines the gameplay events as nested GameEvent subclasses whose constructors only copy their
 * arguments into public fields. EventManager dispatches on the exact runtime type, so each nested
 * class is its own channel, and a listener registered for GameEvent or for a sibling class never
 * receives it. Request events carry their OnComplete and OnError delegates to whichever listener
 * handles them. When no listener is registered, TriggerEvent returns at once and neither callback
 * runs.
 */
using System;
using System.Collections.Generic;
using BusSimulator;
using BusSimulator.Core;
using BusSimulator.CustomEVP;
using BusSimulator.Modules;
using BusSimulator.Vehicle;
using UnityEngine;

/// <summary>
/// Container for events of the running game: scene and player loading, passengers, fuel, camera
/// and traffic. Requests that reach the back end carry OnComplete and OnError callbacks, as in
/// BackendEvent.
/// </summary>
public class GameplayEvent
{
    public class SceneLoaded : GameEvent
    {
        public string sceneName;

        public SceneLoaded(string sceneName)
        {
            this.sceneName = sceneName;
        }
    }

    public class PlayerLoaded : GameEvent
    {
    }

    public class AllPlayerReady : GameEvent
    {
    }

    public class RouteSceneStartFadeOut : GameEvent
    {
    }

    public class RouteSceneEndFadeOut : GameEvent
    {
    }

    public class PlayerSpawnedOnPortal : GameEvent
    {
        /// <summary>
        /// Labels that place the spawn point: its portal, whether it has a gate, and the names of
        /// the track, cities, station and tolls around it, as plain strings.
        /// </summary>
        public class SpawnAreaProperties
        {
            public string PortalId;
            public bool HasGate;
            public string CurrentTrackLabel;
            public string CurrentCityLabel;
            public string PrevCityLabel;
            public string NextCityLabel;
            public string CurrentStationLabel;
            public string PrevTollLabel;
            public string NextTollLabel;
        }

        public SpawnAreaProperties spawnArea;

        public PlayerSpawnedOnPortal(SpawnAreaProperties spawnArea)
        {
            this.spawnArea = spawnArea;
        }
    }

    public class GameOver : GameEvent
    {
    }

    public class HUDChanged : GameEvent
    {
        public MachineController machine;

        public HUDChanged(MachineController machine)
        {
            this.machine = machine;
        }
    }

    /// <summary>
    /// True when the dim key is pressed, false when it is released.
    /// </summary>
    public class GiveDim : GameEvent
    {
        public bool isDim;

        public GiveDim(bool isDim)
        {
            this.isDim = isDim;
        }
    }

    public class VehicleCameraChanged : GameEvent
    {
        public BUSSIDVehicleCameraController.Mode mode;

        public VehicleCameraChanged(BUSSIDVehicleCameraController.Mode mode)
        {
            this.mode = mode;
        }
    }

    public class PassengerOnBoard : GameEvent
    {
        public PassengerAI passenger;
        public PassengerSpawner owner;

        public PassengerOnBoard(PassengerAI passenger, PassengerSpawner owner)
        {
            this.passenger = passenger;
            this.owner = owner;
        }
    }

    public class PickupArea : GameEvent
    {
        public GameObject triggerObject;

        public PickupArea(GameObject triggerObject)
        {
            this.triggerObject = triggerObject;
        }
    }

    /// <summary>
    /// Raised by DropAreaTrigger once each time the player's bus comes to rest inside a drop spot,
    /// and again only after the bus moves or leaves. triggerObject is that spot, whose position,
    /// rotation and parent the passenger controller uses; areaIndex is the index set on the spot.
    /// </summary>
    public class DropArea : GameEvent
    {
        public int areaIndex;
        public GameObject triggerObject;

        public DropArea(int areaIndex, GameObject triggerObject)
        {
            this.areaIndex = areaIndex;
            this.triggerObject = triggerObject;
        }
    }

    /// <summary>
    /// OnComplete receives the amount paid, or a negative value when the payment was refused.
    /// </summary>
    public class FarePayment : GameEvent
    {
        /// <summary>
        /// The dictionary is stored as given, not copied, so a change the raiser makes after
        /// raising is seen by any handler that keeps the event.
        /// </summary>
        public Dictionary<TripDetail, int> TripRecords;
        public bool BonusTaken;
        public string CareerToken;
        public Action<int> OnComplete;
        /// <summary>
        /// OnError takes no argument, so a handler can report only that the payment failed, not
        /// why.
        /// </summary>
        public Action OnError;

        public FarePayment(Dictionary<TripDetail, int> tripRecords, bool bonusTaken, string careerToken,
            Action<int> onComplete, Action onError)
        {
            TripRecords = tripRecords;
            BonusTaken = bonusTaken;
            CareerToken = careerToken;
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    /// <summary>
    /// Buys FuelNeeded of the fuel FuelID on top of CurrentFuel, paid with money when UseMoney is
    /// set (otherwise it is the reward of an ad).
    /// </summary>
    public class BuyFuel : GameEvent
    {
        public string FuelID;
        public float CurrentFuel;
        public float FuelNeeded;
        public bool UseMoney;
        public Action<JsonDatabase.BuyFuelReturnData> OnComplete;
        public Action OnError;

        public BuyFuel(string fuelID, float currentFuel, float fuelNeeded, bool useMoney,
            Action<JsonDatabase.BuyFuelReturnData> onComplete, Action onError)
        {
            FuelID = fuelID;
            CurrentFuel = currentFuel;
            FuelNeeded = fuelNeeded;
            UseMoney = useMoney;
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    public class FuelRunOut : GameEvent
    {
        /// <summary>
        /// Unlike FarePayment and BuyFuel, its OnComplete passes no value, so success is signalled
        /// but not measured.
        /// </summary>
        public Action OnComplete;
        public Action OnError;

        public FuelRunOut(Action onComplete, Action onError)
        {
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    /// <summary>
    /// OnComplete receives whether the exchange was paid.
    /// </summary>
    public class MoneyExchangeEmptyFuel : GameEvent
    {
        public Action<bool> OnComplete;
        public Action OnError;

        public MoneyExchangeEmptyFuel(Action<bool> onComplete, Action onError)
        {
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    public class PlayMultiplayerConvoy : GameEvent
    {
        /// <summary>
        /// The handler passes a TransactionResult to OnComplete, while OnError again carries
        /// nothing about the failure.
        /// </summary>
        public Action<TransactionResult> OnComplete;
        public Action OnError;

        public PlayMultiplayerConvoy(Action<TransactionResult> onComplete, Action onError)
        {
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    public class PlayMultiplayerLodger : GameEvent
    {
        public Action<TransactionResult> OnComplete;
        public Action OnError;

        public PlayMultiplayerLodger(Action<TransactionResult> onComplete, Action onError)
        {
            OnComplete = onComplete;
            OnError = onError;
        }
    }

    public class CarForceThrottle : GameEvent
    {
        /// <summary>
        /// ReleaseCarForceThrottle carries no value, so it can only end the forcing; a different
        /// throttle needs a new CarForceThrottle.
        /// </summary>
        public float forcedThrottle;

        public CarForceThrottle(float forcedThrottle)
        {
            this.forcedThrottle = forcedThrottle;
        }
    }

    public class ReleaseCarForceThrottle : GameEvent
    {
    }

    public class TSTrafficSpawnerInitialized : GameEvent
    {
        /// <summary>
        /// The object that holds the traffic cars, handed to listeners once the spawner is set up.
        /// </summary>
        public GameObject TrafficCarsContainer;

        public TSTrafficSpawnerInitialized(GameObject trafficCarsContainer)
        {
            TrafficCarsContainer = trafficCarsContainer;
        }
    }

    public class ToggleBuildings : GameEvent
    {
    }

    public class ToggleITS : GameEvent
    {
    }
}
