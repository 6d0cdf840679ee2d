/*
 * Drives a route built from a list of tracks, each an additively loaded Unity scene, as the
 * player's bus drives from one track into the next. Awake reads the track list and the saved route
 * and state from GameController, and restores the track index, visited gates and restore point
 * when a saved position exists. In a new multiplayer session, Awake also charges the entry fee.
 * Each switch pauses the bus and may show an ad, then fades the camera, unloads the old scene and
 * its assets, instantiates per-mode prefabs, loads the new scene, and maps the bus from the gate
 * it left through to the matching gate. When the loading bar reports finished, the fade-out saves
 * progress and restores velocity, input and audio. It also re-arms gate detection, and a
 * RouteSceneData hit then starts the next ChangeScene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BusSimulator.Core;
using BusSimulator.CustomEVP;
using BusSimulator.Vehicle;
using BusSimulator.Online;
using static MapMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using GreedyGame.Runtime;
using static JsonDatabase;
using Tapdaq;

namespace BusSimulator.Modules
{
    public class RouteSceneController : MonoBehaviour
    {
        /// <summary>
        /// One inspector entry of prefabs loaded from Resources before each scene load; the three
        /// flags pick the game modes in which it is loaded.
        /// </summary>
        [System.Serializable]
        public class SceneObjectModel
        {
            /// <summary>
            /// Used as the last path part under "SceneObjects/&lt;track name&gt;/", so one entry
            /// can resolve to a different prefab on each track, or to none.
            /// </summary>
            public string ObjectName;
            public bool FreeMode;
            public bool CareerMode;
            public bool MultiplayerMode;
        }

        /// <summary>
        /// The TrafficController found among this object's children in Awake; it may be null, and
        /// the loading steps check for that before using it.
        /// </summary>
        public TrafficController Traffic
        {
            get { return _trafficController; }
        }

        private TrafficController _trafficController;
        /// <summary>
        /// Index into _currentTracks of the scene that is loaded or being loaded; LoadNextScene and
        /// LoadPreviousScene change it before loading starts, and Awake may set it from the saved
        /// route.
        /// </summary>
        private int _activeTrackIndex;
        /// <summary>
        /// The same list instance as GameController.playerTracks, ordered from the source track at
        /// index 0 to the destination track at the end.
        /// </summary>
        private List<MapTrack> _currentTracks;
        /// <summary>
        /// Parallel to _currentTracks and read with the same index when the current scene is
        /// neither the source nor an already visited station.
        /// </summary>
        private List<string> _currentMinimaps;

        public bool IsLoading => isLoading;

        /// <summary>
        /// Starts true so gate hits are ignored until the first fade-out; LoadActiveScene sets it
        /// true on every load and StartFadeOut clears it.
        /// </summary>
        private bool isLoading = true;

        public LoadingListener loadingListener;
        public GameObject firstLoadingScreen;
        public GameObject inBetweenLoadingScreen;
        public Image firstLoadingBar;
        public Image inBetweenLoadingBar;
        public float playerMaxSpeed;
        public RestorePoint restorePoint;
        public LicensePlateSetter licensePlateSetter;
        /// <summary>
        /// Records gates the bus has passed; its boolean argument picks one of two sequences: a
        /// scene's entry gate is added with true and the gate the bus leaves through with false,
        /// matching the enter/exit order given to SetGateArray in Awake.
        /// </summary>
        private GateVisited _gateVisited = new GateVisited();
        private GameController _gc;
        private RouteSceneData _currentSceneData;
        private GameplayRoute _gameplayRoute;
        private GameplayState _gameplayState;
        public GateVisited GateVisited => _gateVisited;
        private GameObject _playerBus;

        public RouteSceneController.SceneObjectModel[] sceneObjectsToLoad;
        /// <summary>
        /// Parent of the prefabs instantiated for the current scene; destroyed before the old scene
        /// unloads, so its children do not carry over into the next scene.
        /// </summary>
        private GameObject sceneObjectsContainer;
        /// <summary>
        /// Set by LoadPreviousScene so IESetupActiveScene takes the backward branch; reset at the
        /// end of that setup.
        /// </summary>
        private bool isPrevious;
        /// <summary>
        /// True only while a saved position is being restored; cleared at the end of
        /// IESetupActiveScene, so only the first scene load uses the saved pose.
        /// </summary>
        private bool isContinue;

        /// <summary>
        /// True while the first loading screen is the active one, which holds from the initial
        /// LoadActiveScene(true) until an in-between load swaps the screen.
        /// </summary>
        public bool isFirstLoading
        {
            get
            {
                if (loadingListener.FullScreenLoading == firstLoadingScreen) return true;
                return false;
            }
        }

        public int TrackIndex
        {
            get
            {
                return _activeTrackIndex;
            }
            set
            {
                _activeTrackIndex = value;
            }
        }
        public List<MapTrack> CurrentTracks
        {
            get
            {
                return _currentTracks;
            }
        }

        /// <summary>
        /// Throws if the track list is empty, as does DestinationCity.
        /// </summary>
        public MapTrack SourceCity
        {
            get
            {
                return _currentTracks[0];
            }
        }

        public MapTrack DestinationCity
        {
            get
            {
                return _currentTracks[_currentTracks.Count - 1];
            }
        }

        /// <summary>
        /// Returns null for an index outside the list instead of throwing.
        /// </summary>
        public MapTrack CurrentScene
        {
            get
            {
                if (_activeTrackIndex >= 0 && _activeTrackIndex < _currentTracks.Count)
                    return _currentTracks[_activeTrackIndex];

                return null;
            }
        }

        public RouteSceneData CurrentSceneData
        {
            get
            {
                return _currentSceneData;
            }
        }

        /// <summary>
        /// Bus and camera components cached by GetBusComponents; the pause, fade and spawn steps
        /// all use them, so PlayerLoaded must run before any scene load.
        /// </summary>
        private BusSimulator.CustomEVP.BUSSIDRigidbodyPause v_rigidbodyPause;
        private Rigidbody v_rigidbody;
        private BUSSIDPlayerReservePoints v_reservePoint;
        private BUSSIDPlayerFinder v_finder;
        private BUSSIDVehicleCameraController v_camera;
        private MachineController v_machine;

        /// <summary>
        /// Raised by other code once GameController.playerBus exists; Awake subscribes
        /// PlayerLoaded, which starts the first scene load.
        /// </summary>
        public System.Action OnPlayerLoaded;

        public MinimapUI MinimapCameraUI;

        private void Awake()
        {
            // A passenger drop refreshes the minimap to the departure map through
            // OnPassengerDropped.
            EventManager.AddListener<GameplayEvent.DropArea>(OnPassengerDropped);
            OnPlayerLoaded += PlayerLoaded;

            restorePoint = new RestorePoint();
            _gc = GameController.Instance;
            _currentTracks = _gc.playerTracks;
            _currentMinimaps = _gc.minimapIDs;
            _trafficController = gameObject.GetComponentInChildren<TrafficController>();

            _gameplayRoute = _gc.gameMode.LastRoute;
            _gameplayState = _gc.gameMode.LastState;

            if (_gc.gameMode != GameMode.MULTIPLAYER_MODE)
            {
                // A save counts as resumable only when both a non-zero world position and a real
                // track index were stored; otherwise the track index keeps its default of 0.
                if (_gameplayState.worldPosition != Vector3.zero && _gameplayRoute.trackIndex != GameplayData.EMPTY_INT)
                {
                    _activeTrackIndex = _gameplayRoute.trackIndex;
                    _gateVisited.SetGateArray(_gameplayRoute.enterGate, _gameplayRoute.exitGate);

                    // restorePoint.Set takes a Transform, so a new GameObject is created just to
                    // carry the saved position and angles.
                    Transform restoreTransform = new GameObject().transform;
                    restoreTransform.position = _gameplayState.restorePosition;
                    restoreTransform.eulerAngles = _gameplayState.restoreEulerAngles;
                    restorePoint.Set(restoreTransform);

                    isContinue = true;
                }

                // Writes the route straight away so the saved route matches the one now being
                // driven, whether new or resumed.
                _gc.gameMode.SetRoute(this);
                _gc.gameMode.SaveRoute();
            }
            else if (_gc.gameMode == GameMode.MULTIPLAYER_MODE)
            {
                BOMultiplayerAuth.Instance.OnPDisconnectedFromPhoton += OnPDisconnectedFromPhoton;

                // A multiplayer session resumes the saved position only when flagged IsContinue; a
                // new session pays the mode's fee instead.
                if (GameMode.MULTIPLAYER_MODE.IsContinue)
                {
                    if (_gameplayState.worldPosition != Vector3.zero && _gameplayRoute.trackIndex != GameplayData.EMPTY_INT)
                    {
                        _activeTrackIndex = _gameplayRoute.trackIndex;
                        _gateVisited.SetGateArray(_gameplayRoute.enterGate, _gameplayRoute.exitGate);

                        Transform restoreTransform = new GameObject().transform;
                        restoreTransform.position = _gameplayState.restorePosition;
                        restoreTransform.eulerAngles = _gameplayState.restoreEulerAngles;
                        restorePoint.Set(restoreTransform);

                        isContinue = true;
                    }
                }
                else
                {
                    PayMultiplayer();
                }

                _gc.gameMode.SetRoute(this);
                _gc.gameMode.SaveRoute();
            }

            // Falls back to a lookup by object name when the inspector field is empty.
            if (MinimapCameraUI == null) MinimapCameraUI = GameObject.Find("MinimapCameraUI").GetComponent<MinimapUI>();
        }

        private void Start()
        {

        }

        /// <summary>
        /// Gravity is turned off so the bus cannot fall before the scene with its ground has
        /// loaded; SpawnPlayer turns it back on after placing the bus.
        /// </summary>
        private void PlayerLoaded()
        {
            _playerBus = _gc.playerBus;
            GetBusComponents();
            v_rigidbody.useGravity = false;

            LoadActiveScene(true);
        }

        private void GetBusComponents()
        {
            v_rigidbodyPause = _playerBus.GetComponent<BUSSIDRigidbodyPause>();
            v_rigidbody = _playerBus.GetComponent<Rigidbody>();
            v_reservePoint = _playerBus.GetComponent<BUSSIDPlayerReservePoints>();
            v_finder = _playerBus.GetComponent<BUSSIDPlayerFinder>();
            // The camera controller is taken from Camera.main, not from the bus.
            v_camera = Camera.main.GetComponent<BUSSIDVehicleCameraController>();
            v_machine = _playerBus.GetComponent<MachineController>();
        }

        private void Update()
        {
            if (!isLoading)
            {
                if (_currentSceneData != null)
                {

                }
            }

            // Setting doDrop raises one DropArea event on the next frame; the flag is cleared
            // first, so each set fires once.
            if (doDrop)
            {
                doDrop = false;
                EventManager.TriggerEvent(new GameplayEvent.DropArea(0, gameObject));
            }
        }

        /// <summary>
        /// Called from RouteSceneData_OnHit when the bus reaches a gate; it bumps the ad pacing
        /// counter, blocks further hits until EndFadeOut, saves state and picks a direction.
        /// </summary>
        private void ChangeScene()
        {
            if (_gc.testRefresh && _gc.database.adSetting.greedygame.loadingBased)
            {
                Debug.Log("Greedy - start event refresh");
                GreedyGameAgent.Instance.startEventRefresh();
                _gc.greedyManager.ResetRefreshTimer();
            }

            mapLoadingCounter++;
            // Cleared here so repeated hits during the switch cannot start a second load;
            // EndFadeOut sets it again.
            _startDetectPos = false;
            Gate nearest = _currentSceneData.GetNearestGate(_playerBus.transform);
            Gate last = _gateVisited.GetLastVisited(true);

            _gc.gameMode.SetState(this, _gc.playerBus, _gc.todController, _gc.passengerController);
            _gc.gameMode.SetRestorePoint(this, _gc.playerBus, restorePoint);
            _gc.gameMode.SaveState();

            // If the gate being driven into is the one the bus entered this scene by, the bus has
            // turned back. Its gate data is copied into that entry record so GetActualGate maps
            // from this scene's gate geometry. Otherwise the gate is recorded as an exit and the
            // next track loads.
            if (nearest.id == last.id)
            {
                last.activeEulerAngles = nearest.activeEulerAngles;
                last.deadZone = nearest.deadZone;
                last.portal = nearest.portal;
                last.roadWidth = nearest.roadWidth;
                last.eulerAngles = nearest.eulerAngles;
                last.position = nearest.position;

                LoadPreviousScene();
            }
            else
            {
                _gateVisited.Add(nearest, false);

                LoadNextScene();
            }
        }

        private void LoadActiveScene(bool first, int indexToUnload = -1)
        {
            // One-shot listener: GameplayLoadingFinished removes itself when the loading bar
            // finishes, and OnDestroy also removes it.
            EventManager.AddListener<UIEvent.FullScreenLoadingFinished>(GameplayLoadingFinished);
            isLoading = true;

            // The first load skips the pause, ad and fade and goes straight to EndFadeIn; later
            // loads freeze the bus and reach EndFadeIn from the fade callback. An indexToUnload of
            // -1 means nothing is unloaded.
            if (first == true)
            {
                loadingListener.FullScreenBar = firstLoadingBar;
                loadingListener.FullScreenLoading = firstLoadingScreen;
                EndFadeIn(indexToUnload);
            }
            else
            {
                StopGameplayOnSwitchScene();
                AskAndDisplayAd(indexToUnload);
                loadingListener.FullScreenBar = inBetweenLoadingBar;
                loadingListener.FullScreenLoading = inBetweenLoadingScreen;
            }
        }

        /// <summary>
        /// Shows the ad prompt only when online, outside multiplayer, and when the counter is 0 or
        /// the ad controller's pacing check passes for the current count.
        /// </summary>
        private void AskAndDisplayAd(int indexToUnload)
        {
            bool isConnected = Application.internetReachability != NetworkReachability.NotReachable;
            bool isNotInMulti = _gc.gameMode != GameMode.MULTIPLAYER_MODE;
            // ChangeScene increments the counter before loading, so 0 only occurs when
            // LoadNextScene or LoadPreviousScene is called directly.
            bool adDue = mapLoadingCounter == 0 || TapdaqController.ShouldShowAd(_gc.database.adSetting.inGameMapLoadMode, mapLoadingCounter);

            if (isConnected && isNotInMulti && adDue)
            {
                // The scene switch waits on the popup: the fade, and with it the unload and load,
                // starts only from its callback.
                Popups.SimplePopup(PopupMode.Notification, "popup_add_between_scenes_title", "popup_add_between_scenes_text", () =>
                {
                    DisplayAd();
                    SetupFadeIn(indexToUnload);
                });
            }
            else
            {
                SetupFadeIn(indexToUnload);
            }
        }

        void DisplayAd()
        {
            TapdaqController.ShowAd(TDAdType.VIDEO, string.Empty);
        }

        /// <summary>
        /// The second delegate runs when the fade finishes, so EndFadeIn, and with it the unload,
        /// begins only after the screen is covered.
        /// </summary>
        void SetupFadeIn(int indexToUnload)
        {
            CameraFade.Instance.CameraFadeAdd();
            CameraFade.Instance.CameraFadeTo(1.0f, 0.7f, delegate
            {
                StartFadeIn();
            }, delegate
            {
                EndFadeIn(indexToUnload);
            }, null, false);
        }

        /// <summary>
        /// Hides the controls and pauses the bus with its current yaw, and stores the velocity in
        /// the bus's local space. EndFadeOut then reapplies it along the bus's new heading at the
        /// new gate.
        /// </summary>
        private void StopGameplayOnSwitchScene()
        {
            _gc.uiController.controllerRig.SetActive(false);
            _gc.uiController.dashboardCanvas.SetActive(false);

            v_rigidbodyPause.m_eulerAngles = _playerBus.transform.eulerAngles;
            v_rigidbodyPause.SetPause(true, false);
            v_rigidbody.useGravity = false;
            // For example, a bus moving 10 units/s straight ahead stores (0, 0, 10); after
            // respawning at a gate facing another way, TransformDirection turns that back into 10
            // units/s along the new forward axis.
            localVelocity = v_rigidbody.transform.InverseTransformDirection(v_rigidbody.velocity);
        }

        private void StartFadeIn()
        {
        }

        /// <summary>
        /// Velocities are zeroed so the bus cannot drift while scenes load; the camera state saved
        /// here is restored in SpawnPlayer.
        /// </summary>
        private void EndFadeIn(int indexToUnload)
        {
            v_rigidbody.velocity = Vector3.zero;
            v_rigidbody.angularVelocity = Vector3.zero;
            v_camera.SaveStateOnExitRoute();

            EndFadeInSequence();
            StartCoroutine(SceneLoadingRoutine(indexToUnload));
        }

        /// <summary>
        /// Moves the loading bar into its 0–50 stage, releases the traffic manager that
        /// GetiTSManager reacquires after setup, and mutes audio until EndFadeOut.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        private void EndFadeInSequence()
        {
            EventManager.TriggerEvent(new UIEvent.FullScreenLoading(0, 50, "Loading Scene"));

            if (_trafficController != null)
            {
                _trafficController.DropiTSManager();
            }

            AudioListener.pause = true;
        }

        /// <summary>
        /// Order matters: old prefabs are destroyed, the old scene is unloaded, then unused assets
        /// and garbage are freed, and only then are the new prefabs and scene loaded.
        /// _activeTrackIndex has already been moved to the new track.
        /// </summary>
        private IEnumerator SceneLoadingRoutine(int indexToUnload)
        {
            if (indexToUnload > -1)
            {
                if (sceneObjectsContainer != null)
                {
                    Destroy(sceneObjectsContainer);
                }

                Debug.Log("Unload:" + indexToUnload);
                // The scene to unload is named by the track at indexToUnload, the one the bus just
                // left.
                AsyncOperation unloadSceneOp = SceneManager.UnloadSceneAsync(_currentTracks[indexToUnload].Name);
                while (unloadSceneOp.isDone == false)
                    yield return null;

                // Runs after the scene unload so that scene's assets are no longer referenced and
                // can be freed.
                AsyncOperation unloadAssetsOp = Resources.UnloadUnusedAssets();
                while (unloadAssetsOp.isDone == false)
                    yield return null;

                GC.Collect();
            }

            /*
             * BEFORE LOAD NEW SCENE, WILL ALSO LOAD EXTERNAL PREFABS
             */

            //loaded in new scene
            sceneObjectsContainer = new GameObject("SceneObjContainer");
            // Each entry is loaded only when the flag for the current game mode is set; a path
            // with no asset is skipped.
            for(int i=0; i<sceneObjectsToLoad.Length; i++)
            {
                SceneObjectModel currentObject = sceneObjectsToLoad[i];
                if (
                    (_gc.gameMode == GameMode.CAREER_MODE && currentObject.CareerMode == true) ||
                    (_gc.gameMode == GameMode.FREE_MODE && currentObject.FreeMode == true) ||
                    (_gc.gameMode == GameMode.MULTIPLAYER_MODE && currentObject.MultiplayerMode == true)
                    )
                {
                    // For a track named "CityA" and an object named "Props", the path is
                    // "SceneObjects/CityA/Props".
                    ResourceRequest resource = Resources.LoadAsync("SceneObjects/" + _currentTracks[_activeTrackIndex].Name + "/" + currentObject.ObjectName);
                    while (resource.isDone == false)
                        yield return null;

                    if (resource.asset != null)
                    {
                        var toLoad = Instantiate(resource.asset) as GameObject;
                        toLoad.transform.SetParent(sceneObjectsContainer.transform);
                    }
                }
            }

            /*
             * NEW SCENE LOADER
             */
            SceneManager.sceneLoaded += SetupActiveScene;

            // The sceneLoaded handler is subscribed just before this load and removes itself in
            // IESetupActiveScene, so it runs once per load.
            AsyncOperation loadSceneOp = SceneManager.LoadSceneAsync(_currentTracks[_activeTrackIndex].Name, LoadSceneMode.Additive);
            // With activation held back, Unity stops the load's progress at 0.9; activating then
            // completes it and fires sceneLoaded, which calls SetupActiveScene.
            loadSceneOp.allowSceneActivation = false;
            while (loadSceneOp.progress < 0.9f)
                yield return null;

            loadSceneOp.allowSceneActivation = true;
        }

        /// <summary>
        /// A gate hit changes scene only when no load is running, scene data exists, and EndFadeOut
        /// has re-armed detection.
        /// </summary>
        private void RouteSceneData_OnHit()
        {
            if (!isLoading)
            {
                if (_currentSceneData != null)
                {
                    if (_startDetectPos)
                    {
                        ChangeScene();
                    }
                }
            }
        }

        /// <summary>
        /// Handle to the running setup coroutine, so a repeat sceneLoaded or a multiplayer
        /// disconnect can stop it.
        /// </summary>
        private Coroutine SetupActiveSceneRoutine;
        /// <summary>
        /// Number of scene changes made through ChangeScene; passed to the ad pacing check.
        /// </summary>
        int mapLoadingCounter = 0;
        private void SetupActiveScene(Scene scene, LoadSceneMode mode)
        {
            // Stops an unfinished setup before starting a new one so two setups never run at once.
            if (SetupActiveSceneRoutine != null)
            {
                StopCoroutine(SetupActiveSceneRoutine);
            }

            SetupActiveSceneRoutine = StartCoroutine(IESetupActiveScene(scene, mode));
            _gc.greedyManager.FetchNativeUnits();
        }

        private IEnumerator IESetupActiveScene(Scene scene, LoadSceneMode mode)
        {
            // Unsubscribes first so scenes loaded later by other code do not rerun this setup.
            SceneManager.sceneLoaded -= SetupActiveScene;

            EventManager.TriggerEvent(new UIEvent.FullScreenLoading(50, 80, "Setup Scene"));

            // The new scene's data is found by the "SceneData" tag; its OnHit then drives the next
            // ChangeScene.
            _currentSceneData = GameObject.FindWithTag("SceneData").GetComponent<RouteSceneData>();
            if (_currentSceneData == null)
            {
                Debug.LogError("No SceneData in this scene!");
            }
            _currentSceneData.OnHit += RouteSceneData_OnHit;
            _currentSceneData.Initialize();

            //CLOSE TRAVEL GATE
            if (CurrentScene.Name == SourceCity.Name)
            {
                // In the source city, the scene's default entry gate is closed. If there is none,
                // the route is searched for the city after this one, and that city's entry gate is
                // closed.
                Gate gate = _currentSceneData.GetEntryGate();
                if (gate != null)
                {
                    gate.Close();
                }
                else
                {
                    // Takes the entry after the current city in the reversed path; if the current
                    // name is absent, FindIndex gives -1, so index 0 is used, and past the end no
                    // gate is closed.
                    List<string> sortedCities = _gc.database.worldMap.shortest_path(SourceCity.Name, DestinationCity.Name);
                    sortedCities.Reverse();
                    int nextCityIdx = sortedCities.FindIndex(c => c == CurrentScene.Name) + 1;
                    gate = nextCityIdx < sortedCities.Count ? _currentSceneData.GetEntryGate(sortedCities[nextCityIdx]) : null;

                    if (gate != null)
                    {
                        gate.Close();
                    }
                }
            }
            if (_gameplayRoute.IsStationVisited(CurrentScene.Name))
            {
                // A station already visited has the portal of gate "S-01" hidden.
                _currentSceneData.GetGate("S-01").portal.SetActive(false);
            }

            // Three spawn cases: resume from the saved pose, arrive going forward, or return going
            // backward.
            if (isContinue)
            {
                // The gate last entered is closed unless it is "S-01". The target is a new Gate
                // holding only the saved position and angles, so its portal is null and
                // SpawnPlayer places the bus directly.
                Gate lastVisited = _gateVisited.GetLastVisited(true);
                if (lastVisited != null && lastVisited.id != "S-01")
                    _currentSceneData.GetGate(lastVisited.id).Close();

                //restored gate
                target = new Gate();
                target.position = _gameplayState.worldPosition;
                target.activeEulerAngles = _gameplayState.worldEulerAngles;
            }
            else if (!isPrevious)
            {
                // Going forward, the source is the last exit gate from the previous scene and the
                // destination is the track's configured GateId. The source's heading is turned
                // 180° about the up axis so it points back into the new scene. The destination is
                // then recorded as this scene's entry.
                fromGate = _gateVisited.GetLastVisited(false);
                toGate = _currentSceneData.GetGate(_currentTracks[_activeTrackIndex].GateId); //there must be gate then i dont need null check
                if (fromGate != null)
                {
                    fromGate.activeEulerAngles = _currentSceneData.Turn180(fromGate.eulerAngles, Vector3.up);
                }
                target = GetActualGate(fromGate, toGate, _playerBus.transform);
                _gateVisited.Add(toGate, true);
            }
            else
            {
                // Going backward, the source is the last entry gate, which ChangeScene refreshed
                // with the leaving scene's geometry. The destination is this scene's gate matching
                // the last exit. Both last records are then removed, undoing what the forward pass
                // added.
                fromGate = _gateVisited.GetLastVisited(true);
                toGate = _currentSceneData.GetGate(_gateVisited.GetLastVisited(false).id); //there must be gate then i dont need null check
                if (fromGate != null)
                {
                    fromGate.activeEulerAngles = _currentSceneData.Turn180(fromGate.eulerAngles, Vector3.up);
                }
                target = GetActualGate(fromGate, toGate, _playerBus.transform);
                _gateVisited.RemoveLastVisited(true);
                _gateVisited.RemoveLastVisited(false);
            }

            //CLOSE ENTER GATE
            if (_activeTrackIndex == _currentTracks.Count - 1)
            {
                // On the destination track, every gate except the track's own GateId that has a
                // portal and a positive road width is closed.
                List<string> justShowGate = new List<string>();
                justShowGate.Add(_currentTracks[_activeTrackIndex].GateId);

                _currentSceneData.GetGateExcept(justShowGate).ForEach(g =>
                {
                    if (g.portal != null && g.roadWidth > 0)
                    {

                        g.Close();
                    }
                });
            }

            // Velocity-based camera follow is off while the bus is teleported; StartFadeOut
            // re-enables the dynamic variant.
            v_camera.smoothFollow.dynamicFollowVelocity = false;
            v_camera.smoothFollow.followVelocity = false;

            SpawnPlayer(target);

            EventManager.TriggerEvent(new UIEvent.FullScreenLoading(80, 90, "set player position"));

            // Source and visited-station scenes show the departure map; other tracks use their own
            // minimap id.
            if (CurrentScene == SourceCity || _gameplayRoute.IsStationVisited(CurrentScene.Name))
            {
                SetDepartureMinimap();
            }
            else
            {
                string minimapId = _currentMinimaps[_activeTrackIndex];
                SetupMinimap(minimapId);
            }

            if (_trafficController != null)
            {
                _trafficController.GetiTSManager();
            }

            // The county flag is true only for scenes of type GENERAL.
            _gc.isPlayerInCounty = _currentSceneData.sceneType == RouteSceneData.SceneType.GENERAL;
            isPrevious = false;

            EventManager.TriggerEvent(new GameplayEvent.SceneLoaded(scene.name));

            //Do the async stuff here
            if (_gc.gameMode == GameMode.MULTIPLAYER_MODE)
            {
                // Multiplayer holds the loading bar in its 90–95 stage, checking each frame until
                // every player reports ready.
                EventManager.TriggerEvent(new UIEvent.FullScreenLoading(90, 95, "waiting all player ready"));

                while (BOGameObjectHandler.Instance.IsAllPlayerReady == false)
                {
                    yield return null;
                }

                Debug.Log("MULTIPLAYER: All player is ready");

                // The enter gate ids are joined only for the log line below.
                string enterGates = string.Empty;
                for (int k = 0; k < _gameplayRoute.enterGate.Length; k++)
                {
                    enterGates += _gameplayRoute.enterGate[k];
                }
                Debug.Log("ENTER GATES:" + enterGates);


                EventManager.TriggerEvent(new GameplayEvent.AllPlayerReady());
            }

            EventManager.TriggerEvent(new UIEvent.FullScreenLoading(90, 100, "finishing"));

            SetupLicensePlates();

            // Clearing this here limits the saved-pose restore to the first scene set up after
            // Awake.
            if (isContinue) isContinue = false;

            yield return null;
        }

        /// <summary>
        /// Gates passed between the branches of IESetupActiveScene and into SpawnPlayer.
        /// </summary>
        private Gate target;
        private Gate fromGate;
        private Gate toGate;

        /// <summary>
        /// Maps the bus pose relative to the gate it left into the same pose relative to the gate
        /// it arrives by. If either gate is null, as on the first forward load with no exit
        /// recorded, it returns `to` itself.
        /// </summary>
        private Gate GetActualGate(Gate from, Gate to, Transform player)
        {
            Gate gate = new Gate();

            if (from != null && to != null)
            {
                gate.id = to.id;
                gate.roadWidth = to.roadWidth;
                gate.deadZone = to.deadZone;
                gate.portal = to.portal;

                //scale width
                float widthScale = to.roadWidth / from.roadWidth;
                //deadzone multiplier
                float deadZoneMultiplier = to.deadZone / to.roadWidth;

                // With zero heading difference, an offset of (3, 0, 0) scales to (6, 0, 0), then
                // widens by 0.2 × 6 to (7.2, 0, 0) from the destination gate.
                Vector3 offset = player.position - from.position;

                float headingDelta = Mathf.DeltaAngle(from.activeEulerAngles.y, to.activeEulerAngles.y);
                Quaternion turn = Quaternion.AngleAxis(headingDelta, Vector3.up);
                Vector3 turned = turn * offset;
                Vector3 scaled = turned * widthScale;

                Vector3 widened = scaled + deadZoneMultiplier * scaled;

                gate.position = to.position + widened;
                // Height comes from the destination gate alone, so the bus is never placed above
                // or below it by the offset.
                gate.position.y = to.position.y;

                gate.eulerAngles = to.activeEulerAngles;

                // Example: source heading 90°, bus yaw 100° and destination heading 270° give a
                // relative yaw of 10°, so the bus faces 280°; x comes from the gate and z stays 0.
                float busYawToGate = Mathf.DeltaAngle(from.activeEulerAngles.y, player.eulerAngles.y);
                gate.activeEulerAngles.y = to.activeEulerAngles.y + busYawToGate;
                gate.activeEulerAngles.x = to.activeEulerAngles.x;
            }
            else
            {
                gate = to;
            }


            return gate;
        }

        /// <summary>
        /// Runs once when the loading bar completes, removing its own listener, then fades the
        /// camera back in.
        /// </summary>
        private void GameplayLoadingFinished(UIEvent.FullScreenLoadingFinished evt)
        {
            EventManager.RemoveListener<UIEvent.FullScreenLoadingFinished>(GameplayLoadingFinished);

            _gc.GameState = GameState.ON_GOING;

            CameraFade.Instance.CameraFadeAdd();
            CameraFade.Instance.CameraFadeTo(0f, 1f, delegate
            {
                StartFadeOut();
            }, delegate
            {
                EndFadeOut();
            }, null, false);
        }

        /// <summary>
        /// Ends the loading state and saves route, state and restore point for the new track, so a
        /// later resume starts in this scene.
        /// </summary>
        void StartFadeOut()
        {
            isLoading = false;

            v_camera.smoothFollow.dynamicFollowVelocity = true;

            _gc.gameMode.SetRoute(this);
            _gc.gameMode.SetState(this, _gc.playerBus, _gc.todController, _gc.passengerController);
            _gc.gameMode.SetRestorePoint(this, _gc.playerBus, restorePoint);

            _gc.gameMode.SaveRoute();
            _gc.gameMode.SaveState();

            EventManager.TriggerEvent(new GameplayEvent.RouteSceneStartFadeOut());
        }

        /// <summary>
        /// Unpauses the bus only if its engine is on, with a different flag in PORT areas. It also
        /// reapplies the stored velocity, restores controls, dashboard and audio, and re-arms gate
        /// detection.
        /// </summary>
        void EndFadeOut()
        {
            if (v_machine.engineState == VehicleState.ENGINE_ON)
            {
                if (GetCurrentAreaType() == AreaType.PORT)
                {
                    v_rigidbodyPause.SetPause(false, true);
                }
                else
                {
                    v_rigidbodyPause.SetPause(false, false);
                }
            }

            v_rigidbody.velocity = v_rigidbody.transform.TransformDirection(localVelocity);

            // The controller rig stays hidden while the bus is in an SPBU.
            if (!v_machine.inSPBU)
            {
                _gc.uiController.controllerRig.SetActive(true);
            }

            // Waits for the ad refresh delay from the database settings before hiding the floating
            // unit.
            StartCoroutine(_gc.uiController.CarInput.WaitHideFloat(_gc.database.adSetting.greedygame.refreshDelay));
            Debug.Log("routescene wait hide float");
            _gc.uiController.dashboardCanvas.SetActive(true);
            AudioListener.pause = false;

            // Only on the first load, outside an SPBU, is SwitchEngine called as the fade ends.
            if (loadingListener.FullScreenLoading == firstLoadingScreen && !v_machine.inSPBU)
            {
                v_machine.SwitchEngine();
            }

            CameraFade.Instance.CameraFadeDestroy();

            _startDetectPos = true;

            EventManager.TriggerEvent(new GameplayEvent.RouteSceneEndFadeOut());

        }

        /// <summary>
        /// Places the bus: directly at the point when it has no portal, is gate "S-01" or has zero
        /// road width; otherwise 15 units along the portal's forward axis. The spawner is moved
        /// with zero rotation and the bus zeroed under it, so the bus's world angles equal the
        /// target's.
        /// </summary>
        private void SpawnPlayer(Gate point)
        {
            if (point.portal == null || point.id == "S-01" || point.roadWidth == 0)
            {
                if (_gc.gameMode == GameMode.MULTIPLAYER_MODE)
                {
                    if (!isContinue)
                    {
                        // A new multiplayer session uses the player's queue slot. When the slot is
                        // out of range, the player count is clamped to the last spawn point: with
                        // 3 points and 5 players it picks index 2.
                        int posIndex = BOPlayerQueuer.Instance.GetPlayerPosition();
                        if (posIndex >= 0 && posIndex < (_currentSceneData.multiplayerSpawnPos.Length))
                        {
                            Transform posData = _currentSceneData.multiplayerSpawnPos[posIndex];
                            _gc.playerSpawner.transform.position = posData.position;
                            _gc.playerSpawner.transform.eulerAngles = Vector3.zero;
                            _playerBus.transform.eulerAngles = posData.eulerAngles;
                        }
                        else
                        {
                            int count = BOPlayerQueuer.Instance.playingPlayerIds.Count;
                            if (count >= _currentSceneData.multiplayerSpawnPos.Length) count = _currentSceneData.multiplayerSpawnPos.Length - 1;
                            Transform posData = _currentSceneData.multiplayerSpawnPos[count];
                            _gc.playerSpawner.transform.position = posData.position;
                            _gc.playerSpawner.transform.eulerAngles = Vector3.zero;
                            _playerBus.transform.eulerAngles = posData.eulerAngles;
                        }
                    }
                    else
                    {
                        _gc.playerSpawner.transform.position = point.position;
                        _playerBus.transform.localPosition = Vector3.zero;
                        _gc.playerSpawner.transform.eulerAngles = Vector3.zero;
                        _playerBus.transform.eulerAngles = point.activeEulerAngles;
                    }
                }
                else
                {
                    _gc.playerSpawner.transform.position = point.position;
                    _playerBus.transform.localPosition = Vector3.zero;
                    _gc.playerSpawner.transform.eulerAngles = Vector3.zero;
                    _playerBus.transform.eulerAngles = point.activeEulerAngles;
                }
            }
            else
            {
                _gc.playerSpawner.transform.position = point.position + (point.portal.transform.forward * 15);
                _playerBus.transform.localPosition = Vector3.zero;
                _gc.playerSpawner.transform.eulerAngles = Vector3.zero;
                _playerBus.transform.eulerAngles = point.activeEulerAngles;
            }

            // These labels feed the PlayerSpawnedOnPortal event raised below.
            string currentCityLabel = GetCurrentCityLabel();
            string prevCityLabel = GetPrevCityLabel();
            string nextCityLabel = GetNextCityLabel();
            string prevTollLabel = GetPrevTollLabel();
            string nextTollLabel = GetNextTollLabel();
            string stationLabel = GetCurrentStationLabel();
            string trackLabel = GetCurrentTrackLabel();

            GameplayEvent.PlayerSpawnedOnPortal.SpawnAreaProperties spawnedArea = new GameplayEvent.PlayerSpawnedOnPortal.SpawnAreaProperties();
            spawnedArea.CurrentTrackLabel = trackLabel;
            spawnedArea.PrevCityLabel = prevCityLabel;
            spawnedArea.NextCityLabel = nextCityLabel;
            spawnedArea.CurrentStationLabel = stationLabel;
            spawnedArea.NextTollLabel = nextTollLabel;
            spawnedArea.PrevTollLabel = prevTollLabel;
            spawnedArea.CurrentCityLabel = currentCityLabel;
            spawnedArea.HasGate = _currentTracks[_activeTrackIndex].HasGate;

            // A resumed target has no id, so the id of the gate last entered is reported instead.
            if (isContinue)
            {
                Gate lastVisited = _gateVisited.GetLastVisited(true);
                spawnedArea.PortalId = lastVisited.id;
            }
            else
            {
                spawnedArea.PortalId = point.id;
            }

            EventManager.TriggerEvent(new GameplayEvent.PlayerSpawnedOnPortal(spawnedArea));

            v_rigidbody.useGravity = true;
            v_camera.RestoreStateOnEnterRoute();

            // On the first load the restore point is set only on track 0 when nothing was
            // restored; every later load resets it to the new spawn pose.
            if (isFirstLoading)
            {
                if (_activeTrackIndex == 0 && restorePoint.Get().position == Vector3.zero)
                {
                    restorePoint.Set(_playerBus.transform);
                }

                _gc.uiController.CarInput.EnableHUDFloatUnit(true);
            }
            else
            {
                restorePoint.Set(_playerBus.transform);
            }
        }

        /// <summary>
        /// Loads the MinimapData asset on every call. It returns false without logging for an
        /// unknown id, and logs an error only when the asset is missing.
        /// </summary>
        private bool SetupMinimap(string minimapId)
        {
            MinimapData minimapData = Resources.Load("Minimap/" + "MinimapData") as MinimapData;
            if (minimapData != null)
            {
                MinimapModel minimap = minimapData.getMinimap(minimapId);
                if (minimap != null)
                {
                    MinimapCameraUI.Init(minimapData, minimapId, _playerBus.transform);
                    EventManager.TriggerEvent(new UIEvent.MinimapInitialized(MinimapCameraUI));
                    return true;
                }

                return false;
            }

            Debug.LogError("MinimapData wasn't found in resource folder!");
            return false;
        }

        /// <summary>
        /// Moves back one track and unloads the one being left; from index 3 it loads 2 and unloads
        /// 3.
        /// </summary>
        public void LoadPreviousScene()
        {
            isPrevious = true;
            _activeTrackIndex--;
            LoadActiveScene(false, _activeTrackIndex + 1);
            Debug.Log("go to previous scene");
        }

        /// <summary>
        /// Moves on one track and unloads the one being left; from index 2 it loads 3 and unloads
        /// 2.
        /// </summary>
        public void LoadNextScene()
        {
            _activeTrackIndex++;
            LoadActiveScene(false, _activeTrackIndex - 1);
            Debug.Log("go to next scene");
        }

        /// <summary>
        /// With a default entry gate, the city record for the current scene gives the map id.
        /// Otherwise the path lookup from IESetupActiveScene finds the gate toward the next city,
        /// and its departureMapID is used.
        /// </summary>
        public void SetDepartureMinimap()
        {
            Gate gate = _currentSceneData.GetEntryGate();
            if (gate != null)
            {
                City currentCity = Database.GetCity(CurrentScene.Name);
                if (currentCity != null)
                {
                    SetupMinimap(currentCity.mapId);
                }
            }
            else
            {
                List<string> sortedCities = _gc.database.worldMap.shortest_path(SourceCity.Name, DestinationCity.Name);
                sortedCities.Reverse();
                int nextCityIdx = sortedCities.FindIndex(c => c == CurrentScene.Name) + 1;
                gate = nextCityIdx < sortedCities.Count ? _currentSceneData.GetEntryGate(sortedCities[nextCityIdx]) : null;

                if (gate != null)
                {
                    SetupMinimap(gate.departureMapID);
                }
            }
        }

        void OnPassengerDropped(GameplayEvent.DropArea eve)
        {
            SetDepartureMinimap();
        }

        /// <summary>
        /// Removes every subscription made in Awake and LoadActiveScene; the disconnect handler
        /// only when the multiplayer singleton still exists.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.RemoveListener<UIEvent.FullScreenLoadingFinished>(GameplayLoadingFinished);
            EventManager.RemoveListener<GameplayEvent.DropArea>(OnPassengerDropped);

            if (BOMultiplayerAuth.Instance != null)
            {
                BOMultiplayerAuth.Instance.OnPDisconnectedFromPhoton -= OnPDisconnectedFromPhoton;
            }

            OnPlayerLoaded -= PlayerLoaded;
        }
        #region SETUP
        //---------------LICENSE PLATE START---------------
        private string GetCurrentCityLabel()
        {
            // Tracks flagged IsInBetween have no city label and yield an empty string.
            MapTrack track = _currentTracks[_activeTrackIndex];
            if (!track.IsInBetween)
            {
                return track.Label;
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetCurrentTrackLabel()
        {
            // Unlike GetCurrentCityLabel, this returns the label for in-between tracks too.
            MapTrack track = _currentTracks[_activeTrackIndex];
            return track.Label;
        }

        private string GetPrevCityLabel()
        {
            // Scans backward for the nearest track not flagged IsInBetween; empty when none
            // exists, as on track 0.
            for (int i = _activeTrackIndex - 1; i >= 0; i--)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return track.Label;
                }
            }

            return string.Empty;
        }

        private string GetNextCityLabel()
        {
            // Scans forward for the nearest track not flagged IsInBetween; empty on the last
            // track.
            for (int i = _activeTrackIndex + 1; i < _currentTracks.Count; i++)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return track.Label;
                }
            }

            return string.Empty;
        }

        private string GetCurrentCityName()
        {
            // Same rule as GetCurrentCityLabel but returns the track name used for license plates.
            MapTrack track = _currentTracks[_activeTrackIndex];
            if (!track.IsInBetween)
            {
                return track.Name;
            }
            else
            {
                return string.Empty;
            }
        }

        private AreaType GetCurrentAreaType()
        {
            // In-between tracks report INBETWEEN; EndFadeOut compares the result against PORT.
            MapTrack track = _currentTracks[_activeTrackIndex];
            if (!track.IsInBetween)
            {
                return track.AreaType;
            }
            else
            {
                return AreaType.INBETWEEN;
            }
        }

        private string GetPrevCityName()
        {
            // Backward scan returning names rather than labels, for the license plates.
            for (int i = _activeTrackIndex - 1; i >= 0; i--)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return track.Name;
                }
            }

            return string.Empty;
        }

        private string GetNextCityName()
        {
            // Forward scan returning names rather than labels.
            for (int i = _activeTrackIndex + 1; i < _currentTracks.Count; i++)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return track.Name;
                }
            }

            return string.Empty;
        }

        private int GetDistanceToNextCity()
        {
            // Distance is counted in tracks: at index 2 with the next non-in-between track at 5,
            // it returns 3, and 0 when none lies ahead.
            for (int i = _activeTrackIndex + 1; i < _currentTracks.Count; i++)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return Mathf.Abs(i - _activeTrackIndex);
                }
            }

            return 0;
        }

        private int GetDistanceToPrevCity()
        {
            // Same count backward: at index 4 with the previous city at 1, it returns 3.
            for (int i = _activeTrackIndex - 1; i >= 0; i--)
            {
                MapTrack track = _currentTracks[i];
                if (!track.IsInBetween)
                {
                    return Mathf.Abs(_activeTrackIndex - i);
                }
            }

            return 0;
        }

        private string GetPrevTollLabel()
        {
            // Unlike the city scans, this looks for the nearest earlier track whose area type is
            // TOLL.
            for (int i = _activeTrackIndex - 1; i >= 0; i--)
            {
                MapTrack track = _currentTracks[i];
                if (track.AreaType == AreaType.TOLL)
                {
                    return track.Label;
                }
            }

            return string.Empty;
        }

        private string GetNextTollLabel()
        {
            // Forward counterpart: the nearest later TOLL track's label, or empty.
            for (int i = _activeTrackIndex + 1; i < _currentTracks.Count; i++)
            {
                MapTrack track = _currentTracks[i];
                if (track.AreaType == AreaType.TOLL)
                {
                    return track.Label;
                }
            }

            return string.Empty;
        }

        private string GetCurrentStationLabel()
        {
            // Read directly from the current track, including in-between ones.
            MapTrack track = _currentTracks[_activeTrackIndex];
            return track.StationName;
        }

        private void SetupLicensePlates()
        {
            // Runs at the end of scene setup, so names and distances use the new track index.
            string prev = GetPrevCityName();
            string next = GetNextCityName();
            string current = GetCurrentCityName();

            licensePlateSetter.SetupLicensePlates(prev, current, next, GetDistanceToPrevCity(), GetDistanceToNextCity());
        }
        //---------------LICENSE PLATE END---------------
        //----------------Multiplayer START---------------
        void PayMultiplayer()
        {
            // Called from Awake only for new multiplayer sessions. It shows a loading overlay and
            // raises the fee event for the mode, with a result callback and a second callback,
            // both of which hide the overlay.
            if (_gc.gameMode == GameMode.MULTIPLAYER_MODE)
            {
                if (GameMode.MULTIPLAYER_MODE.mode == MultiplayerMode.MultiplayerGameMode.HAPPY_CONVOY)
                {
                    EventManager.TriggerEvent(new UIEvent.ShowLoading("paying multiplayer convoy fee", LoadingMode.Plain));

                    // Only OutOfMoney has its own handling: a popup whose single action leaves
                    // multiplayer. Success and Error just hide the overlay.
                    EventManager.TriggerEvent(new GameplayEvent.PlayMultiplayerConvoy(result =>
                    {
                        if (result == TransactionResult.Success)
                        {

                        }
                        else if (result == TransactionResult.OutOfMoney)
                        {
                            UIEvent.ShowPopup popup = new UIEvent.ShowPopup();
                            popup.parameter = new PopupParam();
                            popup.parameter.mode = PopupMode.Notification;
                            popup.parameter.title = _gc.GetLanguage("multiplayer_popup_monyeinsufficient_title");
                            popup.parameter.message = _gc.GetLanguage("multiplayer_popup_gameplay_monyeinsufficient_text");
                            popup.parameter.actions = new List<PopupAction>{
                                new PopupAction("rest_btnexit_multiplayer", () => {
                                    // Disconnects from Photon before exiting, so the player leaves
                                    // the shared session as well as the game.
                                    PhotonNetwork.Disconnect();
                                    _gc.uiController.ExitGame();
                                }, false, false, null, null, true)
                            };
                            EventManager.TriggerEvent(popup);
                        }
                        else if (result == TransactionResult.Error)
                        {

                        }

                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));

                    }, () =>
                    {
                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                    }));
                }
                else if (GameMode.MULTIPLAYER_MODE.mode == MultiplayerMode.MultiplayerGameMode.LODGER)
                {
                    EventManager.TriggerEvent(new UIEvent.ShowLoading("paying multiplayer lodger fee", LoadingMode.Plain));

                    // Same flow as the convoy fee, for the lodger mode.
                    EventManager.TriggerEvent(new GameplayEvent.PlayMultiplayerLodger(result =>
                    {
                        if (result == TransactionResult.Success)
                        {

                        }
                        else if (result == TransactionResult.OutOfMoney)
                        {
                            UIEvent.ShowPopup popup = new UIEvent.ShowPopup();
                            popup.parameter = new PopupParam();
                            popup.parameter.mode = PopupMode.Notification;
                            popup.parameter.title = _gc.GetLanguage("multiplayer_popup_monyeinsufficient_title");
                            popup.parameter.message = _gc.GetLanguage("multiplayer_popup_gameplay_monyeinsufficient_text");
                            popup.parameter.actions = new List<PopupAction>{
                                new PopupAction("rest_btnexit_multiplayer", () => {
                                    PhotonNetwork.Disconnect();
                                    _gc.uiController.ExitGame();
                                }, false, false, null, null, true)
                            };
                            EventManager.TriggerEvent(popup);
                        }
                        else if (result == TransactionResult.Error)
                        {

                        }

                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                    }, () =>
                    {
                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                    }));
                }
            }
        }
        //----------------Multiplayer END---------------
        //---------------OTHERS START---------------
        private void OnPDisconnectedFromPhoton()
        {
            // Stops any setup still waiting for players to be ready, then returns to the "Main"
            // scene.
            if (SetupActiveSceneRoutine != null)
                StopCoroutine(SetupActiveSceneRoutine);

            GameController.Instance.EndGame("Main");
        }
        //---------------OTHERS END---------------
        #endregion

        Vector3 localVelocity;

        /// <summary>
        /// One-shot trigger read in Update; raises a DropArea event.
        /// </summary>
        public bool doDrop = false;
        /// <summary>
        /// Armed in EndFadeOut and cleared in ChangeScene, so only one gate hit per scene can start
        /// a load.
        /// </summary>
        bool _startDetectPos = false;

    }
}
