/*
 * Shows career-mode popups driven by EventManager events: an income popup with approve and reject
 * bonus choices, a career-complete statistics table and an ad-loader overlay. Listeners are added
 * in Awake and removed in OnDestroy. OnDestroy also unregisters the float-unit button that the
 * complete popup registers with the GreedyManager.
 */
using System.Globalization;
using static UIEvent;
using UnityEngine;
using UnityEngine.UI;
using BusSimulator;

public class CareerInfoMenuContainer : MonoBehaviour
{
    [Header("UI Menu Object")]
    [SerializeField]
    private GameObject incomeMenu;

    [SerializeField]
    private GameObject careerCompleteMenu;
    [SerializeField]
    private GameObject popupAdLoader;

    [Header("Popup Narik")]
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text infoText;
    [SerializeField]
    private Text totalPassengerText;
    [SerializeField]
    private Text totalIncomeText;
    [SerializeField]
    private Text oldIncomeText;
    [SerializeField]
    private Text newIncomeText;
    [SerializeField]
    private Button rejectButton;
    [SerializeField]
    private Button approveButton;
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    [Header("Popup Finish Narik")]
    private Transform tableContainer;
    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private Button okButton;

    [SerializeField]
    private Button floatUnitButton;

    void Awake()
    {
        EventManager.AddListener<ShowIncomePopupUI>(ShowPopupInfo);
        EventManager.AddListener<ShowCareerCompletePopupUI>(ShowPopupInfoComplete);
        EventManager.AddListener<ShowAdLoader>(ShowAdLoader);
    }
    private void Start()
    {
    }

   private void OnDestroy()
    {
        EventManager.RemoveListener<ShowIncomePopupUI>(ShowPopupInfo);
        EventManager.RemoveListener<ShowCareerCompletePopupUI>(ShowPopupInfoComplete);
        EventManager.RemoveListener<ShowAdLoader>(ShowAdLoader);
        GameController.Instance.greedyManager.UnregisterFloatUnit(floatUnitButton);
    }

    /// <summary>
    /// Registers the float button under the "CareerFloat" unit ID; the two callbacks show and hide
    /// the button.
    /// </summary>
    private void ApplyFloatUnit()
    {
        GreedyManager greedyManager = GameController.Instance.greedyManager;

        greedyManager.RegisterFloatUnit(
            floatUnitButton,
            greedyManager.getUnitID("CareerFloat"),
            () =>
            {
                floatUnitButton.gameObject.SetActive(true);
            },
            () =>
            {
                floatUnitButton.gameObject.SetActive(false);
            },
            null);
    }
    private void ShowPopupInfo(ShowIncomePopupUI e)
    {
        // The popup is reused, so old listeners are cleared first; otherwise an earlier event's
        // callbacks would fire too.
        approveButton.onClick.RemoveAllListeners();
        rejectButton.onClick.RemoveAllListeners();
        // Approve runs onBonusTaken and leaves the popup open; reject hides it and runs
        // onComplete.
        approveButton.onClick.AddListener(() =>
        {
            e.onBonusTaken();
        });
        rejectButton.onClick.AddListener(() =>
        {
            incomeMenu.SetActive(false);
            e.onComplete();
        });

        if (e.active == true)
        {
            infoText.GetComponent<MultilanguageText>().SetLanguageParam(new string[] { e.currentStation });
            totalPassengerText.GetComponent<MultilanguageText>().SetLanguageParam(new string[] { e.totalPassenger.ToString() });
            // The "n0" format under the id-ID culture shows no decimals and uses '.' to group
            // thousands; for example, 1234567 becomes "1.234.567".
            totalIncomeText.GetComponent<MultilanguageText>().SetLanguageParam(new string[] { e.totalIncome.ToString("n0", new CultureInfo("id-ID")) });
            oldIncomeText.GetComponent<MultilanguageText>().SetLanguageParam(new string[] { e.totalIncome.ToString("n0", new CultureInfo("id-ID")) });
            // The bonus amount is the total income times Database.bonusMultiplier; for example, a
            // multiplier of 2 on 1000 shows "2.000".
            newIncomeText.GetComponent<MultilanguageText>().SetLanguageParam(new string[] { (e.totalIncome * Database.bonusMultiplier).ToString("n0", new CultureInfo("id-ID")) });

            // The station visit is recorded and saved when the popup shows.
            GameController.Instance.gameMode.LastRoute.VisitStation(GameController.Instance.sceneController.CurrentScene.Name);
            GameController.Instance.gameMode.SaveRoute();
        }

        // e.active both shows and hides the popup; texts and the route save update only when it
        // shows.
        incomeMenu.SetActive(e.active);
    }

    private void ShowPopupInfoComplete(ShowCareerCompletePopupUI e)
    {
        // Registers the float unit each time the complete popup opens.
        ApplyFloatUnit();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            careerCompleteMenu.SetActive(false);
            // The OK button exits the game, then resets the game mode state.
            GameController.Instance.uiController.ExitGame();
            GameController.Instance.gameMode.ResetState();
        });
        // Adds one row under tableContainer for each statistic in the event.
        for (int i = 0; i < e.careerStatistics.Count; i++)
        {
            GameObject go = Instantiate(itemPrefab, tableContainer, false);
            CareerInfoListComponent comp = go.GetComponent<CareerInfoListComponent>();
            comp.SetData(e.careerStatistics[i]);
        }
        careerCompleteMenu.SetActive(true);
    }
    private void ShowAdLoader(ShowAdLoader e)
    {
        popupAdLoader.SetActive(e.show);
    }
    public void ClosePopupAdLoader()
    {
        // Passenger controller delegates are removed before the loader is hidden.
        GameController.Instance.passengerController.RemoveTapdaqDelegates();
        popupAdLoader.SetActive(false);
    }
}
