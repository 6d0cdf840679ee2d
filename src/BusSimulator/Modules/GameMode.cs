/*
 * Keeps a per-mode snapshot of the last driving session (route, bus pose, fuel, travel statistics,
 * rain and, for career, passengers) and writes it to device prefs under keys that each mode sets
 * in its constructor. LoadGameplayState reads the prefs into the fields. SetRoute, SetState,
 * SetRain and SetRestorePoint copy live scene objects into the same fields. SaveState and
 * SaveRoute persist them through Save, which picks what to write by comparing the key. StartGame
 * is the entry point from the menu: free mode goes straight to the scene, career first registers a
 * session with the back end through events, and multiplayer first joins a room.
 */
using UnityEngine;
using BusSimulator.CustomEVP;
using BusSimulator.Core;
using BusSimulator.Vehicle;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Photon;
using BusSimulator.Online;
using PlayFab.Json;



namespace BusSimulator.Modules
{
    /// <summary>
    /// Base for the three modes; its fields are only an in-memory copy, and nothing reaches disk
    /// until SaveState or SaveRoute runs.
    /// </summary>
    public class GameMode
    {
        /// <summary>
        /// Shared instances that live for the whole app, so a snapshot taken in the driving scene
        /// is still there in the menu. GameController compares gameMode against these by reference.
        /// </summary>
        public static FreeMode FREE_MODE = new FreeMode();
        public static CareerMode CAREER_MODE = new CareerMode();
        public static MultiplayerMode MULTIPLAYER_MODE = new MultiplayerMode();

        /// <summary>
        /// Passed unchanged as the "continue" action of the popup in ShowContinueGamePopup, so it
        /// must be assigned before that popup opens.
        /// </summary>
        public System.Action OnContinue;

        /// <summary>
        /// The base constructor leaves these keys null and each subclass constructor fills them.
        /// Save tells the entries apart only by comparing against these strings, so within one mode
        /// they must all differ.
        /// </summary>
        protected string _routeKey;
        protected string _fuelKey;
        protected string _stateKey;
        protected string _rainKey;
        /// <summary>
        /// Level name given to Answers when a session starts and when it ends.
        /// </summary>
        protected string fabricKey;
        /// <summary>
        /// Localization key for the message of the continue popup.
        /// </summary>
        protected string popupNotice;

        protected JsonDatabase.GameplayRoute _lastRoute;
        protected JsonDatabase.GameplayState _lastState;
        protected ObscuredFloat _lastFuel;
        protected JsonDatabase.RainData _lastRainData;
        protected JsonDatabase.PassengerData _lastPassengerData; 
        /// <summary>
        /// Time.time of the previous SetState call. It starts at 0 and is never persisted, so the
        /// first save after launch is bounded by Time.timeSinceLevelLoad.
        /// </summary>
        private float _lastStateSaveTime;

        /// <summary>
        /// Starts from empty records and the EMPTY_FLOAT fuel marker. LoadGameplayState overwrites
        /// these only for keys that exist.
        /// </summary>
        public GameMode()
        {
            _lastRoute = new JsonDatabase.GameplayRoute();
            _lastState = new JsonDatabase.GameplayState();
            _lastFuel = JsonDatabase.GameplayData.EMPTY_FLOAT;
            _lastRainData = new JsonDatabase.RainData();
            _lastPassengerData = new JsonDatabase.PassengerData();
        }

        public JsonDatabase.GameplayRoute LastRoute { get { return _lastRoute; } set { _lastRoute = value; } }
        public JsonDatabase.GameplayState LastState { get { return _lastState; } set { _lastState = value; } }
        public ObscuredFloat LastFuel { get { return _lastFuel; } }
        public JsonDatabase.RainData LastRainData { get { return _lastRainData; } }
        public JsonDatabase.PassengerData LastPassengerData { get { return _lastPassengerData; } }


        #region Game Mode Controller

        /// <summary>
        /// Treats a session as still open only when both a saved bus position and a track index
        /// exist. If either is missing, it counts as finished. ShowContinueGamePopup uses the same
        /// test.
        /// </summary>
        public virtual bool IsFinished() // 是否到达终点. 模式结束
        {
            if (_lastState.worldPosition != Vector3.zero && _lastRoute.trackIndex != JsonDatabase.GameplayData.EMPTY_INT)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each value is replaced only when its key exists, so an absent key keeps whatever is
        /// already in memory. Route and state are JSON read with JsonUtility. Rain is checked with
        /// ObscuredPrefs.HasKey but read with PlayerPrefs.GetString.
        /// </summary>
        public virtual void LoadGameplayState() // button main menu used to restore last session when true
        {
            if (ObscuredPrefs.HasKey(this._fuelKey))
            {
                _lastFuel = ObscuredPrefs.GetFloat(_fuelKey, JsonDatabase.GameplayData.EMPTY_FLOAT);
            }

            if (ObscuredPrefs.HasKey(_routeKey))
            {
                _lastRoute = JsonUtility.FromJson<JsonDatabase.GameplayRoute>(ObscuredPrefs.GetString(_routeKey));
            }

            if (ObscuredPrefs.HasKey(_stateKey))
            {
                _lastState = JsonUtility.FromJson<JsonDatabase.GameplayState>(ObscuredPrefs.GetString(_stateKey));
            }

            if (ObscuredPrefs.HasKey(_rainKey))
            {
                _lastRainData = JsonUtility.FromJson<JsonDatabase.RainData>(PlayerPrefs.GetString(_rainKey));
            }
        }
        public virtual void Enter()
        {
            Fabric.Answers.Answers.LogLevelStart(fabricKey);
        }

        /// <summary>
        /// The level-end event is logged only when a session was running or paused. The state is
        /// set to NOT_STARTED before saving. The save writes whatever SetState and SetRain last
        /// captured, so callers must take the snapshot first, as GameController.EndGame does.
        /// </summary>
        public virtual void Exit()
        {
            if (GameController.Instance.GameState == GameState.ON_PAUSED || GameController.Instance.GameState == GameState.ON_GOING)
            {
                Fabric.Answers.Answers.LogLevelEnd(fabricKey);
            }

            GameController.Instance.GameState = GameState.NOT_STARTED;
            SaveState();
        }

        /// <summary>
        /// Copies the rain generator's timers and phase into memory. They reach disk only on the
        /// next SaveState.
        /// </summary>
        public void SetRain(RainGenerator generator)
        {
            _lastRainData.targetState = generator.TargetState;
            _lastRainData.currentState = generator.CurrentState;
            _lastRainData.timeToRain = generator.timeToRain;
            _lastRainData.timeToChange = generator.timeToChange;
            _lastRainData.rainDuration = generator.rainDuration;
            _lastRainData.isStorm = generator.isStorm;
            _lastRainData.timeToLightning = generator.LightningTime;
        }

        /// <summary>
        /// Records the city pair, the track and the gates visited. SaveState does not write the
        /// route; only SaveRoute does.
        /// </summary>
        public void SetRoute(RouteSceneController sceneControl)
        {
            _lastRoute.sourceCity = sceneControl.SourceCity.Name;
            _lastRoute.destinationCity = sceneControl.DestinationCity.Name;
            _lastRoute.trackIndex = sceneControl.TrackIndex;
            _lastRoute.enterGate = sceneControl.GateVisited.GetEnterGateArray();
            _lastRoute.exitGate = sceneControl.GateVisited.GetExitGateArray();
        }

        /// <summary>
        /// 保存最后的现场
        /// </summary>
        /// <param name="sceneControl"></param>
        /// <param name="bus"></param>
        /// <param name="tod"></param>
        public virtual void SetState(RouteSceneController sceneControl, GameObject bus, DayNightController tod,PassengerController passengerController)
        {
            // The bus object must carry MachineController and BusSpeedAnalyzer, since their values
            // are read below.
            Transform busTransform = bus.GetComponent<Transform>();
            MachineController machine = bus.GetComponent<MachineController>();
            BusSpeedAnalyzer speedAnalysis = bus.GetComponent<BusSpeedAnalyzer>();

            // Saving seperate position between current gate and last gate for make the transition more smooth,
            // Because the gate position which player visit always send them to next gate position exactly as saving when right after become time of day
            if (sceneControl.IsLoading)
            {
                // If no gate has been visited yet, or the gate has no portal, worldPosition keeps
                // its previous value.
                Gate lastGate = sceneControl.GateVisited.GetLastVisited();

                if (lastGate != null && lastGate.portal != null)
                {
                    // Places the bus 15 units in front of the gate's portal. For example, a gate
                    // at (0,0,0) whose portal faces +z gives (0,0,15).
                    _lastState.worldPosition = lastGate.position + (lastGate.portal.transform.forward) * 15.0f;
                }
            }
            else
            {
                _lastState.worldPosition = busTransform.position;
            }

            // Rotation, time of day and fuel are taken from the live objects even while loading.
            _lastState.worldEulerAngles = busTransform.eulerAngles;
            _lastState.cycleTime = tod.currentCycleTime;
            _lastState.fullDayDelta = tod.fullDayDelta;
            _lastFuel = machine.FuelLevel;
            // Travel time accumulates across saves: each save adds the time since the previous one, at
            // most the time since the level loaded. For example, a stored 120 and a save 30 seconds
            // after the last one give 150.
            float sinceLastSave = Mathf.Min(Time.time - _lastStateSaveTime, Time.timeSinceLevelLoad);
            _lastStateSaveTime = Time.time;
            // EMPTY_FLOAT marks a state that has never been saved. In that case travel time
            // restarts at the time since level load; for example, a first save 40 seconds in
            // stores 40.
            _lastState.travelDur = _lastState.travelDur == JsonDatabase.GameplayData.EMPTY_FLOAT ? Time.timeSinceLevelLoad :  _lastState.travelDur + sinceLastSave;
            // Keeps the larger of the stored peak and the analyzer's peak.
            _lastState.maxSpeed = speedAnalysis.MaxSpeed > _lastState.maxSpeed ? speedAnalysis.MaxSpeed : _lastState.maxSpeed;

            // Each save averages the stored value with the current one, so older saves lose half
            // their weight every time. For example, 60 stored and 40 measured give 50; a later 80
            // then gives 65.
            if (_lastState.avgSpeed != JsonDatabase.GameplayData.EMPTY_FLOAT)
            {
                _lastState.avgSpeed = (_lastState.avgSpeed + speedAnalysis.AverageSpeed) /2 ;
            }
            else
            {
                _lastState.avgSpeed = speedAnalysis.AverageSpeed;
            }
        }

        /// <summary>
        /// Records the pose used to restore the bus, kept apart from worldPosition. While loading,
        /// the position comes from the last gate (unchanged if there is none) and the rotation from
        /// the bus. Otherwise both come from the restore point.
        /// </summary>
        public virtual void SetRestorePoint(RouteSceneController sceneControl, GameObject bus, RestorePoint point)
        {
            //座驾位置

            Transform busTransform = bus.GetComponent<Transform>();

            // Saving seperate position between current gate and last gate for make the transition more smooth,
            // Because the gate position which player visit always send them to next gate position exactly as saving when right after become time of day
            if (sceneControl.IsLoading)
            {
                Gate lastGate = sceneControl.GateVisited.GetLastVisited();

                if (lastGate != null && lastGate.portal != null)
                {
                    _lastState.restorePosition = lastGate.position + lastGate.portal.transform.forward * 15.0f;
                }

                _lastState.restoreEulerAngles = busTransform.eulerAngles;
            }
            else
            {
                _lastState.restorePosition = point.Get().position;
                _lastState.restoreEulerAngles = point.Get().eulerAngles;
            }
        }

        /// <summary>
        /// Writes only the entry whose key matches, and a key matching none of them writes nothing.
        /// Fuel, route and state go to ObscuredPrefs; rain goes through the database helper.
        /// CareerMode adds the passenger key.
        /// </summary>
        protected virtual void Save(string key)
        {
            //油量
            if (key == _fuelKey)
            {
                ObscuredPrefs.SetFloat(key, _lastFuel);
            }

            //路线
            if (key == _routeKey)
            {
                string routeStr = JsonUtility.ToJson(_lastRoute);
                ObscuredPrefs.SetString(key, routeStr);
            }

            //状态
            if (key == _stateKey)
            {
                string stateStr = JsonUtility.ToJson(_lastState);
                ObscuredPrefs.SetString(key, stateStr);
            }

            //天气
            if (key == _rainKey)
            {
                string rainStr = JsonUtility.ToJson(_lastRainData);
                GameController.Instance.database.SetJsonToPlayerPrefs(key, rainStr);
            }


        }

        /// <summary>
        /// Route is left out here; SaveRoute writes it separately.
        /// </summary>
        public virtual void SaveState()
        { 
            Save(this._fuelKey);
            Save(this._stateKey);
            Save(this._rainKey);
        }

        public void SaveRoute()
        {
            Save(_routeKey);
        }

        /// <summary>
        /// 根据数据弹窗载入
        /// </summary>
        public virtual void ShowContinueGamePopup()
        {
            

            // Same open-session test as IsFinished. When there is no progress, no popup is shown
            // and OnContinue is not called, so the caller has to handle that case itself.
            if (_lastState.worldPosition != Vector3.zero && _lastRoute.trackIndex != JsonDatabase.GameplayData.EMPTY_INT) //还有进度
            {
                // show popup
                EventManager.TriggerEvent(new UIEvent.ShowPopup(
                    new PopupParam()
                    {
                        mode = PopupMode.Notification,
                        title = "fbwarning_title",
                        message = this.popupNotice,
                        actions = new List<PopupAction>()
                    {
                        new PopupAction("popup_contCareer", OnContinue),
                        new PopupAction("popup_restartCareer", ShowConfirm)
                    },
                        showCloseButton = true,
                        closeAction = () =>
                        {
                            // Closing the popup returns to the previous menu without changing any
                            // saved data.
                            TitleScreenController.Instance.menuHolder.Goback();
                        }
                    }));
            }
        }

        /// <summary>
        /// Asks before discarding progress. "Yes" runs the virtual ResetState, so career also
        /// clears passengers; "no" and close go back. Neither choice starts a game.
        /// </summary>
        private void ShowConfirm()
        {
            EventManager.TriggerEvent(new UIEvent.ShowPopup(
                    new PopupParam()
                    {
                        mode = PopupMode.Notification,
                        title = "confirmationdialogue_areyousure",
                        message = "popup_resethistory",
                        actions = new List<PopupAction>()
            {
                new PopupAction("popup_yes", ResetState),
                new PopupAction("popup_no", () =>
                    {
                        TitleScreenController.Instance.menuHolder.Goback();
                    })
            },
                        showCloseButton = true,
                        closeAction = () =>
                        {
                            TitleScreenController.Instance.menuHolder.Goback();
                        }
                    }));
            }

        /**
         * REset the game mode
         */
        public virtual void ResetState()
        {
            // Rain is removed with PlayerPrefs and the other three keys with ObscuredPrefs.
            ObscuredPrefs.DeleteKey(_fuelKey);
            ObscuredPrefs.DeleteKey(_routeKey);
            ObscuredPrefs.DeleteKey(_stateKey);
            PlayerPrefs.DeleteKey(_rainKey);

            _lastFuel = JsonDatabase.GameplayData.EMPTY_FLOAT;
            // Route, state and rain are reset in place rather than replaced, so references already
            // handed out through LastRoute and LastState stay the same objects.
            _lastRoute.Reset();
            _lastState.Reset();
            _lastRainData.Reset();
        }

        /// <summary>
        /// 模式开始
        /// </summary>
        /// <param name="isContinue"></param>
        public virtual void StartGame(bool isContinue = false, System.Action onStart = null, System.Action onError = null)
        {

        }

        #endregion

        /// <summary>
        /// The base mode pays for all four services; each subclass decides its own.
        /// </summary>
        public virtual bool IsPayFuelExchange()
        {
            return true;
        }

        public virtual bool IsPayToll()
        {
            return true;
        }

        public virtual bool IsPayBuyFuel()
        {
            return true;
        }

        public virtual bool IsPayCrane()
        {
            return true;
        }
    }

    /// <summary>
    /// Free mode pays nothing for fuel exchange, tolls or buying fuel, but still pays for the
    /// crane.
    /// </summary>
    public class FreeMode : GameMode
    {
        public FreeMode() : base()
        {
            // The "f" prefix keeps free-mode saves apart from the career and multiplayer keys.
            this._routeKey = "fRoute";
            this._stateKey = "fState";
            this._fuelKey = "fFuelSecure";
            this._rainKey = "fRain";
            this.fabricKey = "FreeMode";
            this.popupNotice = "warning_contFree";
        }

        /// <summary>
        /// Goes straight to the scene. onStart and onError are not invoked in this mode.
        /// </summary>
        public override void StartGame(bool isContinue = false, System.Action onStart = null, System.Action onError = null)
        {
            TitleScreenController.Instance.StartGamev2(isContinue);
        }

        public override bool IsPayFuelExchange()
        {
            return false;
        }

        public override bool IsPayToll()
        {
            return false;
        }

        public override bool IsPayBuyFuel()
        {
            return false;
        }

        public override bool IsPayCrane()
        {
            return true;
        }

        public override void Exit()
        {
            // Base Exit runs while the bus still exists, because changing GameState hands the
            // bus's pause component to the new state. The scene objects are cleared only
            // afterwards.
            base.Exit();
            GameController.Instance.ClearGameResidue();
        }
    }

    /// <summary>
    /// Career has its own save keys, also for the passengers on board, and pays for every service. A
    /// new career starts through the back end's PlayCareer along the chosen route; a continued one
    /// fetches its session again. Either way the session's token and passenger destinations are kept
    /// in LastPassengerData.
    /// </summary>
    public class CareerMode : GameMode
    {
        /// <summary>
        /// Only career persists passengers; its key is written by SaveState and cleared by
        /// ResetState.
        /// </summary>
        protected string _passengerKey;

        public CareerMode() : base()
        {
            this._routeKey = "cRoute";
            this._stateKey = "cState";
            this._fuelKey = "cFuelSecure";
            this._rainKey = "cRain";
            this._passengerKey = "cPassenger";
            this.fabricKey = "CareerMode";
            this.popupNotice = "warning_contCareer";
        }

        public override void LoadGameplayState()
        {
            base.LoadGameplayState();

            if (ObscuredPrefs.HasKey(_passengerKey))
            {
                // Uses JsonWrapper, matching Save, because JsonUtility does not serialize
                // Dictionary fields such as passengerDroppedPerCity.
                _lastPassengerData = JsonWrapper.DeserializeObject<JsonDatabase.PassengerData>(ObscuredPrefs.GetString(_passengerKey));
            }
        }

        /// <summary>
        /// Also takes the passengers on board, the spawners' and terminals' state and the drops made.
        /// </summary>
        public override void SetState(RouteSceneController sceneControl, GameObject bus, DayNightController tod, PassengerController passengerController)
        {
            // The bus snapshot is taken first. With no passenger controller, the previous
            // passenger data is kept as it was.
            base.SetState(sceneControl, bus, tod, passengerController);

            if (passengerController == null)
            {
                return;
            }

            // Lists are cleared and rebuilt, so each call replaces the previous passenger snapshot
            // rather than adding to it.
            _lastPassengerData.passengerStates.Clear();
            foreach (PassengerAI passenger in passengerController.passengerOnBus)
            {
                JsonDatabase.PassengerState state = new JsonDatabase.PassengerState();
                state.passengerName = passenger.name;
                state.sourceCity = passenger.SourceCity;
                state.destinationCity = passenger.DestinationCity;
                _lastPassengerData.passengerStates.Add(state);
            }

            _lastPassengerData.passengerSpawnerStates.Clear();
            foreach (KeyValuePair<string, List<PassengerSpawnerInfo>> pair in passengerController.passengerSpawnerState)
            {
                JsonDatabase.PassengerSpawnerState spawnerState = new JsonDatabase.PassengerSpawnerState();
                spawnerState.trackID = pair.Key;
                spawnerState.spawnerInfo.AddRange(pair.Value);
                _lastPassengerData.passengerSpawnerStates.Add(spawnerState);
            }

            // Copies are stored, so later changes in the controller do not alter the snapshot
            // until the next SetState.
            _lastPassengerData.passengerDroppedPerCity = new Dictionary<string, string>(passengerController.passengerDroppedInfo);
            _lastPassengerData.visitedCityTerminals = new List<string>(passengerController.visitedCityTerminals);
        }

        protected override void Save(string key)
        {
            // The base handles the shared keys; only the passenger key is handled here.
            base.Save(key);

            if (key == _passengerKey)
            {
                ObscuredPrefs.SetString(key, JsonWrapper.SerializeObject(_lastPassengerData));
            }
        }

        /// <summary>
        /// Adds the passenger entry after fuel, state and rain.
        /// </summary>
        public override void SaveState()
        {
            base.SaveState();
            Save(_passengerKey);
        }

        public override void ResetState()
        {
            base.ResetState();
            ObscuredPrefs.DeleteKey(_passengerKey);
            _lastPassengerData.Reset();
        }

        /// <summary>
        /// failed wraps onError with a null check. It is passed as the back end's error callback
        /// and is also called when PlayCareer reports no success. In both branches the passenger
        /// data is saved before the scene starts, so the session token is already stored.
        /// </summary>
        public override void StartGame(bool isContinue = false, System.Action onStart = null, System.Action onError = null)
        {
            System.Action failed = () =>
            {
                if (onError != null)
                {
                    onError();
                }
            };

            if (isContinue)
            {
                // Continuing refreshes only the token and destinations; the saved passengers on
                // board are kept.
                EventManager.TriggerEvent(new BackendEvent.GetCareerSession(session =>
                {
                    _lastPassengerData.careerToken = session.token;
                    _lastPassengerData.passengerDestination = session.passenger;
                    Save(_passengerKey);
                    Started(true, onStart);
                }, failed));
            }
            else
            {
                // The current shortest route, as city names, is what the back end receives for a
                // new career.
                string[] cityPath = GameController.Instance.shortestPath.ToArray();
                EventManager.TriggerEvent(new BackendEvent.PlayCareer(cityPath, result =>
                {
                    if (result.success)
                    {
                        // A new career drops every passenger left from the previous one before
                        // storing the new token.
                        _lastPassengerData.Reset();
                        _lastPassengerData.careerToken = result.careerSession.token;
                        _lastPassengerData.passengerDestination = result.careerSession.passenger;
                        Save(_passengerKey);
                        Started(false, onStart);
                    }
                    else
                    {
                        failed();
                    }
                }, failed));
            }
        }

        /// <summary>
        /// onStart runs before the scene is started.
        /// </summary>
        private void Started(bool isContinue, System.Action onStart)
        {
            if (onStart != null)
            {
                onStart();
            }

            TitleScreenController.Instance.StartGamev2(isContinue);
        }

        /// <summary>
        /// As in free mode, the scene objects are torn down after saving.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            GameController.Instance.ClearGameResidue();
        }
    }

    /// <summary>
    /// Multiplayer has its own save keys. mode is the kind of trip (a convoy or carrying lodgers),
    /// which decides the fee the route charges; IsContinue tells the route whether this session
    /// continues the saved one.
    /// </summary>
    public class MultiplayerMode : GameMode
    {
        public enum MultiplayerGameMode
        {
            HAPPY_CONVOY,
            LODGER
        }

        /// <summary>
        /// Must be set before StartGame, because it selects the room that JoinRoom joins.
        /// </summary>
        public MultiplayerGameMode mode;

        public bool IsContinue { get; set; }

        public MultiplayerMode() : base()
        {
            this._routeKey = "mRoute";
            this._stateKey = "mState";
            this._fuelKey = "mFuelSecure";
            this._rainKey = "mRain";
            this.fabricKey = "MultiplayerMode";
            this.popupNotice = "warning_contMultiplayer";
        }

        /// <summary>
        /// IsContinue is set before joining, so it is already in place when the route reads it.
        /// onError goes straight to JoinRoom, and on success onStart runs before the scene starts.
        /// </summary>
        public override void StartGame(bool isContinue = false, System.Action onStart = null, System.Action onError = null)
        {
            IsContinue = isContinue;

            // The route starts once the room of the mode is joined.
            BOMultiplayerAuth.Instance.JoinRoom(mode, () =>
            {
                onStart?.Invoke();
                TitleScreenController.Instance.StartGamev2(isContinue);
            }, onError);
        }

        /// <summary>
        /// Leaving the session leaves Photon too: outside a session the player is in no room (GameController
        /// takes being in a room for a multiplayer session).
        /// </summary>
        public override void Exit()
        {
            // Saves and tears down the scene objects before leaving Photon.
            base.Exit();
            GameController.Instance.ClearGameResidue();
            PhotonNetwork.Disconnect();
        }
    }
}
