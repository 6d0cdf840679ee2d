using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;
using BusSimulator.CustomEVP;
using BusSimulator.Vehicle;
using Tapdaq;

public class CarInput : MonoBehaviour
{
    // Public Variables
    [Header("Gear")]
    public TouchButtonSpriteAnimator gearAnimator;
    public Sprite forwardGearSprite;
    public Sprite reverseGearSprite;
    [Header("Camera")]
    public Text cameraButtonText;
    [Header("Headlamp")]
    public TouchButtonSpriteAnimator headlampAnimator;
    public Sprite[] headLampSprite;
    [Header("Signals")]
    public Color signalOnColor;
    public Color signalOffColor;
    public TouchButtonSpriteAnimator signalLeftAnimator;
    public TouchButtonSpriteAnimator signalRightAnimator;
    public TouchButtonSpriteAnimator signalHazardAnimator;
    public string gasAxisName = "Vertical";
    public int cameraTotal = 3;
    [Header("Touch Controls")]
    public GameObject dynamicController;
    public TouchSteeringWheel touchSteeringWheel;
    [Header("Float Unit")]
    public Button floatUnitButton;
    public string floatUnitName = "HUDFloat";
    // Private Variables    
    protected bool gearState = true;
    private int gasAxisId;
    private HUDState hudState = HUDState.NORMAL;
    // The HUD's parts that INVISIBLE hid, for NORMAL to show again.
    private readonly List<GameObject> hiddenParts = new List<GameObject>();
    // The fuel run-out that the rewarded ad is shown for.
    private GameplayEvent.FuelRunOut fuelRunOut;

    // Unity Functions
    private void Awake()
    {
        EventManager.AddListener<GameplayEvent.HUDChanged>(OnHUDChanged);
        EventManager.AddListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);
        EventManager.AddListener<GameplayEvent.FuelRunOut>(OnFuelRunOut);
        EventManager.AddListener<GameplayEvent.GameOver>(OnGameOver);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameplayEvent.HUDChanged>(OnHUDChanged);
        EventManager.RemoveListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);
        EventManager.RemoveListener<GameplayEvent.FuelRunOut>(OnFuelRunOut);
        EventManager.RemoveListener<GameplayEvent.GameOver>(OnGameOver);
        RemoveFuelAdDelegates();
    }

    private void OnEnable()
    {
        // Every enable resets to forward gear, so the panel sprite and bus axes match each time.
        SetGearState(true);
    }

    // Public

    /// <summary>
    /// INVISIBLE hides the HUD's parts (the objects under it); NORMAL shows again those it hid.
    /// </summary>
    public void SetState(HUDState state)
    {
        if (state == hudState)
        {
            return;
        }

        hudState = state;
        if (state == HUDState.INVISIBLE)
        {
            foreach (Transform part in transform)
            {
                if (part.gameObject.activeSelf)
                {
                    part.gameObject.SetActive(false);
                    hiddenParts.Add(part.gameObject);
                }
            }
        }
        else
        {
            foreach (GameObject part in hiddenParts)
            {
                if (part != null)
                {
                    part.SetActive(true);
                }
            }
            hiddenParts.Clear();
        }
    }

    /// <summary>
    /// Shows the floating ad button while its GreedyGame unit has an ad (pressing it opens the ad),
    /// or hides it.
    /// </summary>
    public void EnableHUDFloatUnit(bool enable)
    {
        GreedyManager greedyManager = GameController.Instance.greedyManager;
        if (enable)
        {
            greedyManager.RegisterFloatUnit(
                floatUnitButton,
                greedyManager.getUnitID(floatUnitName),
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
        else
        {
            greedyManager.UnregisterFloatUnit(floatUnitButton);
            floatUnitButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After the ads are refreshed the floating ad button stays hidden for delay seconds, then shows
    /// the new campaign's unit.
    /// </summary>
    public IEnumerator WaitHideFloat(float delay)
    {
        EnableHUDFloatUnit(false);
        yield return new WaitForSeconds(delay);
        EnableHUDFloatUnit(true);
    }

    public void SyncHeadlamp(int state)
    {
        if (headlampAnimator != null)
        {
            // state indexes headLampSprite directly and must lie within its length.
            headlampAnimator.SetSprite(headLampSprite[state]);
        }
    }

    public void SyncCarSignals(bool leftOn, bool rightOn, bool hazardOn)
    {
        if (signalLeftAnimator != null)
        {
            signalLeftAnimator.SetColor(leftOn ? signalOnColor : signalOffColor);
        }
        if (signalRightAnimator != null)
        {
            signalRightAnimator.SetColor(rightOn ? signalOnColor : signalOffColor);
        }
        if (signalHazardAnimator != null)
        {
            signalHazardAnimator.SetColor(hazardOn ? signalOnColor : signalOffColor);
        }
    }

    public void SetCameraState(int nowCamera)
    {
        // The camera index is zero-based but shown one-based. Index 0 with cameraTotal 3 reads
        // "1/3".
        nowCamera += 1;
        cameraButtonText.text = nowCamera.ToString() + "/" + cameraTotal.ToString();
    }

    public bool GetGearState()
    {
        return gearState;
    }

    /// <summary>
    /// true means forward gear. The sprite and pedal axes are both updated from it.
    /// </summary>
    public void SetGearState(bool gearState)
    {
        this.gearState = gearState;
        SyncGearAnimator();
        SyncAxisScale();
    }

    // Protected 

    protected void SyncGearAnimator()
    {
        if (gearAnimator == null)
        {
            return;
        }

        gearAnimator.SetSprite(gearState ? forwardGearSprite : reverseGearSprite);
    }

    protected void SyncAxisScale()
    {
        var rig = CF2Input.activeRig;

        // With no active rig, the pedal axes keep their last mapping while the gear sprite still
        // changes.
        if (rig != null)
        {
            // The player bus must carry BUSSIDVehicleStandardInput, or the lines below hit a null
            // reference.
            var busController = GameController.Instance.playerBus.GetComponent<BUSSIDVehicleStandardInput>();
            busController.separateReverse = !gearState;
            // Forward uses Fire2 as throttle and Fire3 as brake. Reverse swaps them, so the same
            // pedal drives the bus backward.
            if (gearState)
            {
                busController.throttleAxis = "Fire2";
                busController.brakeAxis = "Fire3";
            }
            else
            {
                busController.throttleAxis = "Fire3";
                busController.brakeAxis = "Fire2";
            }
        }
    }

    // Private

    /// <summary>
    /// The controlled bus changed a state: the headlamp, signal and gear buttons show it.
    /// </summary>
    private void OnHUDChanged(GameplayEvent.HUDChanged e)
    {
        MachineController machine = e.machine;
        SyncHeadlamp((int)machine.headlamp);
        SyncCarSignals(machine.signalStates == VehicleState.SIGNAL_LEFT,
            machine.signalStates == VehicleState.SIGNAL_RIGHT,
            machine.signalStates == VehicleState.SIGNAL_HAZARD);
        gearState = machine.gearStateForward;
        SyncGearAnimator();
    }

    private void OnVehicleCameraChanged(GameplayEvent.VehicleCameraChanged e)
    {
        SetCameraState((int)e.mode);
    }

    /// <summary>
    /// The run-out popup's ad (career mode): a rewarded video, then the back end resets the career
    /// fuel. The event's callbacks answer the popup; an ad not ready or failing is its error.
    /// </summary>
    private void OnFuelRunOut(GameplayEvent.FuelRunOut e)
    {
        fuelRunOut = e;
        RemoveFuelAdDelegates();
        TapdaqController.OnRewarded += OnFuelAdRewarded;
        TapdaqController.OnError += OnFuelAdFailed;
        if (TapdaqController.IsRewardedVideoReady(string.Empty))
        {
            TapdaqController.ShowAd(TDAdType.REWARDED_VIDEO, string.Empty);
        }
        else
        {
            OnFuelAdFailed();
        }
    }

    private void OnFuelAdRewarded()
    {
        GameplayEvent.FuelRunOut e = fuelRunOut;
        RemoveFuelAdDelegates();
        EventManager.TriggerEvent(new BackendEvent.ResetUserFuel(fuel => e.OnComplete(), e.OnError));
    }

    private void OnFuelAdFailed()
    {
        GameplayEvent.FuelRunOut e = fuelRunOut;
        RemoveFuelAdDelegates();
        e.OnError();
    }

    private void RemoveFuelAdDelegates()
    {
        TapdaqController.OnRewarded -= OnFuelAdRewarded;
        TapdaqController.OnError -= OnFuelAdFailed;
    }

    /// <summary>
    /// Leaving from the run-out popup: the session ends and the title screen comes back.
    /// </summary>
    private void OnGameOver(GameplayEvent.GameOver e)
    {
        GameController.Instance.uiController.ExitGame();
    }
}
