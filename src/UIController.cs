using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The interface of a driving session (the prefab GameController instantiates): the driving HUD (the
/// touch controller rig, the dashboard and the HUD's CarInput), leaving the game (its exit button or
/// ExitGame), and the popup and loading panels that answer UIEvent.ShowPopup and UIEvent.ShowLoading.
/// The title screen holds one too, for its popups, with no HUD.
/// </summary>
public class UIController : MonoBehaviour
{
    [Header("Driving HUD")]
    public GameObject controllerRig;
    public GameObject dashboardCanvas;
    public CarInput CarInput;
    public Button exitButton;

    [Header("Popup")]
    public GameObject popupPanel;
    public Image popupBackground;
    public Text popupTitle;
    public Text popupMessage;
    public Transform popupButtons;
    public Button popupCloseButton;
    public Color notificationColor = new Color(0.15f, 0.3f, 0.6f, 1f);
    public Color errorColor = new Color(0.7f, 0.15f, 0.15f, 1f);

    [Header("Loading")]
    public GameObject loadingPanel;
    public Image loadingBackground;
    public Text loadingText;
    public Button loadingCancelButton;

    private PopupParam _popup;
    private bool _pausedByPopup;
    private System.Action _loadingCancel;

    void Awake()
    {
        EventManager.AddListener<UIEvent.ShowPopup>(OnShowPopup);
        EventManager.AddListener<UIEvent.ShowLoading>(OnShowLoading);

        if (exitButton != null)
        {
            exitButton.onClick.AddListener(ExitGame);
        }

        if (popupCloseButton != null)
        {
            popupCloseButton.onClick.AddListener(OnPopupClose);
        }

        if (loadingCancelButton != null)
        {
            loadingCancelButton.onClick.AddListener(OnLoadingCancel);
        }
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<UIEvent.ShowPopup>(OnShowPopup);
        EventManager.RemoveListener<UIEvent.ShowLoading>(OnShowLoading);
    }

    /// <summary>
    /// Ends the session and returns to the title screen (scene Main): the bus's place, the restore
    /// point and the rain are taken, then the mode saves and clears the session's objects.
    /// </summary>
    public void ExitGame()
    {
        GameController gc = GameController.Instance;
        gc.EndGame("Main");
        gc.gameMode.Exit();
    }

    #region Popup

    /// <summary>
    /// Shows the popup, replacing one that is open. Each action becomes a button named after its text
    /// under popupButtons.
    /// </summary>
    private void OnShowPopup(UIEvent.ShowPopup e)
    {
        PopupParam param = e.parameter;
        _popup = param;

        popupTitle.text = Translate(param.title, param.translateLanguage);
        popupMessage.text = Translate(param.message, param.translateLanguage);
        if (popupBackground != null)
        {
            popupBackground.color = param.mode == PopupMode.Error ? errorColor : notificationColor;
        }

        foreach (Transform child in popupButtons)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect at the end of the frame: the old buttons leave the hierarchy now, so
        // the new ones can take their names.
        popupButtons.DetachChildren();

        if (param.actions != null)
        {
            foreach (PopupAction action in param.actions)
            {
                CreateButton(action);
            }
        }

        popupCloseButton.gameObject.SetActive(param.showCloseButton);

        GameController gc = GameController.Instance;
        if (param.pauseGameState && !_pausedByPopup && gc != null && gc.GameState == GameState.ON_GOING)
        {
            gc.GameState = GameState.ON_PAUSED;
            _pausedByPopup = true;
        }

        popupPanel.SetActive(true);
    }

    private void CreateButton(PopupAction action)
    {
        string label = Translate(action.text, action.translateLanguage);

        GameObject buttonObject = new GameObject(ButtonName(action.text));
        buttonObject.transform.SetParent(popupButtons, false);
        Image image = buttonObject.AddComponent<Image>();
        if (action.color.HasValue)
        {
            image.color = action.color.Value;
        }
        Button button = buttonObject.AddComponent<Button>();
        button.targetGraphic = image;
        button.interactable = !action.isDisabled;

        GameObject labelObject = new GameObject("Label");
        labelObject.transform.SetParent(buttonObject.transform, false);
        labelObject.AddComponent<Text>().text = label;

        if (action.buttonImage != null)
        {
            GameObject iconObject = new GameObject(action.buttonImage.spriteName);
            iconObject.transform.SetParent(buttonObject.transform, false);
            Image icon = iconObject.AddComponent<Image>();
            icon.sprite = Resources.Load<Sprite>(action.buttonImage.spriteName);
            icon.rectTransform.anchoredPosition = action.buttonImage.position;
            icon.rectTransform.sizeDelta = action.buttonImage.size;
        }

        button.onClick.AddListener(() =>
        {
            if (action.isAutoCloseOnCLick)
            {
                ClosePopup();
            }

            if (action.function != null)
            {
                action.function();
            }
        });
    }

    private void OnPopupClose()
    {
        PopupParam param = _popup;
        ClosePopup();

        if (param != null && param.closeAction != null)
        {
            param.closeAction();
        }
    }

    /// <summary>
    /// Hides the popup; a pause it made is taken back.
    /// </summary>
    private void ClosePopup()
    {
        popupPanel.SetActive(false);
        _popup = null;

        if (_pausedByPopup)
        {
            _pausedByPopup = false;
            GameController gc = GameController.Instance;
            if (gc != null && gc.GameState == GameState.ON_PAUSED)
            {
                gc.GameState = gc.GameState.Back();
            }
        }
    }

    #endregion

    #region Loading

    /// <summary>
    /// ShowLoading(false) hides the panel. A loader given onCancel offers a cancel button that hides it
    /// and runs onCancel.
    /// </summary>
    private void OnShowLoading(UIEvent.ShowLoading e)
    {
        if (!e.show)
        {
            _loadingCancel = null;
            loadingPanel.SetActive(false);
            return;
        }

        loadingText.text = Translate(e.message, true);
        if (loadingBackground != null)
        {
            Color c = loadingBackground.color;
            c.a = e.mode == LoadingMode.PlainTransparent ? 0f : 0.75f;
            loadingBackground.color = c;
        }

        _loadingCancel = e.onCancel;
        loadingCancelButton.gameObject.SetActive(e.onCancel != null);
        loadingPanel.SetActive(true);
    }

    private void OnLoadingCancel()
    {
        System.Action cancel = _loadingCancel;
        _loadingCancel = null;
        loadingPanel.SetActive(false);

        if (cancel != null)
        {
            cancel();
        }
    }

    #endregion

    /// <summary>
    /// The text for a language key; the key itself when it is not translated or unknown.
    /// </summary>
    private static string Translate(string key, bool translate)
    {
        if (!translate || string.IsNullOrEmpty(key) || GameController.Instance == null)
        {
            return key;
        }

        return GameController.Instance.GetLanguage(key) ?? key;
    }

    private static string ButtonName(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "Button";
        }

        string name = text.Split('\n')[0].Trim();
        return name.Replace('/', '-');
    }
}
