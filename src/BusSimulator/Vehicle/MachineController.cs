using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MyBox;
using EVP;
using CodeStage.AntiCheat.ObscuredTypes;
using BusSimulator.Core;
using BusSimulator.Modules;
using BusSimulator.CustomEVP;

using ControlFreak2;
#if FACEBOOK_ENABLE
using Facebook.Unity;
#endif
namespace BusSimulator.Vehicle
{
	[RequireComponent(typeof(BUSSIDRigidbodyPause))]
	[RequireComponent(typeof(BUSSIDVehicleVisualEffects))]
	[RequireComponent(typeof(BUSSIDVehicleAudio))]
	[RequireComponent(typeof(VehicleController))]
	public class MachineController : MonoBehaviour
	{
		public enum Series { Old, New, Mod }

		public Series busSeries;

		//============================================
		// Public members
		//============================================

		// Vehicle state
		[HideInInspector]
		public bool inSPBU;

		// Key configurations
		[Header("Key Input")]
		[ReadOnly] public KeyCode turnEngineKey = KeyCode.O;
		[ReadOnly] public KeyCode leftSignalKey = KeyCode.Alpha1;
		[ReadOnly] public KeyCode rightSignalKey = KeyCode.Alpha2;
		[ReadOnly] public KeyCode hazardSignalKey = KeyCode.Alpha3;
		[ReadOnly] public KeyCode headlampKey = KeyCode.Alpha4;
		[ReadOnly] public KeyCode dimKey = KeyCode.Alpha5;
		[ReadOnly] public KeyCode strobeKey = KeyCode.Alpha6;
		[ReadOnly] public KeyCode changeGearKey = KeyCode.G;
		[ReadOnly] public KeyCode toggleDoorKey = KeyCode.T;
		[ReadOnly] public KeyCode wiperKey = KeyCode.LeftAlt;
		[ReadOnly] public KeyCode parkingKey = KeyCode.B;

		// State instance variables.
		public RearLight rearStates;
		public RearLight prevRearState;
		public SignalOff signalStates;
		public DoorClose doorStates;
		public ReverseOff reverseStates;
		public HeadlampOff currentHeadlampStates;
		public StrobesOff currentStrobesStates;
		public PakingBrakeState parkingBrakesState;

		// 0 = Off; 1 = Near; or 2 = Far
		[HideInInspector]
		public Headlamp headlamp = Headlamp.Off;

		[HideInInspector]
		public bool gearStateForward = true;

		public enum Headlamp
		{
			Off, Near, Far, Dim
		}

		public bool isStrobesOn
		{
			get
			{
				return currentStrobesStates == VehicleState.STROBES_ON;
			}
		}


		public BUSSIDVehicleVisualEffects vVisualEffects { get; set; }
		public VehicleController vController { get; set; }
		public BUSSIDVehicleAudio vAudio { get; set; }

		[Header("Fuel")]
		public float capacity = 200;
		public float meterPerLiter;
		public float updateInSeconds;
		private ObscuredFloat _currentValueSecure;
		public ObscuredFloat FuelLevel
		{
			get { return _currentValueSecure; }
		}


		//============================================
		// Private members
		//============================================
		[HideInInspector]
		public Wiper wiperMode;
		public WiperOff wiperState;

		private bool _isAllowStopMachine = true;
		public bool IsAllowStopMachine
		{
			get { return _isAllowStopMachine; }
			set { _isAllowStopMachine = value; }
		}

		private bool _isBlinking = false;
		public bool IsBlinking => _isBlinking;
        
		public bool isParkingBrakeOn
		{ get { return (parkingBrakesState == VehicleState.PARKING_ON); } }

		VehicleState _engineState = VehicleState.ENGINE_OFF;
		public bool isEngineOn
		{ get { return (_engineState == VehicleState.ENGINE_ON); } }
		public VehicleState engineState
		{
			get { return _engineState; }
			set
			{
				if (_engineState != value)
				{
					_engineState = value;
					_engineState.Enter(this);
				}
			}
		}

		// Cached components
		private GameController _gc;
		private BUSSIDRigidbodyPause vBodyPause;
		private BUSSIDVehicleStandardInput vStandardInput;
		private BUSSIDVehicleCameraController vCameraController;
        private bool _defaultFuelIsSet = false;
        private bool _fuelCalculation;
        private Coroutine _fuelUsage;
		public BUSSIDVehicleStandardInput standardInput { get { return vStandardInput; } }

		private int gasAxisId;

		private float perMeterConsumption;

		private HeadlampOff[] headlampStates;
		private Headlamp prevHeadlamp;

		private bool _isNetworkOpponent = false;
		public bool isNetworkOpponent
		{
			get
			{
				return _isNetworkOpponent;
			}
			set
			{
				_isNetworkOpponent = value;
			}
		}

		void Awake()
		{
			_defaultFuelIsSet = false;
			GetComponents();

			headlampStates = new HeadlampOff[] { VehicleState.HEADLAMP_OFF, VehicleState.HEADLAMP_NEAR, VehicleState.HEADLAMP_FAR, VehicleState.HEADLAMP_DIM };

			if (_gc.gameMode == GameMode.CAREER_MODE)
			{
				if (_gc.gameMode.LastFuel == JsonDatabase.GameplayData.EMPTY_FLOAT)
				{
					ResetFuel();
					Debug.Log("career-empty fuel: " + _currentValueSecure);
				}
				else
				{
					_currentValueSecure = _gc.gameMode.LastFuel;
					_defaultFuelIsSet = true;
					Debug.Log("career-pref fuel: " + _currentValueSecure);
				}
			}
			else if (_gc.gameMode == GameMode.FREE_MODE)
			{
				if (_gc.gameMode.LastFuel == JsonDatabase.GameplayData.EMPTY_FLOAT)
				{
					_currentValueSecure = .33333334f * capacity;
					Debug.Log("free-empty fuel: " + _currentValueSecure);
				}
				else
				{
					_currentValueSecure = _gc.gameMode.LastFuel;
					Debug.Log("free-pref fuel: " + _currentValueSecure);
				}
				_defaultFuelIsSet = true;
			}
			//Multiplayer Mode
			else if (_gc.gameMode == GameMode.MULTIPLAYER_MODE)
			{
				if (_gc.gameMode.LastFuel == JsonDatabase.GameplayData.EMPTY_FLOAT)
				{
					_currentValueSecure = .33333334f * capacity;
					Debug.Log("multiplayer-empty fuel: " + _currentValueSecure);
				}
				else
				{
					_currentValueSecure = _gc.gameMode.LastFuel;
					Debug.Log("multiplayer-pref fuel: " + _currentValueSecure);
				}
				_defaultFuelIsSet = true;
			}
		}

		void Start()
		{
			perMeterConsumption = (1 / meterPerLiter);
			_isBlinking = false;
			signalStates = VehicleState.SIGNAL_OFF;
			rearStates = VehicleState.REAR_OFF;
			doorStates = VehicleState.DOOR_CLOSE;
			wiperState = VehicleState.WIPER_OFF;
			reverseStates = VehicleState.REVERSE_OFF;
			currentStrobesStates = VehicleState.STROBES_OFF;
			parkingBrakesState = VehicleState.PARKING_OFF;

			headlampStates[(int)headlamp].Enter(this);
			engineState.Enter(this);
			signalStates.Enter(this);
			rearStates.Enter(this);
			currentStrobesStates.Enter(this);
			parkingBrakesState.Enter(this);
			prevHeadlamp = headlamp;
			prevRearState = rearStates;

			vCameraController = Camera.main.GetComponent<BUSSIDVehicleCameraController>();

			Debug.Log("Start machine controller: " + _currentValueSecure);
		}

		public bool DoSetFuel;
		public float DesiredFuel;

		// Update is called once per frame
		void Update()
		{
			if (DoSetFuel)
			{
				DoSetFuel = false;
				_currentValueSecure = DesiredFuel;
			}

			if (vStandardInput.IsControllable)
			{
				rearStates.HandleInput(this);
				signalStates.HandleInput(this);
				doorStates.HandleInput(this);

				if (busSeries != Series.Old)
				{
					reverseStates.HandleInput(this);
				}

				if (CF2Input.GetKeyDown(headlampKey))
				{
					SwitchHeadlamp();
				}

				if (CF2Input.GetKeyDown(strobeKey))
				{
					ToggleStrobes();
				}

				_engineState.HandleInput(this);
				headlampStates[(int)headlamp].HandleInput(this);
				wiperState.HandleInput(this);
				parkingBrakesState.HandleInput(this);
				vController.handbrakeInput = isParkingBrakeOn ? 1.0f : 0.0f;
			}

			if (_defaultFuelIsSet && !isNetworkOpponent)
			{
				CheckFuel();
			}

			if(headlamp != prevHeadlamp && headlamp != Headlamp.Dim)
			{
				prevHeadlamp = headlamp;
				prevRearState = rearStates;
			}

			if (_isBlinking)
			{
				VehicleState.BLINKING.Update(this);
			}
		}

		#region FUEL_MACHINE

		private void ResetFuel()
		{
			EventManager.TriggerEvent(new BackendEvent.ResetUserFuel(
				(currentFuel) =>
				{
					Debug.Log("Setelah direset, bensin sekarang jadi:" + currentFuel);
					_currentValueSecure = currentFuel;
					_defaultFuelIsSet = true;
				}
				, () =>
				{
					EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam
					{
						mode = PopupMode.Error,
						title = "fbwarning_title",
						message = "warning_craneservice_error_offline",
						actions = new List<PopupAction>
						{
							new PopupAction("popup_ok", () =>
							{
								_gc.uiController.ExitGame();
							})
						}
					}));
				}));
		}

        public void StartFuelCalculation()
        {
			if (!isNetworkOpponent)
			{
				_fuelCalculation = true;
				if (_fuelUsage != null)
					StopCoroutine(_fuelUsage);
				_fuelUsage = StartCoroutine(CalculateUsage());
			}
        }

        public void StopFuelCalculation()
        {
            _fuelCalculation = false;
        }

        IEnumerator CalculateUsage()
        {
            while (_fuelCalculation)
            {
                if (_gc.GameState != GameState.ON_PAUSED)
                {
                    var usage = Mathf.Abs(vController.speed) * updateInSeconds * perMeterConsumption;
                    UpdateFuel(usage * -1);
                    yield return new WaitForSecondsRealtime(updateInSeconds);
                }
                else
                {
                    yield return null;
                }
            }
        }

		#endregion

		public void SwitchEngine()
		{
			if (!enabled)
				return;

			if (engineState == VehicleState.ENGINE_ON)
			{
				engineState = VehicleState.ENGINE_OFF;
			}
			else
			{
				engineState = VehicleState.ENGINE_ON;
			}
		}

		public void SwitchHeadlamp()
		{
			if (!enabled)
				return;

			headlamp++;
			if ((int)headlamp >= headlampStates.Length - 1)
			{
				headlamp = Headlamp.Off;
			}

			ResetHeadlamp();
		}

		public void ToggleStrobes()
		{
			if (!enabled)
				return;

			currentStrobesStates = currentStrobesStates == VehicleState.STROBES_ON ? VehicleState.STROBES_OFF : VehicleState.STROBES_ON;
			currentStrobesStates.Enter(this);
		}

		public void RevertHeadlamp()
		{
			headlamp = prevHeadlamp;
		}

		public void ResetHeadlamp()
		{
			headlampStates[(int)headlamp].Enter(this);
		}

		public void SyncAxis()
		{
			SyncAxisScale();
		}

		protected void SyncAxisScale()
		{
			var activeRig = ControlFreak2.CF2Input.activeRig;
			if (activeRig != null)
			{
				var axis = activeRig.GetAxisConfig(vStandardInput.throttleAndBrakeAxis, ref gasAxisId);
				if (axis != null)
				{
					axis.scale = gearStateForward ? 1 : -1;
				}
				vStandardInput.separateReverse = !gearStateForward;
				if (gearStateForward)
				{
					vStandardInput.throttleAxis = "Fire2";
					vStandardInput.brakeAxis = "Fire3";
				}
				else
				{
					vStandardInput.throttleAxis = "Fire3";
					vStandardInput.brakeAxis = "Fire2";
				}
				vCameraController.smoothFollow.throttleActive = vStandardInput.throttleAxis;
			}
		}

		void GetComponents()
		{
			_gc = GameController.Instance;
			vStandardInput = GetComponent<BUSSIDVehicleStandardInput>();
			vController = GetComponent<VehicleController>();
			vAudio = GetComponent<BUSSIDVehicleAudio>();
			vBodyPause = GetComponent<BUSSIDRigidbodyPause>();
			vVisualEffects = GetComponent<BUSSIDVehicleVisualEffects>();
		}

		public void UpdateFuel(float value)
		{
			var temp = _currentValueSecure + value;
			_currentValueSecure = temp;
		}

		public void SetFuel(float value)
		{
			_currentValueSecure = value;
		}

		private void CheckFuel()
		{
			if (_fuelCalculation && Mathf.RoundToInt(10 * _currentValueSecure) / 10.0f <= 0)
			{
				PopupParam outofFuelParam = new PopupParam();
				outofFuelParam.mode = PopupMode.Notification;
				outofFuelParam.title = "fuelrunout_title";
				outofFuelParam.message = "popupmessage_fuelrunout";
				outofFuelParam.actions = new List<PopupAction>();

				PopupAction.ButtonImage buttonPlaySprite = new PopupAction.ButtonImage();
				buttonPlaySprite.spriteName = "icon_play";
				buttonPlaySprite.position = new Vector2(-28, 0);
				buttonPlaySprite.size = new Vector2(20, 20);

				if (_gc.gameMode == GameMode.CAREER_MODE)
				{
					PopupAction popupGetFuel = new PopupAction("popup_paymentalt_ad", () => TriggerFuelRunOut(),
						false, false, new Color32(0, 188, 32, 255), buttonPlaySprite);
					outofFuelParam.actions.Add(popupGetFuel);
				}

                string priceString = string.Empty;

                if (_gc.gameMode.IsPayFuelExchange())
                    priceString = "Rp " + string.Format(new CultureInfo("id-ID"),"{0:N0}", Database.GetTransactionData("ExchangeEmptyFuel").Value);
                else
                    priceString = GameController.Instance.GetLanguage("popup_paymentalt_free");
				
				string popupPayString = GameController.Instance.GetLanguage("popup_paymentalt_money") +"\n(" + priceString + ")";
					PopupAction popupPayForFuel = new PopupAction(popupPayString, () => ExchangeEmptyFuel(), false, false, null, null, false);
				outofFuelParam.actions.Add(popupPayForFuel);

				PopupAction popupExit = new PopupAction("popup_exit", () =>
				{
					EventManager.TriggerEvent(new GameplayEvent.GameOver());
				});

				outofFuelParam.actions.Add(popupExit);

				EventManager.TriggerEvent(new UIEvent.ShowPopup(outofFuelParam));
				StopFuelCalculation();
				_gc.GameState = GameState.ON_PAUSED;
			}
		}

		/// <summary>
		/// This method will hold the transaction and reset fuel, it can also handle connection error.
		/// </summary>
		private void ExchangeEmptyFuel()
		{
			if (_gc.gameMode.IsPayFuelExchange())
			{
				EventManager.TriggerEvent(new UIEvent.ShowLoading(true));

				EventManager.TriggerEvent(
				new GameplayEvent.MoneyExchangeEmptyFuel(
					(isSuccess) =>
					{
						if (isSuccess)
						{
							EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
							StartFuelCalculation();
							SetFuel(.33333334f * capacity);

							float fuelPrice = Database.GetTransactionData("ExchangeEmptyFuel").Value;
							Player player = GameController.Instance.player;
							player.cash = player.cash - (int)fuelPrice;
						}
						else
						{
							EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
							EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam
							{
								mode = PopupMode.Notification,
								title = "fbwarning_title",
								message = "popup_exchangefuel_failed",
								actions = new List<PopupAction>
								{
									new PopupAction("popup_tryagain", ()=> ExchangeEmptyFuel()),
									new PopupAction("popup_exit", ()=>
									{
										EventManager.TriggerEvent(new GameplayEvent.GameOver());
									})
								}
							}));
						}
					}
					, () =>
					{
						EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
						EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam
						{
							mode = PopupMode.Notification,
							title = "fbwarning_title",
							message = "popup_exchangefuel_failed",
							actions = new List<PopupAction>
								{
									new PopupAction("popup_tryagain", ()=> ExchangeEmptyFuel()),
									new PopupAction("popup_exit", ()=>
									{
										EventManager.TriggerEvent(new GameplayEvent.GameOver());
									})
								}
						}));
					}));
			}
			else
			{
				EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
				StartFuelCalculation();
				SetFuel(.33333334f * capacity);
			}
		}

		private void TriggerFuelRunOut()
		{
			EventManager.TriggerEvent(new UIEvent.ShowLoading("process fuel run out", LoadingMode.Plain));
			EventManager.TriggerEvent(new GameplayEvent.FuelRunOut(
				() =>
				{
					EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
					EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam
					{
						mode = PopupMode.Notification,
						title = "complete_title",
						message = "popup_fuel_ad_exchanged",
						actions = new List<PopupAction>
						{
							new PopupAction("popup_ok", () =>
							{
								SetFuel(.33333334f * capacity);
								StartFuelCalculation();
							})
						}
					}));
				}
				, () =>
				{
					EventManager.TriggerEvent(new UIEvent.ShowLoading(false));
					EventManager.TriggerEvent(new UIEvent.ShowPopup(new PopupParam
					{
						mode = PopupMode.Error,
						title = "fbwarning_title",
						message = "warning_fuelrunout_error",
						actions = new List<PopupAction>
						{
							new PopupAction("popup_tryagain", () =>
							{
								TriggerFuelRunOut();
							}),
							new PopupAction("popup_cancel", () =>
							{
								EventManager.TriggerEvent(new GameplayEvent.GameOver());
							})
						}
					}));
				}));
		}

		public virtual void StopEngine()
		{
			if (vAudio != null)
			{
				float fadeTime = 2f;
				vAudio.DoEngineStopAudio(fadeTime);
			}
		}

		public virtual void StartEngine()
		{
			if (gameObject.activeInHierarchy)
				StartCoroutine(StartEngineProcess());
		}

		IEnumerator StartEngineProcess()
		{
			vAudio.DoEngineStartAudio();
			var oldState = headlamp;
			headlamp = Headlamp.Off;
			ResetHeadlamp();
			yield return new WaitForSeconds(.9f);
			headlamp = oldState;
			ResetHeadlamp();
			yield return new WaitForSeconds(1.6f);
			ResetGearSignal();
			signalStates.Enter(this);
			if (busSeries == Series.New)
			{
				reverseStates.Enter(this);
			}
			vAudio.TurnEngineSound(true);
			vBodyPause.pause = false;
			StartFuelCalculation();
		}

		public void ResetGearSignal(bool isGearChanged = false)
		{
			if (busSeries == Series.Old)
			{
				if (!isGearChanged)
				{
					signalStates = gearStateForward ? VehicleState.SIGNAL_OFF : VehicleState.SIGNAL_REVERSE;
				}
				else
				{
					if (gearStateForward && signalStates == VehicleState.SIGNAL_REVERSE)
					{
						signalStates = VehicleState.SIGNAL_OFF;
					}
					else if (!gearStateForward && signalStates == VehicleState.SIGNAL_OFF)
					{
						signalStates = VehicleState.SIGNAL_REVERSE;
					}
				}
			}
			else
			{
				signalStates = VehicleState.SIGNAL_OFF;
			}
		}

		public void SetBlinkingState(bool on)
		{
            _isBlinking = on;
            if (on)
            {
                VehicleState.BLINKING.Enter(this);                
            }
        }

		public void RandomFuelCrypto()
		{
			_currentValueSecure.RandomizeCryptoKey();
			_currentValueSecure.ApplyNewCryptoKey();
			FuelLevel.ApplyNewCryptoKey();
		}

		public void SetEngineState(VehicleState value, bool ignoreControllerRig = false)
		{
			if (ignoreControllerRig)
			{
				_gc.uiController.controllerRig.SetActive(false);
			}

			_engineState = value;
			_engineState.Enter(this);

			if (ignoreControllerRig)
			{
				_gc.uiController.controllerRig.SetActive(true);
			}
		}

		public virtual void SetHeadlampOff()
		{
			Util.SetActiveIfNotNull(vVisualEffects.nearLight, false);
			Util.SetActiveIfNotNull(vVisualEffects.farLight, false);
			if (busSeries == Series.New)
			{
				Util.SetActiveIfNotNull(vVisualEffects.farlightIndicator, false);
				Util.SetActiveIfNotNull(vVisualEffects.nearLightIndicator, false);
			}
		}

		public virtual void SetHeadlampNear()
		{
			Util.SetActiveIfNotNull(vVisualEffects.nearLight, true);
			Util.SetActiveIfNotNull(vVisualEffects.farLight, false);
			if (busSeries == Series.New)
			{
				Util.SetActiveIfNotNull(vVisualEffects.nearLightIndicator, true);
				Util.SetActiveIfNotNull(vVisualEffects.farlightIndicator, false);
			}
		}

		public virtual void SetHeadlampFar()
		{
			Util.SetActiveIfNotNull(vVisualEffects.nearLight, false);
			Util.SetActiveIfNotNull(vVisualEffects.farLight, true);
			if (busSeries == Series.New)
			{
				Util.SetActiveIfNotNull(vVisualEffects.farlightIndicator, true);
				Util.SetActiveIfNotNull(vVisualEffects.nearLightIndicator, false);
			}
		}

		public virtual void HeadlampDimOff()
		{
		}

		public virtual void HeadlampDimOn()
		{
			vAudio.DoDimmerAudio();
			vVisualEffects.nearLight.SetActive(false);
			vVisualEffects.farLight.SetActive(true);
			vVisualEffects.SetCityLights(1);
		}

		public enum Wiper
		{
			Off, Intermittent, Medium
		}
	}
}
