/*
 * Tracks the passengers riding one bus on a trip across the cities of the shortest path from the
 * scene's source city to its destination city. Awake rebuilds the bus state from the last saved
 * passenger data and subscribes to boarding, pickup-area and drop-area events. Pickup and drop
 * areas both run one guarded sequence: fade out, lock input and move the bus onto the trigger,
 * fade in, then run the one-shot handler queued on FadeInComplete. At a drop area the passengers
 * for the current city are queued to step out and fares are summed. An income popup then lets the
 * player take the payment or watch a rewarded ad for a bonus multiplier before the payment request
 * is sent. Init must receive the bus before these events arrive, since the sequences use its door,
 * input and vehicle components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BusSimulator.CustomEVP;
using BusSimulator.Core;
using BusSimulator.Vehicle;
using BusSimulator.Modules;
using Tapdaq;

public class PassengerController : MonoBehaviour
{
	public GameObject targetBus;
	public GameObject frontBusDoor; // the pivot point of bus door
	public GameObject frontBusStairs; // the pivot point of bus stairs
	public GameObject rearBusDoor; // the pivot point of bus door
	public GameObject rearBusStairs; // the pivot point of bus stairs
	
	/// <summary>
	/// Every passenger aboard; passengers dropped at a terminal stay here until their payment
	/// callback reports a result of zero or more.
	/// </summary>
	public  List<PassengerAI> passengerOnBus = new List<PassengerAI>();
	/// <summary>
	/// Passengers queued at the current drop area, taken out of passengerOnBus and out of this list
	/// together once payment succeeds.
	/// </summary>
	private List<PassengerAI> passengerToRemove = new List<PassengerAI>();
	/// <summary>
	/// Order in which passengers step out; DropPassengerOnQueueCoroutine empties it once the
	/// animated quota is used up.
	/// </summary>
	public Queue<PassengerAI> dropOffQueue = new Queue<PassengerAI>();
	public	List<string> cities = new List<string>(); // the cities that gonna passed, from storyMode trackProccess. this list would be passed to RoadTrip class and then to spawner
	/// <summary>
	/// One empty GameObject per city in cities except the last, keyed by city name;
	/// IsDestinationArea uses these keys to decide where income is shown.
	/// </summary>
	public Dictionary<string, GameObject> containers = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by a track ID built from the track index and scene name; each list holds, per spawner,
	/// the destinations of passengers not yet picked up.
	/// </summary>
	public Dictionary<string, List<PassengerSpawnerInfo>> passengerSpawnerState = new Dictionary<string, List<PassengerSpawnerInfo>>();
	/// <summary>
	/// Cities whose drop payment has succeeded.
	/// </summary>
	public List<string> visitedCityTerminals = new List<string>();
	/// <summary>
	/// City name to a "passengers|fare" string, written once per city in the payment callback and
	/// split on '|' by GatherStatisticsInfo.
	/// </summary>
	public Dictionary<string, string> passengerDroppedInfo = new Dictionary<string, string>();

	private GameController _gc;
	private MachineController _machine;
	private EVP.VehicleController _vehicleCon;
	private int passengerToleranceRate = 20; // the bigger this rate, the lesser passenger that the player gonna lost if the passenger has no bus on the terminal
	private int maximumPassengerDroppedAnim = 10; // the number of passenger that will be trying to drop off on destined stop. it would be animateFadeIn

	public RoadTripInfo tripInfo; // contain all the cities that supposed to be visited on this trip artv, start from the first destination
	/// <summary>
	/// Handlers run after a fade-in; each handler removes itself when it runs, so it acts for a
	/// single sequence.
	/// </summary>
	private Action FadeInComplete;
	private bool careerCompleted = false;
	private int _totalPassenger;
	/// <summary>
	/// Set by OnPickupArea and OnDropArea and cleared only in ReturnToNormalState, so further area
	/// triggers are ignored until the bus is released.
	/// </summary>
	private bool eventInProgress = false; // variable that makes sure only one event that having bus door and fading involved
	/// <summary>
	/// Snapshot of the passengerLookup entries bound for the current city; the retry, accept and
	/// rewarded-ad paths all resend this same snapshot.
	/// </summary>
	private Dictionary<TripDetail, int> tripRecords;
	private int totalFare; // the final total fare on specific city
	private int totalPassengerToDrop; // the total passenger that will be dropped at specific city
	private bool bonusTaken = false; // whether or not the player taking bonus double cash.

	public int TotalPassenger { get => _totalPassenger;}

	/// <summary>
	/// Order matters here: cities feeds tripInfo and the containers, and saved passengers are
	/// parented to containers, so CreatePassengerContainer must come before LoadSavedPassengers.
	/// </summary>
	void Awake()
	{
		_gc = GameController.Instance;
		cities = _gc.database.worldMap.shortest_path(_gc.sceneController.SourceCity.Name, _gc.sceneController.DestinationCity.Name);
		tripInfo = new RoadTripInfo(cities.ToArray());
		// create local containers for each passenger. as index on cities do overlapping the current city, it has one lesser than the actual cities
		CreatePassengerContainer();
		AddListeners();
		// if the player are on the first trip, passengers distribution are from databasePassengerDropDistribution
		// else the passengers distribution are from their saved data
		SetTotalPassenger();

		LoadSavedPassengers();
		// passenger spawner full implementation
		LoadPassengerSpawnersState();
		LoadDroppedPassengers();
		LoadVisitedCityTerminals();
	}

	void LoadSavedPassengers()
	{
		List<JsonDatabase.PassengerState> savedPassengers = _gc.gameMode.LastPassengerData.passengerStates;
		for(int i = 0; i < savedPassengers.Count; i++)
		{
			// The prefab is loaded by its saved name, hidden, and parented to its destination's
			// container; a destination without a container makes the indexer throw.
			GameObject passenger = Instantiate(Resources.Load("Passenger/" + savedPassengers[i].passengerName)) as GameObject;
			PassengerAI passengerAI = passenger.GetComponent<PassengerAI>();
			passengerAI.SourceCity = savedPassengers[i].sourceCity;
			passengerAI.DestinationCity = savedPassengers[i].destinationCity;
			passengerAI.passController = this;
			passenger.name = savedPassengers[i].passengerName;
			passenger.SetActive(false);
			passenger.transform.SetParent(containers[passengerAI.DestinationCity].transform);
			passengerOnBus.Add(passengerAI);
			tripInfo.RecordPassengerData(passengerAI);
		}
	}

	void LoadPassengerSpawnersState()
	{
		List<JsonDatabase.PassengerSpawnerState> spawnerStates = _gc.gameMode.LastPassengerData.passengerSpawnerStates;
		for(int i = 0; i < spawnerStates.Count; i++)
		{
			JsonDatabase.PassengerSpawnerState spawnerState = spawnerStates[i];
			// Dictionary.Add throws if two saved states share a track ID.
			passengerSpawnerState.Add(spawnerState.trackID, spawnerState.spawnerInfo);
		}
	}

	void LoadDroppedPassengers()
	{
		foreach(KeyValuePair<string, string> pair in _gc.gameMode.LastPassengerData.passengerDroppedPerCity)
		{
			passengerDroppedInfo.Add(pair.Key, pair.Value);
		}
	}

	void LoadVisitedCityTerminals()
	{
		List<string> cityIds = _gc.gameMode.LastPassengerData.visitedCityTerminals;
		for(int i = 0; i < cityIds.Count; i++)
		{
			visitedCityTerminals.Add(cityIds[i]);
		}
	}

	void SetTotalPassenger()
	{
		for (int i = 0; i < GameController.Instance.gameMode.LastPassengerData.passengerDestination.Length; i++)
		{			
			// _totalPassenger starts at zero and is summed from the saved destination amounts, so
			// this runs only once, from Awake.
			_totalPassenger += GameController.Instance.gameMode.LastPassengerData.passengerDestination[i].amount;
		}
	}

	void CreatePassengerContainer()
	{
		// Stopping at Count-1 skips the last city; with an empty list the bound is -1 and no
		// container is made.
		for(int i = 0; i < cities.Count-1; i++)
		{
			GameObject container = new GameObject(cities[i]);
			container.transform.SetParent(transform);
			containers.Add(cities[i], container);
		}
	}

	void AddListeners()
	{
		EventManager.AddListener<GameplayEvent.PassengerOnBoard>(PassengerAboard);
		EventManager.AddListener<GameplayEvent.PickupArea>(OnPickupArea);
		EventManager.AddListener<GameplayEvent.DropArea>(OnDropArea);
	}

	public void Init(GameObject targetBus)
	{
		this.targetBus = targetBus;
		BUSSIDVehicleVisualEffects effects = targetBus.GetComponent<BUSSIDVehicleVisualEffects>();
		frontBusDoor = effects.frontDoorPoint;
		frontBusStairs = effects.frontStairPoint;
		rearBusDoor = effects.rearDoorPoint;
		rearBusStairs = effects.rearStairsPoint;
		_machine = targetBus.GetComponent<MachineController>();
		_vehicleCon = targetBus.GetComponent<EVP.VehicleController>();
	}

	private void PassengerAboard(GameplayEvent.PassengerOnBoard e)
	{
		passengerOnBus.Add(e.passenger);
		// The spawner loses the passenger before its saved state is updated, so the emptiness
		// check below sees the new count.
		e.owner.RemovePassengerFromList(e.passenger);
		// gather the data of passenger from the particular spawner to be added to active spawner state
		string trackID = _gc.sceneController.TrackIndex + _gc.sceneController.CurrentScene.Name;
		UpdateSpawnerState(trackID, e.owner, e.passenger);
		tripInfo.RecordPassengerData(e.passenger);
		// A pickup, at the terminal or at the roadside, ends once that spawner has no passengers left.
		if(e.owner.passengerList.Count<=0) // if empty, return
			ReturnToNormalState (); 
	}

	void UpdateSpawnerState(string trackID, PassengerSpawner spawner, PassengerAI passenger)
	{
		// With no entry for the track nothing changes; List.Remove drops only the first matching
		// destination, so one boarding removes one entry.
		if(passengerSpawnerState.TryGetValue(trackID, out List<PassengerSpawnerInfo> spawnerInfos)) // the key is exists
		{
			for(int i = 0; i < spawnerInfos.Count; i++)
			{
				if(spawnerInfos[i].name == spawner.name)
				{
					spawnerInfos[i].passengerDestinations.Remove(passenger.DestinationCity);
					break;
				}
			}
		}
	}

	public bool IsBusDoorOpen()
	{
		return _machine.doorStates == VehicleState.DOOR_OPEN;
	}

	public bool IsBusMoving()
	{
		// Speeds below 0.5 in velocity magnitude count as standing still.
		return _vehicleCon.cachedRigidbody.velocity.magnitude >= 0.5f;
	}

	void OnDropArea(GameplayEvent.DropArea e)
    {
		if(!eventInProgress)
		{
			eventInProgress = true;
			careerCompleted = false;

			// fade out
			// vehicle input and stop motor
			// determine the relocate position and relocate the bus
			// fade in
			// unlock all the input and open the door

			Dictionary<TripDetail, int> infoLookup = new Dictionary<TripDetail, int>();
			// Only trip entries whose destination is the current scene are billed here.
			foreach(KeyValuePair<TripDetail, int> pair in tripInfo.passengerLookup)
            {
				if (pair.Key.destinationCity == _gc.sceneController.CurrentScene.Name)                
					infoLookup.Add(pair.Key, pair.Value);
			}
			tripRecords = new Dictionary<TripDetail, int>(infoLookup); // the variable that pass to FarePayment request
			CalculateFares(tripRecords);
			// Dropped passengers are queued to step out and for removal here. They leave
			// passengerOnBus only after a payment callback with result >= 0, so a failed payment
			// keeps them aboard for the retry.
			for (int i = passengerOnBus.Count - 1; i >= 0; i--)
			{
				if(passengerOnBus[i].DestinationCity == _gc.sceneController.CurrentScene.Name)
				{
					// Reparenting under the trigger's parent takes the passenger out of its
					// container; the loop runs backwards, so the queue receives passengers in
					// reverse list order.
					passengerOnBus[i].transform.SetParent(e.triggerObject.transform.parent);
					passengerToRemove.Add(passengerOnBus[i]);
					dropOffQueue.Enqueue(passengerOnBus[i]);
				}
			}

			// DropOffSequence runs after the fade-in opens the bus and starts the step-out
			// animations.
			FadeInComplete += DropOffSequence;
			StartCoroutine(StartFadeOut(e.triggerObject));
		}
    }

	void CalculateFares(Dictionary<TripDetail, int> info)
	{
		int accumulateFare = 0;
		int passengerNumber = 0;

		foreach (KeyValuePair<TripDetail, int> pair in info)
		{
			// Entries with a zero count are skipped. For example, 3 passengers at fare 100 and 2
			// at fare 150 give totalFare 600 and totalPassengerToDrop 5.
			if (pair.Value > 0)
			{
				int fare = _gc.database.GetAccumulatedFare(pair.Key.routePassed, pair.Key.routePassed.Length - 1);
				// A fare of zero or less adds no money, but those passengers are still counted
				// below.
				if(fare > 0)
					accumulateFare += fare * pair.Value;

				passengerNumber += pair.Value;
			}
		}

		totalFare = accumulateFare;
		totalPassengerToDrop = passengerNumber;
	}

	private void OnPickupArea(GameplayEvent.PickupArea e)
	{
		if(!eventInProgress)
		{
			eventInProgress = true;
			/*
			* check if the bus door is open or not
			* true force open the bus door
			*/

			if(_machine.doorStates == VehicleState.DOOR_CLOSE)
			{
				FadeInComplete += PressDoorKey;
			}
			StartCoroutine(StartFadeOut(e.triggerObject));
		}
    }

	IEnumerator StartFadeOut(GameObject triggerObj)
	{
		// Waits until the previous fade object is destroyed by FadeInCompleteSequence, so two
		// fades never overlap.
		while (CameraFade.Instance.CameraFadeObj) 
			yield return null;

		CameraFade.Instance.CameraFadeAdd(null);
		// Fades to opaque with duration 3; the start callback locks the bus and the completion
		// lambda carries the trigger through to the relocation.
		CameraFade.Instance.CameraFadeTo(1, 3, FadeOutBeginSequence, () => FadeOutCompleteSequence(triggerObj), null);
	}

	void FadeOutBeginSequence()
	{
		/*
		 * disable passenger controller
		 * disable player operation
		 * stop the bus to prepare much easier position the bus on the correct terminal
		 */
		targetBus.GetComponent<BUSSIDVehicleStandardInput>().enabled = false;
		_vehicleCon.throttleInput = 0f;
		// Full handbrake holds the bus in place while the screen is dark.
		_vehicleCon.handbrakeInput = 1f;
		_gc.uiController.CarInput.SetState(HUDState.INVISIBLE);
	}

	void FadeOutCompleteSequence(GameObject triggerObj)
	{
		/*
		 * deactivate the trigger gameobject
		 * hold the bus on the correct terminal on upcoming or current destination
		 * start fade in
		 */
		triggerObj.SetActive(false);
		// Velocities are cleared before the bus is placed on the trigger so it keeps no momentum
		// after the move.
		targetBus.GetComponent<Rigidbody>().velocity = Vector3.zero;
		targetBus.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		targetBus.transform.position = triggerObj.transform.position;
		targetBus.transform.rotation = triggerObj.transform.rotation;
		_vehicleCon.steerInput = 0f;
		// The handbrake is released only after the bus is placed; player input stays disabled
		// until ReturnToNormalState.
		_vehicleCon.handbrakeInput = 0f;

		// getting camera mode to door view mode
		BUSSIDVehicleCameraController camCon = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
		if (camCon != null)
		{
			camCon.SetCameraMode(BUSSIDVehicleCameraController.Mode.MouseOrbit);
			camCon.DefaultAlign();
		}

		StartFadeIn();
	}

	void StartFadeIn()
	{
		CameraFade.Instance.CameraFadeTo(0, 3, null, FadeInCompleteSequence, null);
	}

	void FadeInCompleteSequence()
	{
		// invoke the function that set before the fade in
		FadeInComplete?.Invoke();
		// Destroying the fade object is what lets the next StartFadeOut stop waiting.
		CameraFade.Instance.CameraFadeDestroy();
	}

	void PressDoorKey()
	{
		FadeInComplete -= PressDoorKey;
		// Callers use this one key press both to open a closed door and to close an open one.
		_machine.doorStates.doorKeyPressed = true;
	}

	void DropOffSequence()
    {
		Debug.LogError("DropOffSequence is called");
		FadeInComplete -= DropOffSequence;
		if (_machine.doorStates == VehicleState.DOOR_CLOSE)
            PressDoorKey();
		// Two drop coroutines start at once, so the first two passengers leave about in parallel.
		for (int i = 0; i < 2; i++)
		{
			DropPassengerOnQueue();
		}
    }

	void ReturnToNormalState()
	{
		// Clearing the flag first re-enables pickup and drop areas.
		eventInProgress = false;
		if (_machine.doorStates == VehicleState.DOOR_OPEN)
			PressDoorKey();
		_gc.uiController.CarInput.SetState(HUDState.NORMAL);
		BUSSIDVehicleCameraController camCon = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
		if (camCon != null)
		{
			camCon.SetCameraMode(BUSSIDVehicleCameraController.Mode.SmoothFollow);
		}

		targetBus.GetComponent<BUSSIDVehicleStandardInput>().enabled = true;
	}

	public void DropPassengerOnQueue()
	{
		StartCoroutine(DropPassengerOnQueueCoroutine());
	}

	private IEnumerator DropPassengerOnQueueCoroutine()
	{
		// A random wait of 1 to 2 seconds staggers the departures.
		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
		// Only the first maximumPassengerDroppedAnim passengers animate. With 25 to drop the
		// threshold is 15, so 10 leave and the rest are cleared; with 10 or fewer the threshold is
		// zero or less and all animate.
		if (dropOffQueue.Count > totalPassengerToDrop - maximumPassengerDroppedAnim && dropOffQueue.Count > 0)
		{
			PassengerAI passenger = dropOffQueue.Dequeue();
			// Receives how many passengers are still queued after this one.
			passenger.PrepareToLeaveBus(dropOffQueue.Count);
		}
		else
		{
			if (dropOffQueue.Count > 0)
				dropOffQueue.Clear();
			// careerCompleted keeps the income popup from opening twice when both coroutines reach
			// this branch.
			if (!careerCompleted)
			{
				OnCareerCompleted();
			}
		}
	}

	void OnCareerCompleted()
	{
		careerCompleted = true;
		// Income is shown only for cities that have a container, which excludes the last city in
		// cities.
		if (IsDestinationArea(_gc.sceneController.CurrentScene.Name))
		{
			// The accept callback pays without bonus and releases the bus; the second callback
			// starts the rewarded ad.
			EventManager.TriggerEvent<UIEvent.ShowIncomePopupUI>(new UIEvent.ShowIncomePopupUI(_gc.sceneController.CurrentScene.StationName, totalPassengerToDrop, totalFare, () => {bonusTaken = false; string careerToken = ((CareerMode)_gc.gameMode).LastPassengerData.careerToken; ReceivePayment(tripRecords, bonusTaken, careerToken); ReturnToNormalState(); }, WatchRewardedAd));
		}
	}

	string GetPreviousCity(string currentCity)
	{
		// Returns the element after currentCity in cities, or an empty string when currentCity is
		// absent.
		for(int i = 0; i < cities.Count; i++)
		{
			if (cities[i] == currentCity)
				return cities[i + 1];
		}

		return string.Empty;
	}

	void GatherStatisticsInfo()
	{
		List<CareerStatistics> stats = new List<CareerStatistics>();
		string station = string.Empty;
		string name = string.Empty;
		for (int i = 0; i < cities.Count - 1; i++)
		{
			station = Database.GetCity(cities[i]).station;
			name = Database.GetCity(cities[i]).name;
			string info = string.Empty;
			int passengerCount = 0;
			int income = 0;
			// Cities with no dropped entry appear with zero passengers and zero income.
			if (passengerDroppedInfo.TryGetValue(cities[i], out info))
			{
				string[] data = info.Split('|');
				passengerCount = int.Parse(data[0]);
				income = int.Parse(data[1]);
			}

			stats.Add(new CareerStatistics(station, name, passengerCount, income));
		}

		EventManager.TriggerEvent<UIEvent.ShowCareerCompletePopupUI>(new UIEvent.ShowCareerCompletePopupUI(stats));
	}

	bool IsDestinationArea(string cityID)
    {
		if (containers.ContainsKey(cityID))
		{
			return true;
		}
		return false;
	}

	void RetryReceivePayment()
	{
		string careerToken = ((CareerMode)_gc.gameMode).LastPassengerData.careerToken;
		ReceivePayment(tripRecords, bonusTaken, careerToken);
	}

	void ReceivePayment(Dictionary<TripDetail, int> tripRecords, bool bonusTaken, string careerToken)
	{
		// The loading overlay stays up until either payment callback hides it.
		EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading("Process payment", LoadingMode.Plain, true, null));
		EventManager.TriggerEvent<GameplayEvent.FarePayment>(new GameplayEvent.FarePayment(tripRecords, bonusTaken, careerToken, (int result) => {
			// The entry is written before the result is checked, and only the first write per city
			// is kept, so retries do not change it.
			if (!passengerDroppedInfo.ContainsKey(_gc.sceneController.CurrentScene.Name))
				passengerDroppedInfo.Add(_gc.sceneController.CurrentScene.Name, totalPassengerToDrop + "|" + (totalFare * (bonusTaken ? Database.bonusMultiplier : 1)).ToString());

			EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
			if (result >= 0)
			{
				Player player = GameController.Instance.player;
				player.cash += result;
				// This terminal is done: PassengerSpawnerController keeps its drop spot off when the section loads again.
				visitedCityTerminals.Add(_gc.sceneController.CurrentScene.Name);
				// Both lists shrink together, so passengerToRemove is empty after a successful
				// payment.
				for (int i = passengerToRemove.Count - 1; i >= 0; i--)
				{
					passengerOnBus.Remove(passengerToRemove[i]);
					passengerToRemove.Remove(passengerToRemove[i]);
				}

				Debug.Log("TOTAL EARNED : " + result);
				// Statistics for the whole trip are shown only after the payment at the trip's
				// final destination.
				if (_gc.sceneController.CurrentScene == _gc.sceneController.DestinationCity)
				{
					GatherStatisticsInfo();
				}

			}
			else
			{
				Debug.Log("FARE PAYMENT FAILED");
				EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
				// Try again resends tripRecords with the current bonusTaken value through
				// RetryReceivePayment.
				EventManager.TriggerEvent<UIEvent.ShowPopup>(new UIEvent.ShowPopup(new PopupParam
				{
					mode = PopupMode.Error,
					title = "popuptitle_farepayment",
					message = "popup_payment_error",
					actions = new List<PopupAction> { new PopupAction("popup_tryagain", RetryReceivePayment, false, false, null, null, true) }
				}));
			}
		}, () => {
			// error
			Debug.Log("FARE PAYMENT FAILED");
			EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
			// The error callback offers the same retry popup as a negative result.
			EventManager.TriggerEvent<UIEvent.ShowPopup>(new UIEvent.ShowPopup(new PopupParam
			{
				mode = PopupMode.Error,
				title = "popuptitle_farepayment",
				message = "popup_payment_error",
				actions = new List<PopupAction> { new PopupAction("popup_tryagain", RetryReceivePayment, false, false, null, null, true) }
			}));
		}));
	}

	void OnDestroy()
	{
		// Listener and ad delegates are removed here so a destroyed controller receives no more
		// events.
		passengerOnBus.Clear();
		passengerSpawnerState.Clear();
		EventManager.RemoveListener<GameplayEvent.PassengerOnBoard>(PassengerAboard);
		EventManager.RemoveListener<GameplayEvent.PickupArea>(OnPickupArea);
		EventManager.RemoveListener<GameplayEvent.DropArea>(OnDropArea);
		RemoveTapdaqDelegates();
	}

	/// <summary>
	/// ========= dev command methods =========
	/// </summary>
	/// 
	public void AddPassengers(string sourceCity, string destinationCity, int passengerNumber)
    {
		// Debug helper: spawns hidden passengers with a fixed prefab; destinationCity must be a
		// container key or the indexer throws.
		for (int i = 0; i < passengerNumber; i++)
        {
			GameObject passenger = Instantiate(Resources.Load("Passenger/psg_pljr1")) as GameObject;
			PassengerAI passengerAI = passenger.GetComponent<PassengerAI>();
			passengerAI.SourceCity = sourceCity;
			passengerAI.DestinationCity = destinationCity;
			passengerAI.passController = this;
			passenger.name = "psg_pljr1";
			passenger.SetActive(false);
			passenger.transform.SetParent(containers[passengerAI.DestinationCity].transform);
			passengerOnBus.Add(passengerAI);
			tripInfo.RecordPassengerData(passengerAI);
		}
	}

	public void ClearPassengers()
    {
		for (int i = 0; i < passengerOnBus.Count; i++)
        {
			Destroy(passengerOnBus[i].gameObject);
        }

		// Keys are copied to a list so the dictionary can be written to inside the loop.
		List<TripDetail> keys = new List<TripDetail>(tripInfo.passengerLookup.Keys);
		foreach(TripDetail key in keys)
        {
			// Counts are zeroed but the trip keys stay in the lookup.
			tripInfo.passengerLookup[key] = 0;
        }
		passengerOnBus.Clear();
	}

	public void DropPassengers()
    {
		careerCompleted = false;
		Dictionary<TripDetail, int> infoLookup = new Dictionary<TripDetail, int>();
		foreach (KeyValuePair<TripDetail, int> pair in tripInfo.passengerLookup)
		{
			if (pair.Key.destinationCity == _gc.sceneController.CurrentScene.Name)
				infoLookup.Add(pair.Key, pair.Value);
		}
		tripRecords = new Dictionary<TripDetail, int>(infoLookup); // the variable that pass to FarePayment request
		CalculateFares(tripRecords);
		// Unlike OnDropArea, passengers leave the list at once, with no animation and no wait for
		// the payment result.
		for (int i = passengerOnBus.Count - 1; i >= 0; i--)
		{
			if (passengerOnBus[i].DestinationCity == _gc.sceneController.CurrentScene.Name)
			{
				passengerOnBus.Remove(passengerOnBus[i]);
			}
		}

		OnCareerCompleted();
	}

	public void RemoveTapdaqDelegates()
	{
		TapdaqController.AdAvailable -= LoadAdSuccess;
		TapdaqController.AdNotAvailable -= LoadAdFailed;
		TapdaqController.AdDidDisplay -= CloseAdLoader;
		TapdaqController.OnRewarded -= OnVideoRewarded;
		TapdaqController.OnError -= RemoveTapdaqDelegates;
	}

	void WatchRewardedAd()
	{
		// Add delegate
		TapdaqController.AdAvailable -= LoadAdSuccess;
		// Each handler is removed before it is added, so calling this again from Retry leaves a
		// single subscription.
		TapdaqController.AdAvailable += LoadAdSuccess;
        TapdaqController.AdNotAvailable -= LoadAdFailed;
		TapdaqController.AdNotAvailable += LoadAdFailed;
		TapdaqController.AdDidDisplay -= CloseAdLoader;
		TapdaqController.AdDidDisplay += CloseAdLoader;
		TapdaqController.OnRewarded -= OnVideoRewarded;
		TapdaqController.OnRewarded += OnVideoRewarded;
		TapdaqController.OnError -= RemoveTapdaqDelegates;
		TapdaqController.OnError += RemoveTapdaqDelegates;
		// Load
		if (TapdaqController.IsRewardedVideoReady(string.Empty))
		{
			TapdaqController.ShowAd(Tapdaq.TDAdType.REWARDED_VIDEO, string.Empty);
		}
		else
		{
			// Cancelling the loading overlay removes all ad delegates.
			EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading("Loading ad", LoadingMode.Ad, true, RemoveTapdaqDelegates));
			TapdaqController.LoadAd(Tapdaq.TDAdType.REWARDED_VIDEO, string.Empty);
		}
	}

	private void LoadAdSuccess(TDAdEvent e)
	{
		TapdaqController.AdAvailable -= LoadAdSuccess;
		// Shows whichever ad type the availability event reports.
		TapdaqController.ShowAd(e.GetTypeOfEvent());
	}

	private void LoadAdFailed(TDAdEvent e)
	{
		if (e.IsRewardedVideoEvent())
		{
			// When enabled, a failed rewarded video falls back to an interstitial, shown at once
			// if ready or loaded first.
			if (GameController.Instance.database.adSetting.enableRvToInterFallback)
			{
				if (TapdaqController.IsInterstitialReady(string.Empty))
				{
					TapdaqController.AdNotAvailable -= LoadAdFailed;
					TapdaqController.ShowAd(Tapdaq.TDAdType.INTERSTITIAL, string.Empty);
				}
				else
				{
					TapdaqController.LoadAd(Tapdaq.TDAdType.INTERSTITIAL, string.Empty);
				}
			}
			else
			{
				RemoveTapdaqDelegates();
				EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
				PopRetryDialog();
			}
		}
		else if (e.IsInterstitialEvent())
		{
			// A failed interstitial ends the ad attempt and offers a retry.
			RemoveTapdaqDelegates();
			EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
			PopRetryDialog();
		}
	}

	private void PopRetryDialog()
	{
		EventManager.TriggerEvent<UIEvent.ShowPopup>(new UIEvent.ShowPopup(new PopupParam
		{
			mode = PopupMode.Error,
			title = "Error",
			message = "Can't load ad",
			actions = new List<PopupAction> { new PopupAction("Retry", WatchRewardedAd), new PopupAction("Close", RemoveTapdaqDelegates, false, false) }
		}));
	}

	private void CloseAdLoader(TDAdEvent e)
	{
		TapdaqController.AdDidDisplay -= CloseAdLoader;
		EventManager.TriggerEvent<UIEvent.ShowLoading>(new UIEvent.ShowLoading(false));
		// Displaying an ad releases the bus; the bonus payment is sent only from OnVideoRewarded.
		ReturnToNormalState();
	}

	private void OnVideoRewarded()
	{
		TapdaqController.OnRewarded -= OnVideoRewarded;
		RemoveTapdaqDelegates();
		// The bonus flag makes ReceivePayment apply the bonus multiplier to the recorded fare.
		bonusTaken = true;
		string careerToken = ((CareerMode)_gc.gameMode).LastPassengerData.careerToken;
		ReceivePayment(tripRecords, bonusTaken, careerToken);
		// Closes the income popup, since the payment has been sent from here.
		EventManager.TriggerEvent<UIEvent.ShowIncomePopupUI>(new UIEvent.ShowIncomePopupUI(false));
	}
}

/// <summary>
/// Saved state of one spawner: its name, matched in UpdateSpawnerState, and the destinations of
/// passengers still waiting there.
/// </summary>
public class PassengerSpawnerInfo
{
	public string name;
	public List<string> passengerDestinations;
	public PassengerSpawnerInfo()
	{
		name = string.Empty;
		passengerDestinations = new List<string>();
	}

	public PassengerSpawnerInfo(string name, string destination)
	{
		this.name = name;
		// The field is still null at this point, so a new list holding the one destination is
		// created.
		if (passengerDestinations == null)
			passengerDestinations = new List<string> { destination };
		else
			passengerDestinations.Add(destination);
	}
}
