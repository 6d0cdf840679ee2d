using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;
using BusSimulator.CustomEVP;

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
    // Private Variables    
    protected bool gearState = true;
    private int gasAxisId;

    // Unity Functions
    private void OnEnable()
    {
        // Every enable resets to forward gear, so the panel sprite and bus axes match each time.
        SetGearState(true);
    }

    // Public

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
}
