using BusSimulator.Menu;
using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The title screen of scene Main. It loads the interface language at start and, the first time in a
/// run, logs in to the back end by device id and loads the player's data (offline mode when the back
/// end can't be reached, with the player's data that this device kept); its title menu lets the
/// player choose free, career or multiplayer mode, or open the garage. Choosing a mode makes it the
/// game's mode, enters it, loads its saved session and opens the map, where the route is chosen; an
/// unfinished session is offered to continue or restart first. StartGamev2 then loads the gameplay
/// scene, which GameController prepares once it has loaded.
/// </summary>
public class TitleScreenController : MonoBehaviour
{
    public static TitleScreenController Instance { get; private set; }

    public MenusHolder menuHolder;
    public LoadBusModel LoadBus;

    [Header("Menus")]
    public MenuController mapMenu;
    public MenuController garageMenu;

    // Where BusSimulator.Core.Player keeps the player's data on this device.
    private const string PlayerDataKey = "PlayerData";

    [Header("Gameplay")]
    public string gameplaySceneName = "Gameplay";

    void Awake()
    {
        Instance = this;
        GameController.Instance.LoadLanguage(Application.systemLanguage);
    }

    void Start()
    {
        if (!GameController.Instance.firstLoginExecuted)
        {
            EventManager.TriggerEvent(new UIEvent.ShowLoading("login_title"));
            EventManager.TriggerEvent(new BackendEvent.DeviceIDLogin(true, true, code =>
            {
                EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
            }, () =>
            {
                EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                EventManager.TriggerEvent(new BackendEvent.StartOfflineMode(PlayerPrefs.HasKey(PlayerDataKey)));
            }));
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ChooseFreeMode()
    {
        ChooseMode(GameMode.FREE_MODE);
    }

    public void ChooseCareerMode()
    {
        ChooseMode(GameMode.CAREER_MODE);
    }

    public void ChooseMultiplayerMode()
    {
        ChooseMode(GameMode.MULTIPLAYER_MODE);
    }

    public void OpenGarage()
    {
        menuHolder.Show(garageMenu);
    }

    private void ChooseMode(GameMode mode)
    {
        GameController.Instance.gameMode = mode;
        mode.Enter();
        mode.LoadGameplayState();
        mode.OnContinue = ContinueGame;

        menuHolder.Show(mapMenu);
        menuHolder.SetupNavigator(MenusHolder.NavigatorType.Back);

        if (!mode.IsFinished())
        {
            mode.ShowContinueGamePopup();
        }
    }

    /// <summary>
    /// The continue button of the popup: the saved route is rebuilt on the map and the mode starts on
    /// it.
    /// </summary>
    private void ContinueGame()
    {
        GameMode mode = GameController.Instance.gameMode;
        mapMenu.GetComponent<MapMenu>().RebuildRoute(mode.LastRoute.sourceCity, mode.LastRoute.destinationCity);
        mode.StartGame(true, null, ShowStartError);
    }

    private void ShowStartError()
    {
        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
        Popups.SimplePopup(PopupMode.Error, "fbwarning_title", "popup_startgame_error");
    }

    /// <summary>
    /// Loads the gameplay scene in place of the title; GameController.PrepareGamev2 sets the session
    /// up when it has loaded.
    /// </summary>
    public void StartGamev2(bool isContinue)
    {
        Debug.Log("Start game, continue: " + isContinue);
        EventManager.TriggerEvent(new UIEvent.ShowLoading("loading_game"));
        SceneManager.sceneLoaded += GameController.Instance.PrepareGamev2;
        SceneManager.LoadSceneAsync(gameplaySceneName);
    }
}
