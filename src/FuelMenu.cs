/*
 * Lets the player pick a target fuel level on a slider, then shows the litres to add and their
 * price. Refills are paid with money or earned by watching a Tapdaq rewarded ad. In pay-buy mode
 * the purchase goes out as a GameplayEvent.BuyFuel with success and failure callbacks; otherwise
 * the menu closes and calls StartRefill directly. The ad path subscribes to TapdaqController
 * events, can fall back to an interstitial, and ends in OnPay(false). While the menu is enabled
 * the game is paused, and the previous state is restored when it is disabled.
 */
using BusSimulator.Core;
using BusSimulator.Modules;
using System.Collections.Generic;
using Tapdaq;
using UnityEngine;
using UnityEngine.UI;

public class FuelMenu : MonoBehaviour
{
    /// <summary>
    /// The slider value is the target tank level; the litres bought are that value minus the
    /// current level.
    /// </summary>
    public Slider slider;
    public Text totalFuelText;
    public Text totalPriceText;
    public Button cancelButton;
    public Button payButton;
    public Button adButton;

    /// <summary>
    /// Internal bus tank capacity.
    /// </summary>
    private float _capacity;

    /// <summary>
    /// Current fuel level.
    /// </summary>
    private float _fuelLevel;

    /// <summary>
    /// Remaining fuel to reach tank capacity from fuel level.
    /// </summary>
    private float _fuelNeeded;

    /// <summary>
    /// The delegate to be called when close button pressed.
    /// </summary>
    public System.Action OnCloseMenu;

    /// <summary>
    /// The delegate to be called with the price paid and the resulting fuel level as params.
    /// </summary>
    public System.Action<float, float> StartRefill;

    /// <summary>
    /// The tank capacity value.
    /// </summary>
    public float Capacity
    {
        get
        {
            return _capacity;
        }

        set
        {
            _capacity = value;
            // Rounded to the nearest whole litre, so a capacity of 199.6 gives a slider maximum of
            // 200.
            slider.maxValue = Mathf.RoundToInt(_capacity);
        }
    }

    /// <summary>
    /// The current fuel level value.
    /// </summary>
    public float CurrentLevel
    {
        get
        {
            return _fuelLevel;
        }

        set
        {
            _fuelLevel = value;
            // Once Start has registered the listener, a changed value here fires OnSliderChanged,
            // which resets the litres needed to zero.
            slider.value = _fuelLevel;
        }
    }

    /// <summary>
    /// The fuel needed to reach tank capacity from fuel level.
    /// </summary>
    public float FuelNeeded
    {
        get { return _fuelNeeded; }
    }

    /// <summary>
    /// Called when created/constructed for the first time as it's not been destroyed.
    /// </summary>
    void Awake()
    {
        // Button listeners are added in Awake so they are registered once per object, not on every
        // enable.
        AddButtonListeners();
    }

    /// <summary>
    /// Called once before the first execution of Update.
    /// </summary>
    void Start()
    {
        _capacity = 0;
        // Start runs after the first OnEnable, so the first Initialize happens before this
        // listener exists.
        slider.onValueChanged.AddListener(OnSliderChanged);
    }

    /// <summary>
    /// Called when enabled. It also calls instantly after Awake method when first created.
    /// </summary>
    void OnEnable()
    {
        // Paired with OnDisable, which steps the game state back with Back().
        GameController.Instance.GameState = GameState.ON_PAUSED;
        Initialize();
    }

    /// <summary>
    /// Called when disabled.
    /// </summary>
    void OnDisable()
    {
        GameController.Instance.GameState = GameController.Instance.GameState.Back();
    }

    /// <summary>
    /// Initializes the fuel menu.
    /// </summary>
    void Initialize()
    {
        // Keeps the slider from sitting below the current level, so the amount bought is never
        // negative.
        if (slider.value < _fuelLevel)
            slider.value = _fuelLevel;

        // Example: level 40 and slider 100 give 60 litres needed.
        _fuelNeeded = slider.value - _fuelLevel;
        totalFuelText.text = string.Format("{0,3:0}", _fuelNeeded) + " L";
        // The price is litres times the unit price of the "solar" entry, so 60 litres at 5 shows
        // 300, right-aligned in five characters with no decimals.
        totalPriceText.text = string.Format("{0,5:0}", (slider.value - _fuelLevel) * Database.GetFuel("solar").price);

        // The ad button is shown only in pay-buy mode.
        if (GameController.Instance.gameMode.IsPayBuyFuel())
        {
            adButton.gameObject.SetActive(true);
        }
        else
        {
            adButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Add each buttons with listeners.
    /// </summary>
    void AddButtonListeners()
    {
        cancelButton.onClick.AddListener(() => OnMenuClose());
        // The pay button always passes useMoney true; the ad flow reaches OnPay with false through
        // OnVideoRewarded.
        payButton.onClick.AddListener(() => OnPay(true));
        adButton.onClick.AddListener(WatchRewardedAd);
    }

    /// <summary>
    /// Closes this menu.
    /// </summary>
    void OnMenuClose()
    {
        // Invokes the owner's OnCloseMenu delegate, which must be assigned before any close path
        // runs.
        OnCloseMenu();
    }

    /// <summary>
    /// Starts bus refill, either paid with money or rewarded for free.
    /// </summary>
    /// <param name="useMoney"></param>
    void OnPay(bool useMoney)
    {
        // Nothing happens when no fuel is needed, for example when the slider sits at the current
        // level.
        if (_fuelNeeded > 0)
        {
            if (GameController.Instance.gameMode.IsPayBuyFuel())
            {
                // The loading overlay stays up until one of the two callbacks below hides it.
                EventManager.TriggerEvent(new UIEvent.ShowLoading("processing payment"));
                // Sends the current level, the litres to add and the payment mode; the first
                // callback gets the backend result and the second runs when the request itself
                // fails.
                EventManager.TriggerEvent(new GameplayEvent.BuyFuel("solar", _fuelLevel, _fuelNeeded, useMoney,
                    (JsonDatabase.BuyFuelReturnData result) =>
                    {
                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                        // The menu closes before either the refill or the failure popup, whatever
                        // the result.
                        OnMenuClose();

                        if (result.success)
                        {
                            // Passes the unit price when money was used and 0 for an ad reward.
                            float amountToPay = useMoney ? Database.GetFuel("solar").price : 0;
                            StartRefill(amountToPay, result.currentFuel);
                        }
                        else
                        {
                            EventManager.TriggerEvent(new UIEvent.ShowPopup
                            {
                                mode = PopupMode.Notification,
                                title = "fbwarning_title",
                                message = "popup_buyfuel_failed",
                                actions = new List<PopupAction>
                                {
                                    new PopupAction
                                    {
                                        text = "popup_ok",
                                        isAutoCloseOnCLick = true
                                    }
                                }
                            });
                        }
                    },
                    () =>
                    {
                        // Same close-and-popup handling as an unsuccessful result.
                        OnMenuClose();
                        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));

                        EventManager.TriggerEvent(new UIEvent.ShowPopup
                        {
                            mode = PopupMode.Notification,
                            title = "fbwarning_title",
                            message = "popup_buyfuel_failed",
                            actions = new List<PopupAction>
                            {
                                new PopupAction
                                {
                                    text = "popup_ok",
                                    isAutoCloseOnCLick = true
                                }
                            }
                        });
                    }
                ));
            }
            else
            {
                // Outside pay-buy mode no backend call is made, and StartRefill receives the unit
                // price and -1 as the level.
                OnMenuClose();
                StartRefill(Database.GetFuel("solar").price, -1f);
            }
        }
    }

    /// <summary>
    /// Called when slider value is changed. Updates related UI fields.
    /// </summary>
    /// <param name="value"></param>
    void OnSliderChanged(float value)
    {
        // Setting slider.value here re-enters this method with the clamped value, which then
        // passes the check.
        if (value < _fuelLevel)
            slider.value = _fuelLevel;

        _fuelNeeded = slider.value - _fuelLevel;
        totalFuelText.text = string.Format("{0,3:0}", _fuelNeeded) + " L";
        totalPriceText.text = string.Format("{0,5:0}", (slider.value - _fuelLevel) * Database.GetFuel("solar").price);
    }

    /// <summary>
    /// Removes tap dq ad delegates for various events.
    /// </summary>
    private void RemoveTapdaqDelegates()
    {
        // Unsubscribes all five ad handlers; this runs on error, on reward, on popup close and on
        // the loading overlay's callback.
        TapdaqController.AdAvailable -= LoadAdSuccess;
        TapdaqController.AdNotAvailable -= LoadAdFailed;
        TapdaqController.AdDidDisplay -= CloseAdLoader;
        TapdaqController.OnRewarded -= OnVideoRewarded;
        // Because OnError is bound to this method, any ad error tears down every subscription.
        TapdaqController.OnError -= RemoveTapdaqDelegates;
    }

    /// <summary>
    /// Watches video ad for a free refill.
    /// </summary>
    void WatchRewardedAd()
    {
        // Each handler is removed before being added, so retries from the popup never leave
        // duplicate subscriptions.
        if (GameController.Instance.gameMode.IsPayBuyFuel())
        {
            TapdaqController.AdAvailable -= LoadAdSuccess;
            TapdaqController.AdAvailable += LoadAdSuccess;
            TapdaqController.AdNotAvailable -= LoadAdFailed;
            TapdaqController.AdNotAvailable += LoadAdFailed;
            TapdaqController.AdDidDisplay -= CloseAdLoader;
            TapdaqController.AdDidDisplay += CloseAdLoader;
            TapdaqController.OnRewarded -= OnVideoRewarded;
            TapdaqController.OnRewarded += OnVideoRewarded;
            TapdaqController.OnError -= RemoveTapdaqDelegates;
            TapdaqController.OnError += RemoveTapdaqDelegates;

            // A ready ad is shown at once; otherwise a load starts and LoadAdSuccess shows it when
            // it arrives.
            if (TapdaqController.IsRewardedVideoReady(string.Empty))
            {
                TapdaqController.ShowAd(TDAdType.REWARDED_VIDEO, string.Empty);
            }
            else
            {
                // The loading overlay is given RemoveTapdaqDelegates as its callback.
                EventManager.TriggerEvent(new UIEvent.ShowLoading("Loading ad", LoadingMode.Ad, true, RemoveTapdaqDelegates));
                TapdaqController.LoadAd(TDAdType.REWARDED_VIDEO, string.Empty);
            }
        }
        else
        {
            // Outside pay-buy mode the button refills directly, just as OnPay's non-pay-buy branch
            // does.
            OnMenuClose();
            StartRefill(Database.GetFuel("solar").price, -1f);
        }
    }

    /// <summary>
    /// Unsubscribes itself and shows the loaded ad type, which may be the interstitial fallback,
    /// only while the menu is still active.
    /// </summary>
    private void LoadAdSuccess(TDAdEvent e)
    {
        TapdaqController.AdAvailable -= LoadAdSuccess;
        if (gameObject.activeSelf)
        {
            TapdaqController.ShowAd(e.GetTypeOfEvent(), string.Empty);
        }
    }

    /// <summary>
    /// A rewarded failure either falls back to an interstitial or tears down; a failed interstitial
    /// always tears down and offers a retry.
    /// </summary>
    private void LoadAdFailed(TDAdEvent e)
    {
        if (e.IsRewardedVideoEvent())
        {
            if (GameController.Instance.database.adSetting.enableRvToInterFallback)
            {
                if (TapdaqController.IsInterstitialReady(string.Empty))
                {
                    // The failure handler is removed before an already-ready interstitial is
                    // shown.
                    TapdaqController.AdNotAvailable -= LoadAdFailed;
                    TapdaqController.ShowAd(TDAdType.INTERSTITIAL, string.Empty);
                }
                else
                {
                    // When this load completes, the still-subscribed LoadAdSuccess shows the
                    // interstitial.
                    TapdaqController.LoadAd(TDAdType.INTERSTITIAL, string.Empty);
                }
            }
            else
            {
                // Without the fallback, cleanup, hiding the loader and the retry dialog happen in
                // that order.
                RemoveTapdaqDelegates();
                EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
                PopRetryDialog();
            }
        }
        else if (e.IsInterstitialEvent())
        {
            RemoveTapdaqDelegates();
            EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
            PopRetryDialog();
        }
    }

    /// <summary>
    /// Retry re-enters WatchRewardedAd, which subscribes again; Close only unsubscribes.
    /// </summary>
    private void PopRetryDialog()
    {
        EventManager.TriggerEvent(new UIEvent.ShowPopup
        {
            mode = PopupMode.Error,
            title = "Error",
            message = "Can't load ad",
            actions = new List<PopupAction>
            {
                new PopupAction
                {
                    text = "Retry",
                    function = WatchRewardedAd,
                    isAutoCloseOnCLick = true
                },
                new PopupAction
                {
                    text = "Close",
                    function = RemoveTapdaqDelegates,
                    isAutoCloseOnCLick = true
                }
            }
        });
    }

    /// <summary>
    /// Hides the loading overlay once an ad is on screen.
    /// </summary>
    private void CloseAdLoader(TDAdEvent e)
    {
        TapdaqController.AdDidDisplay -= CloseAdLoader;
        EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
    }

    /// <summary>
    /// Clears every subscription before granting the refill through OnPay(false), which still
    /// requires litres to be needed.
    /// </summary>
    private void OnVideoRewarded()
    {
        TapdaqController.OnRewarded -= OnVideoRewarded;
        RemoveTapdaqDelegates();
        OnPay(false);
    }
}
