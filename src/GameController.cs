using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab;
using System.Text;
using UnityEngine.UI;
using BusSimulator;
using BusSimulator.Core;
using BusSimulator.Modules;
using UnityEngine.SceneManagement;
using BusSimulator.CustomEVP;
using BusSimulator.Vehicle;
using BusSimulator.Online;
using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;
using BusSimulator.Notification;
using PlayFab.ClientModels;


/// <summary>
/// Lives across scene loads as the single shared controller. It spawns the player's bus, keeps the
/// interface text for the chosen language and holds the references that one driving session needs.
/// </summary>
public class GameController : MonoBehaviour
{
    #region Properties

    /**
     *  Globally accessable singleton instance
     */
    public static GameController Instance { get; set; }
    

    /**
     *  Track main game state
     */
    GameState _gameState;
    /// <summary>
    /// The setter calls Enter only when the state really changes, so assigning the current state
    /// again does nothing. Without a spawned bus, the new state gets null instead of the bus's
    /// pause component.
    /// </summary>
    public GameState GameState
    {
        get
        {
            return _gameState;
        }
        set
        {
            if (_gameState != value)
            {
                _gameState = value;

                if (playerBus != null)
                {
                    _gameState.Enter(uiController, playerBus.GetComponent<BUSSIDRigidbodyPause>());
                }
                else
                {
                    _gameState.Enter(uiController, null);
                }
            }
        }
    }


    /**
     *  Backend Script for handling every backend based system
     */
    public BackendListener backendListener;
    public GreedyManager greedyManager;
    public Database database;
    public int gameVersion;
    public bool firstLoginExecuted = false;
    public bool showFullScreenLoading = false;
    public GameStatus lastGameStatus;
    public Dictionary<string, string> language;

    public BusSimulator.Core.Player player;
    [NonSerialized]
    public UserAccountInfo userAccountInfo;

    PlayerTextureCache _textureCache;
    /// <summary>
    /// Created on first access, so callers never get null.
    /// </summary>
    public PlayerTextureCache TextureCache
    {
      get 
      {
        if(_textureCache == null)
        {
          _textureCache = new PlayerTextureCache();
        }
        return _textureCache;
      }
    }

    Texture2D _currentActiveTexture;
    public Texture2D CurrentActiveTexture
    {
        get
        {
            return _currentActiveTexture;
        }
        set
        {
            _currentActiveTexture = value;
        }
    }

    PlayerAudio _playerAudio;
    public PlayerAudio PlayerAudio
    {
        get
        {
            if(_playerAudio == null)
            {
                _playerAudio = new PlayerAudio();
            }

            return _playerAudio;
        }
    }

    /**
     *  Game mode which the game will be start
     *  There are 2 game mode options
     *  Free Mode & Career Mode
     */
    public GameMode gameMode;

    [Header("Gameplay Prefabs")]
    public GameObject uiControllerPrefab;                           // UI Controller prefab
    public GameObject todControllerPrefab;                          // Time of Day Controller prefab
    public GameObject playerQueuerPrefab;                           // Playerqueue, use for hidding the curent player when multiplayer (avoid overlapping bus model)
    public bool isPlayerInCounty { get; set; }                      // Configure the player location is whether in county or city
    public GameObject playerBus { get; set; }                       // Reference for player bus in game
    public GameObject playerSpawner { get; set; }                   // Reference to player spawner
    public PlayerTeleport playerTeleport { get; set; }               // Player telepoort to player spawner
    public UIController uiController { get; set; }                   // Reference to user interface controller
    public DayNightController todController { get; set; }           // Time of Day controller, handle day & night option
    public bool isCrane { get; set; }                               // Global visibilty boolean for showing crane route when player stuck
    public List<string> shortestPath { get; set; }                  // Variable always update shortest path when rebuild the route tracker
    public List<MapMenu.MapTrack> playerTracks { get; set; }        // Player recorded tracks on mapmenu
    public List<string> minimapIDs { get; set; }                    // Player recorded minimap ids on mapmenu

    /**
     *  Menu holder state for operating MenuHolder class
     */
    public Menus.MenuState menuState { get; set; }

    /**
     *  GameMode scene controller
     */
    public RouteSceneController sceneController { get; set; }

    /**
     * Game mode passenger controller
     */
    public PassengerController passengerController { get; set; }


    /***************
     * ITS Settings
     ***************/
    [Header("ITS Settings")]
    public string majorStreamerName;                // Name of major streamer which used in this game

    /***************
     * ITS Stream
     ***************/
    private Streamer majorStreamer;                 // Global access for major streamer
    public string[] streamersName;                  // If major streamer has nested stream, define the stream name here (must be array, often array is {"world"})
    private Streamer[] streamers;                   // Global access for nested streamer

    /***************
     * Dialog Controller
     ***************/
    private int sceneLoadCounter = 0;               // Configure scene loaded closed dialog, for specific dialog will pop up when map loaded first time within the game session
    private GameObject BadWordManagerGO;            // AI bad word detection game object reference

    /***************
     * World Map Loading
     ***************/
    [HideInInspector]
    public int mapLoadingCounter = 0;               // Map loading may call multiple times, it use for make sure not call multiple times

    /***************
    * Default Traffic Settings
     ***************/
    public List<Bus> defaultBusLivery = new List<Bus>();

    /***************
     * Map Speed Multiplier(v1.6b)
     ***************/
    [HideInInspector]
    public float speedMarkup = 1.3f;

    [HideInInspector]
    public bool testRefresh = true;

    /***************
     * Cache Event Trigger
     ***************/
    public bool checkState;
    public bool checkCareerToken;
    public bool clearData = false;

    private bool isEndingGame;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Inspector switches for testing. Each flag is cleared before its action runs, so ticking one
    /// runs the action only once.
    /// </summary>
    void Update()
    {
        // check the current state of game state
        if(checkState)
        {
            checkState = false;
            string oldGameState = string.Empty;
            foreach(var state in GameState.history)
            {
                oldGameState += state.GetType().Name + "-";
            }

            Debug.Log("GameState:" + oldGameState);
        }
        // check the current player token
        if(checkCareerToken)
        {
            checkCareerToken = false;
            if (gameMode == GameMode.CAREER_MODE)
            {
                Debug.Log((gameMode as CareerMode).LastPassengerData.careerToken);
            }
        }
        // clear the cache data
        if(clearData)
        {
            clearData = false;
            // This also removes the stored "GameVersion", so the next launch resets the saved free
            // and career sessions.
            PlayerPrefs.DeleteAll();
        }
    }

    private void Awake()
    {

        LowMemoryCheck.Initialize();

        DG.Tweening.DOTween.Init();
        Debug.logger.logEnabled = false;
        // The first instance survives scene loads and any later copy destroys itself, so Instance
        // always points at the first one.
        if (Instance == null)
        {
            // Make GameController singleton which represent current scene
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            // One time only object
            Destroy(gameObject);
        }

        // let screen will be always on
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // instantiate player
        player = new BusSimulator.Core.Player();

        database.SetWorldMap();

        // check player prefs when user firstime come to the game
        var gameVersionStr = PlayerPrefs.GetString("GameVersion");
        // A missing stored version, or any version that differs from the running build, wipes the
        // saved free and career sessions. The current version is then stored, so this happens once
        // per build.
        if(gameVersionStr == string.Empty || gameVersionStr == null || gameVersionStr != Application.version)
        {
            Debug.Log("player prefs version is null");
            GameMode.FREE_MODE.ResetState();
            GameMode.CAREER_MODE.ResetState();
            PlayerPrefs.SetString("GameVersion", Application.version);
        }
        ModSystem.LoadInstalledVehicleNames();

    }

    /// <summary>
    /// Regaining focus cancels pending notifications. Losing focus saves the session, but only
    /// while play is ongoing or paused and a bus exists, because SetState reads components from the
    /// bus.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            NotificationController.CancelAllNotification();
        }
        else
        {
            if (gameMode != null)
            {
                //karena menu ignore state in this project, maka antisipasi agar ketika menguabh game mode tersimpan dan terbenam
                if (GameState == GameState.ON_GOING || GameState == GameState.ON_PAUSED)
                {
                    if (playerBus != null)
                    {
                        gameMode.SetState(sceneController, playerBus, todController,passengerController);
                        gameMode.SetRain(todController.rainManager.GetComponent<RainGenerator>());
                        gameMode.SaveState();
                    }
                }
            }

            NotificationController.PlantNextStaminaNotification();
        }
    }

    #endregion

    #region Game Controller

    /// <summary>
    /// A null object does nothing. With destroyInactive false, children that are inactive in the
    /// hierarchy are kept.
    /// </summary>
    public void ClearChildren(GameObject obj, bool destroyInactive = true)
    {
        if(obj != null && obj.transform != null) 
        {
            foreach (Transform child in obj.transform)
            {
                if (destroyInactive)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    // Inactive object will not be destroy
                    if (child.gameObject.activeInHierarchy)
                    {
                        Destroy(child.gameObject);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// The flag is cleared before this method returns, so it only blocks calls made while this one
    /// is still running.
    /// </summary>
    public void EndGame(string menuSceneName)
    {
        if (isEndingGame) return;

        isEndingGame = true;

        //设置当前状态
        gameMode.SetState(this.sceneController, playerBus, todController, passengerController);
        gameMode.SetRestorePoint(sceneController, playerBus, sceneController.restorePoint);
        gameMode.SetRain(todController.rainManager.GetComponent<RainGenerator>());

        //停用计时
        sceneController.enabled = false;

        // Back to main menu scene
        SceneManager.LoadScene(menuSceneName);

        isEndingGame = false;
    }

    /// <summary>
    /// Handler for SceneManager.sceneLoaded. It unsubscribes first, so it runs for one scene load
    /// only. The loaded scene must contain an object tagged "SceneStreamer".
    /// </summary>
    public void PrepareGamev2(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= PrepareGamev2;

        sceneController = GameObject.FindGameObjectWithTag("SceneStreamer").GetComponent<BusSimulator.Modules.RouteSceneController>();

        // The online branch does not set isPlayerInCounty, does not enable TriggerMonitor and does
        // not create a passenger controller.
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            //daynight handle by masterclient

            todController = Instantiate(todControllerPrefab).GetComponent<DayNightController>();
            BOGameObjectHandler.Instance.SyncTimeOfDay();

            SpawnPlayer(true);
        }
        else
        {
            //daynight controller
            todController = Instantiate(todControllerPrefab).GetComponent<DayNightController>();

            //aktifkan player bus
            SpawnPlayer();

            // set global to free traveling in the world
            isPlayerInCounty = false;

            //驾驶世界地图，也许会存在*野生*人口bug也说不定。
            playerBus.GetComponent<TriggerMonitor>().enabled = true;

            //Passenger controller
            if (gameMode == GameMode.CAREER_MODE)
            {
                GameObject controllerObject = new GameObject("PassengerController");
                passengerController = controllerObject.AddComponent<PassengerController>();
                passengerController.Init(playerBus);
            }

        }

        //init UI GameObject
        uiController = Instantiate(uiControllerPrefab).GetComponent<UIController>();
        
        CameraFade.Instance.CameraFadeAdd();
        CameraFade.Instance.CameraFadeTo(0.0f, 0.5f);
    }

    // Player first spawn, to prepare the bus that will be used
    public void SpawnPlayer(bool multiplayerMode = false)
    {
        playerSpawner = GameObject.FindWithTag("Spawner");

        if (multiplayerMode)
        {
            ClearChildren(playerSpawner);
            Debug.Log("MULTIPLAYER busid:" + player.selectedBusID);
            // Mod buses load from the mods folder; stock buses from Resources under "Bus/" plus the selected bus id.
            if (ModSystem.IsModVehicleId(player.selectedBusID))
                playerBus = ModSystem.LoadVehicle(player.selectedBusID, true);
            else
                playerBus = Instantiate(Resources.Load("Bus/" + player.selectedBusID)) as GameObject;
            playerBus.transform.SetParent(playerSpawner.transform);
            playerBus.transform.localPosition = Vector3.zero;
            playerBus.transform.localRotation = Quaternion.identity;

            BoxCollider triggerBox = playerBus.GetComponentInChildren<GreedyNativeTrigger>().gameObject.GetComponent<BoxCollider>();

            // The ad trigger box takes its width and depth from the configured radius, and its
            // height is fixed at 3.
            triggerBox.size = new Vector3(database.adSetting.greedygame.radius, 3, database.adSetting.greedygame.radius);

            NetworkCar networkCar = null;
            // The bus is attached only if a network car is already registered under the local
            // player's user id.
            if (BOGameObjectHandler.Instance.NetworkCarDictionary.TryGetValue(PhotonNetwork.player.UserId, out networkCar))
            {
                networkCar.SetComponents(playerBus);
            }
            playerBus.AddComponent<PlayerNetworkCar>();
            sceneController.OnPlayerLoaded.Invoke();
        }
        else
        {
            ClearChildren(playerSpawner);
            if (ModSystem.IsModVehicleId(player.selectedBusID))
            {
                print("Loading mod vehicle");
                playerBus = ModSystem.LoadVehicle(player.selectedBusID, true);
            }
            else
            {
                // Non-mod ids load from Resources under "Bus/".
                playerBus = Instantiate(Resources.Load("Bus/" + player.selectedBusID)) as GameObject;
            }

            playerBus.transform.SetParent(playerSpawner.transform);
            playerBus.transform.localPosition = Vector3.zero;
            playerBus.transform.localRotation = Quaternion.identity;

            //set trigger for greedy game
            GreedyNativeTrigger greedyTrigger = playerBus.GetComponentInChildren<GreedyNativeTrigger>();
            if (greedyTrigger)
            {
                BoxCollider triggerBox = greedyTrigger.gameObject.GetComponent<BoxCollider>();

                triggerBox.size = new Vector3(database.adSetting.greedygame.radius, 3, database.adSetting.greedygame.radius);
            }

            sceneController.OnPlayerLoaded.Invoke();

            todController.rainManager.OnPlayerLoaded.Invoke();

            //destroy network car component to prevent mirror
            NetworkCar networkCar = playerBus.GetComponent<NetworkCar>();
            PhotonView photonView = playerBus.GetComponent<PhotonView>();
            Destroy(networkCar);
            Destroy(photonView);

            VehicleAccessoryController accessories = playerBus.GetComponentInChildren<VehicleAccessoryController>();

            if (accessories != null)
            {
                accessories.SetBusAccessories();
            }
        }

        // change apply live on the bus
        BusTexture bustexture = playerBus.GetComponentInChildren<BusTexture>(true);
        // The livery comes from CurrentActiveTexture, which must be set before spawning.
        bustexture.SetLiveryTexture(_currentActiveTexture);

        // change main camera target to player
        Camera.main.GetComponent<BUSSIDVehicleCameraController>().target = playerBus.transform;

        // Raised last, once the bus is parented, textured and followed by the camera.
        EventManager.TriggerEvent(new GameplayEvent.PlayerLoaded());
    }

    /// <summary>
    /// Lets code that is not a MonoBehaviour run coroutines on this object, which outlives scene
    /// changes.
    /// </summary>
    public Coroutine StartChildCoroutine(IEnumerator coroutineMethod)
    {
        return StartCoroutine(coroutineMethod);
    }

    public void StopChildCoroutine(IEnumerator coroutineMethod)
    {
        StopCoroutine(coroutineMethod);
    }

    public void StopChildCoroutine(Coroutine coroutine)
    {
        StopCoroutine(coroutine);
    }


    /// <summary>
    /// Reads "Lang/&lt;language&gt;" from Resources and falls back to English when that asset is
    /// missing. Each line has the form key=value. Lines without "=" or starting with "#" are
    /// skipped. For a duplicate key the first value is kept and the error is logged.
    /// </summary>
    public void LoadLanguage(SystemLanguage lang)
    {
        if (language == null)
        {
            language = new Dictionary<string, string>();
        }
        else
        {
            language.Clear();
        }

        TextAsset langAsset = Resources.Load("Lang/" + lang) as TextAsset;
        string text = string.Empty;

        if (langAsset == null)
        {
            langAsset = Resources.Load("Lang/" + SystemLanguage.English) as TextAsset;
        }
        text = langAsset.text;

        // Handles both CRLF and LF line endings. Empty lines contain no "=" and are skipped.
        string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IndexOf("=") >= 0 && !lines[i].StartsWith("#"))
            {
                string key = lines[i].Substring(0, lines[i].IndexOf("="));
                // The line is split at the first "=", so the value may itself contain "=". An
                // escaped "\n" becomes a real newline. For example, a="x=y" gives key "a" and
                // value "x=y".
                string value = lines[i].Substring(lines[i].IndexOf("=") + 1, lines[i].Length - lines[i].IndexOf("=") - 1).Replace("\\n", Environment.NewLine);
                if (language.ContainsKey(key) == false)
                {
                    language.Add(key, value);
                }
                else
                {
                    Debug.LogError("Double key of:" + key);
                }
            }
        }
    }

    /// <summary>
    /// An unknown key returns the key itself. The result is null only before the first LoadLanguage
    /// call.
    /// </summary>
    public string GetLanguage(string key)
    {
        if (language != null)
        {
            if (language.ContainsKey(key))
            {
                return language[key];
            }
            else
            {
                return key;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// All references are nulled afterwards, so the null checks elsewhere see no session.
    /// playerTracks and minimapIDs must already be assigned before this runs.
    /// </summary>
    public void ClearGameResidue()
    {
        if (playerBus != null)
        {
            Destroy(playerBus);
        }

        if (playerSpawner != null)
        {
            Destroy(playerSpawner);
        }

        if (playerTeleport != null)
        {
            Destroy(playerTeleport);
        }

        if (uiController != null)
        {
            Destroy(uiController);
        }

        if (todController != null)
        {
            Destroy(todController);
        }

        if (sceneController != null)
        {
            Destroy(sceneController);
        }

        if (passengerController != null)
        {
            Destroy(passengerController);
        }

        playerBus = null;
        playerSpawner = null;
        playerTeleport = null;
        uiController = null;
        todController = null;

        playerTracks.Clear();
        minimapIDs.Clear();

        sceneController = null;
        passengerController = null;
    }


    #endregion

    /// <summary>
    /// With a purchased set, only stock ids in that set are listed. Installed mod vehicles are
    /// always appended as "MOD_" plus their file name, with the mod list reloaded on each call. The
    /// result is sorted, so mod ids end up mixed in with the stock ids.
    /// </summary>
    public static List<string> GetAllBuses(HashSet<string> purchasedBusList = null)
    {
        var buses = Database.GetAllBus();

        List<string> busIds = null;
        
        if (purchasedBusList != null)
        {
            busIds = buses.Where((Bus bus) => purchasedBusList.Contains(bus.id)).Select((Bus bus) => bus.id).ToList();
        }
        else
        {
            busIds = buses.Select((Bus bus) => bus.id).ToList();
        }
        ModSystem.LoadInstalledVehicleNames();
        foreach (ModSystem.InstalledVehicle v in ModSystem.I.installedVehicles)
        {
            busIds.Add("MOD_" + v.fileName);
        }
        busIds.Sort();
        return busIds;
    }
}
