/*
 * Drives a bus picker. SetBuses stores the purchased set, builds the browsable list from
 * GameController.GetAllBuses and shows the selected bus, and Up and Down step through that list
 * with wrap-around. Each change starts IEShowBus, which raises a loading overlay and waits for
 * TitleScreenController's LoadBus to finish showing the model. It then updates the id label and
 * applies either the saved custom livery or the default one, plus accessories, on the garage.
 * Subclasses hook in through SetSelectedBus, and other code listens through OnBusChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BusSimulator.Core;
using BusSimulator.BackendController;

public class ChooseBus : MonoBehaviour
{
    protected HashSet<string> purchasedBusList;
    protected List<string> buses;

    private PlayerTextureCache texCache;
    protected string selectedBusId;
    public string SelectedBusId
    {
        get { return selectedBusId; }
    }

    BusLiveryModel busLiveryModel;
    private Bus busData;
    public Text BusIdText;
    /// <summary>
    /// True while IEShowBus runs. Up and Down return early and ShowBus stops the running load before
    /// it starts the next, so only one model load runs at a time.
    /// </summary>
    private bool isLoading = false;
    private Coroutine showBusRoutine;

    [Header("Object References")]
    [SerializeField]
    private LoadBusModel _BusGarage;
    /// <summary>
    /// Finds a LoadBusModel in the scene on first read when none is assigned. IEShowBus reads the
    /// field directly, and Awake fills that field the same way.
    /// </summary>
    public LoadBusModel BusGarage
    {
        get
        {
            if (_BusGarage == null)
                _BusGarage = FindObjectOfType<LoadBusModel>();
            return _BusGarage;
        }
    }
    public bool SavePlayerDataOnDisable;
    public GameObject[] ChooseBusButtons;

    public delegate void onBusChanged(string selectedBusId);
    public onBusChanged OnBusChanged;

    void Awake()
    {
        texCache = GameController.Instance.TextureCache;
        if (_BusGarage == null)
            _BusGarage = FindObjectOfType<LoadBusModel>();
    }
    protected virtual void OnEnable()
    {
        // Clears the selection on every enable, so a bus is chosen again only through SetBuses, Up
        // or Down.
        busLiveryModel = null;
        selectedBusId = string.Empty;
    }

    private void OnDisable()
    {
        // Disabling stops a running IEShowBus, so its flag and loading overlay are released here.
        if (isLoading)
        {
            isLoading = false;
            EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
        }
    }

    private void RefreshFullBusList()
    {
        // Rebuilt before every step from the stored purchased set, so each step uses the current
        // result of GetAllBuses.
        buses = GameController.GetAllBuses(this.purchasedBusList);
    }

    public void SetBuses(HashSet<string> _busList, string _selectedBusId)
    {
        purchasedBusList = _busList;
        RefreshFullBusList();
        selectedBusId = _selectedBusId;
        // Arrow buttons are shown only when there is more than one bus to step through.
        SetChooseButton(buses.Count > 1);
        ChangeBus();
    }

    public void SetChooseButton(bool enable)
    {
        foreach (var go in ChooseBusButtons)
        {
            go.SetActive(enable);
        }
    }

    public virtual void SetSelectedBus()
    {

    }

    public void Up()
    {
        if (isLoading == true)
            return;
        RefreshFullBusList();

        if (buses.Contains(selectedBusId))
        {
            int nextIndex = buses.IndexOf(selectedBusId) + 1;
            // Wraps past the end: with three buses, stepping up from index 2 selects index 0.
            if (nextIndex > (buses.Count - 1))
                nextIndex = 0;
            selectedBusId = buses[nextIndex];
        }
        else
        {
            // A selection that is not in the list, such as the id cleared in OnEnable, falls back
            // to the first bus in the database.
            selectedBusId = GameController.Instance.database.buses[0].id;
        }
        ChangeBus();
    }

    public void Down()
    {
        if (isLoading == true)
            return;
        RefreshFullBusList();

        if (buses.Contains(selectedBusId))
        {
            int previousIndex = buses.IndexOf(selectedBusId) - 1;
            // Wraps before the start: with three buses, stepping down from index 0 selects index
            // 2.
            if (previousIndex < 0)
                previousIndex = buses.Count - 1;
            selectedBusId = buses[previousIndex];
        }
        else
        {
            selectedBusId = GameController.Instance.database.buses[0].id;
        }
        ChangeBus();
    }

    protected void ChangeBus()
    {
        // StartCoroutine runs IEShowBus up to its first yield at once. The overlay is therefore up
        // before SetSelectedBus and OnBusChanged run, while the model and livery are still
        // loading.
        ShowBus();

        SetSelectedBus();
        if (OnBusChanged != null)
            OnBusChanged(selectedBusId);
    }

    void ShowBus()
    {
        // Stops the unfinished load, so only the newest selection gets its label and livery
        // applied.
        if (isLoading == true)
            StopCoroutine(showBusRoutine);
        showBusRoutine = StartCoroutine(IEShowBus());
    }

    IEnumerator IEShowBus()
    {
        isLoading = true;
        EventManager.TriggerEvent(new UIEvent.ShowLoading ( string.Empty, LoadingMode.PlainTransparent, true, null ));
        // Yields one frame after raising the overlay, before starting the model load.
        yield return null;
        bool isFinishShowing = false;
        TitleScreenController.Instance.LoadBus.ShowBus(selectedBusId, () =>
        {
            isFinishShowing = true;
        }, false);
        yield return new WaitWhile(() => isFinishShowing == false);

        busData = Database.GetBus(selectedBusId);
        if (BusIdText != null)
        {
            // Without a database entry the label falls back to the id with any MOD_ prefix
            // removed, so MOD_Coach01 shows as Coach01.
            BusIdText.text = busData != null ? busData.model : selectedBusId.Replace("MOD_", string.Empty);
        }

        busLiveryModel = GameController.Instance.player.settings.customLivery.GetLivery(selectedBusId);

        if (busLiveryModel != null)
        {
            _BusGarage.SetLivery(selectedBusId, busLiveryModel.liveryName, busLiveryModel.liveryFile, false);
        }
        else
        {
            _BusGarage.SetDefaultLivery(selectedBusId);
        }
        _BusGarage.SetBusAccessories(selectedBusId);

        // The overlay is lowered only after the frame with the new livery and accessories has
        // finished.
        yield return new WaitForEndOfFrame();
        EventManager.TriggerEvent(new UIEvent.ShowLoading ( false ));
        isLoading = false;
    }
}
