using UnityEngine;
using BusSimulator.Vehicle;

namespace BusSimulator.CustomEVP
{
    /// <summary>
    /// What the stock bus shows of its controls: headlamps, rear (brake, tail) and city lights,
    /// strobes, blinking turn signals and hazards, the reverse lamps, the dashboard indicators, the
    /// doors (opening or closing over doorTime, counted down in DoorTimer), the wipers and their
    /// modes, the rear-view mirrors (rendered in the driver view only, as the player's settings
    /// allow) and rain on the glass. It also holds the door and stair points the passengers walk to.
    /// A mod bus overrides the virtual hooks to drive its own parts instead.
    /// </summary>
    public class BUSSIDVehicleVisualEffects : MonoBehaviour
    {
        [Header("Headlamps")]
        public GameObject nearLight;
        public GameObject farLight;

        [Header("Rear and city lights")]
        public GameObject brakeLights;
        public GameObject tailLights;
        public GameObject cityLights;
        public GameObject reverseLights;

        [Header("Signals and strobes")]
        public GameObject leftSignalLights;
        public GameObject rightSignalLights;
        public float signalInterval = 0.4f;
        public GameObject strobeLights;
        public float strobeInterval = 0.15f;

        [Header("Dashboard indicators")]
        public GameObject nearLightIndicator;
        public GameObject farlightIndicator;
        public GameObject fuelIndicator;
        public GameObject hazardIndicator;
        public GameObject doorIndicator;
        public GameObject parkIndicator;

        [Header("Doors")]
        public Transform[] doors = new Transform[0];
        public Vector3 doorOpenAngles = new Vector3(0f, 90f, 0f);
        public float doorTime = 1.5f;

        [Header("Passenger points")]
        public GameObject frontDoorPoint;
        public GameObject frontStairPoint;
        public GameObject rearDoorPoint;
        public GameObject rearStairsPoint;

        [Header("Wipers")]
        public Transform[] wipers = new Transform[0];
        public float wiperAngle = 80f;
        public float wiperSweepTime = 1.2f;
        public float wiperPause = 3f;

        [Header("Mirrors and glass")]
        public GameObject leftMirror;
        public GameObject rightMirror;
        public GameObject rainGlass;

        [Header("Body")]
        public GameObject vehicleCollider;
        public GameObject vehicleModel;
        public GameObject gps;

        /// <summary>
        /// The rain the bus is in (the rain system sets it), and whether a roof covers it from the rain.
        /// </summary>
        [HideInInspector]
        public BUSSIDRain.State rainDropState = BUSSIDRain.State.NoRain;
        [HideInInspector]
        public bool isCoveredFromRain;

        protected BUSSIDVehicleAudio m_audio;

        /// <summary>
        /// Seconds left of the doors' opening or closing; 0 while they stand still.
        /// </summary>
        public float DoorTimer { get; private set; }

        private BUSSIDVehicleCameraController.Mode m_cameraMode = BUSSIDVehicleCameraController.Mode.SmoothFollow;

        private bool m_leftSignalOn;
        private bool m_rightSignalOn;
        private bool m_hazardOn;
        private bool m_reverseOn;
        private bool m_signalLit;
        private float m_signalTimer;

        private bool m_strobesOn;
        private bool m_strobeLit;
        private float m_strobeTimer;

        private bool m_doorsOpen;
        private Quaternion[] m_doorClosedRotations = new Quaternion[0];

        private MachineController.Wiper m_wiperMode = MachineController.Wiper.Off;
        private float m_wiperPhase;
        private float m_wiperWait;
        private Quaternion[] m_wiperRestRotations = new Quaternion[0];

        private void Awake()
        {
            m_audio = GetComponent<BUSSIDVehicleAudio>();

            m_doorClosedRotations = new Quaternion[doors.Length];
            for (int i = 0; i < doors.Length; i++)
            {
                m_doorClosedRotations[i] = doors[i] != null ? doors[i].localRotation : Quaternion.identity;
            }

            m_wiperRestRotations = new Quaternion[wipers.Length];
            for (int i = 0; i < wipers.Length; i++)
            {
                m_wiperRestRotations[i] = wipers[i] != null ? wipers[i].localRotation : Quaternion.identity;
            }
        }

        private void OnEnable()
        {
            EventManager.AddListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);
        }

        private void OnDisable()
        {
            EventManager.RemoveListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);
        }

        private void Start()
        {
            Initialize();
            OnStart();
        }

        private void Update()
        {
            UpdateSignals();
            UpdateStrobes();
            UpdateDoors();
            UpdateWipers();
            OnUpdate();
        }

        #region Hooks

        /// <summary>
        /// Sets up what the bus's parts give the effects once the bus is built (a mod bus finds its
        /// view point, GPS and model here). The stock bus has them set in its prefab.
        /// </summary>
        public virtual void Initialize()
        {
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Each frame: the rear-view mirrors as the settings and the view allow, and the rain on the
        /// glass.
        /// </summary>
        protected virtual void OnUpdate()
        {
            GameController gc = GameController.Instance;
            bool driverView = m_cameraMode == BUSSIDVehicleCameraController.Mode.DriverView;
            if (gc != null && gc.player != null)
            {
                EnableRearviewMirror(driverView && gc.player.settings.leftRearView, driverView && gc.player.settings.rightRearView);
            }

            Util.SetActiveIfNotNull(rainGlass, rainDropState != BUSSIDRain.State.NoRain && !isCoveredFromRain);
        }

        protected virtual void OnVehicleCameraChanged(GameplayEvent.VehicleCameraChanged evt)
        {
            m_cameraMode = evt.mode;
        }

        public virtual void EnableRearviewMirror(bool leftMirrorActive, bool rightMirrorActive)
        {
            Util.SetActiveIfNotNull(leftMirror, leftMirrorActive);
            Util.SetActiveIfNotNull(rightMirror, rightMirrorActive);
        }

        #endregion

        #region Lights

        /// <summary>
        /// "On" lights the brake lights, "Tail" the dimmer tail lights, "Off" neither.
        /// </summary>
        public void SetBrakeLights(string type)
        {
            int level = LightLevel(type);
            Util.SetActiveIfNotNull(brakeLights, level == 2);
            Util.SetActiveIfNotNull(tailLights, level == 1);
        }

        /// <summary>
        /// "Tail" (or "On") switches the city lights on, "Off" off.
        /// </summary>
        public void SetCityLights(string type)
        {
            SetCityLights(LightLevel(type));
        }

        /// <summary>
        /// 0 switches the city lights off, any higher number on.
        /// </summary>
        public void SetCityLights(int level)
        {
            Util.SetActiveIfNotNull(cityLights, level > 0);
        }

        private static int LightLevel(string type)
        {
            switch (type)
            {
                case "On":
                    return 2;
                case "Tail":
                    return 1;
                default:
                    return 0;
            }
        }

        public void SetStrobes(bool on)
        {
            m_strobesOn = on;
            m_strobeLit = on;
            m_strobeTimer = 0f;
            Util.SetActiveIfNotNull(strobeLights, on);
        }

        /// <summary>
        /// Switches one signal: left, right, hazard (both sides blink) or reverse (the reverse lamps).
        /// While any of them is on, the signal sound ticks (when sounding).
        /// </summary>
        public virtual void TurnSignal(VehicleState state, bool on, bool sounding = true)
        {
            if (state == VehicleState.SIGNAL_LEFT)
            {
                m_leftSignalOn = on;
            }
            else if (state == VehicleState.SIGNAL_RIGHT)
            {
                m_rightSignalOn = on;
            }
            else if (state == VehicleState.SIGNAL_HAZARD)
            {
                m_hazardOn = on;
            }
            else if (state == VehicleState.SIGNAL_REVERSE)
            {
                m_reverseOn = on;
                Util.SetActiveIfNotNull(reverseLights, on);
            }

            if (sounding)
            {
                m_audio.DoSignalsAudio(m_leftSignalOn || m_rightSignalOn || m_hazardOn || m_reverseOn);
            }

            // A signal switched on starts lit.
            if (on)
            {
                m_signalLit = true;
                m_signalTimer = 0f;
            }
            ApplySignalLights();
        }

        private void UpdateSignals()
        {
            if (!(m_leftSignalOn || m_rightSignalOn || m_hazardOn))
            {
                return;
            }

            m_signalTimer += Time.deltaTime;
            if (m_signalTimer >= signalInterval)
            {
                m_signalTimer -= signalInterval;
                m_signalLit = !m_signalLit;
                ApplySignalLights();
            }
        }

        private void ApplySignalLights()
        {
            Util.SetActiveIfNotNull(leftSignalLights, (m_leftSignalOn || m_hazardOn) && m_signalLit);
            Util.SetActiveIfNotNull(rightSignalLights, (m_rightSignalOn || m_hazardOn) && m_signalLit);
        }

        private void UpdateStrobes()
        {
            if (!m_strobesOn)
            {
                return;
            }

            m_strobeTimer += Time.deltaTime;
            if (m_strobeTimer >= strobeInterval)
            {
                m_strobeTimer -= strobeInterval;
                m_strobeLit = !m_strobeLit;
                Util.SetActiveIfNotNull(strobeLights, m_strobeLit);
            }
        }

        /// <summary>
        /// Lets the bus collide with the traffic cars again (after the blinking that follows a respawn).
        /// </summary>
        public void EnableColliderWithTrafficCar()
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Traffic"), false);
        }

        #endregion

        #region Doors and wipers

        /// <summary>
        /// Takes whether the doors are open now and moves them the other way, over doorTime.
        /// </summary>
        public virtual void ToggleDoors(bool open)
        {
            m_doorsOpen = !open;
            DoorTimer = doors.Length > 0 ? doorTime : 0f;
            ApplyDoors();
        }

        private void UpdateDoors()
        {
            if (DoorTimer <= 0f)
            {
                return;
            }

            DoorTimer = Mathf.Max(0f, DoorTimer - Time.deltaTime);
            ApplyDoors();
        }

        private void ApplyDoors()
        {
            float moved = doorTime > 0f ? 1f - DoorTimer / doorTime : 1f;
            float openness = m_doorsOpen ? moved : 1f - moved;
            Quaternion open = Quaternion.Euler(doorOpenAngles);
            for (int i = 0; i < doors.Length; i++)
            {
                if (doors[i] != null)
                {
                    doors[i].localRotation = Quaternion.Slerp(m_doorClosedRotations[i], m_doorClosedRotations[i] * open, openness);
                }
            }
        }

        /// <summary>
        /// Off stops the wipers at rest (a sweep under way is finished), Intermittent sweeps with a
        /// pause of wiperPause between sweeps, Medium sweeps without pause.
        /// </summary>
        public virtual void SetWiperMode(MachineController.Wiper mode)
        {
            m_wiperMode = mode;
            if (mode == MachineController.Wiper.Medium)
            {
                m_wiperWait = 0f;
            }
        }

        private void UpdateWipers()
        {
            if (m_wiperMode == MachineController.Wiper.Off && m_wiperPhase <= 0f)
            {
                return;
            }

            if (m_wiperWait > 0f)
            {
                m_wiperWait -= Time.deltaTime;
                return;
            }

            m_wiperPhase += Time.deltaTime / wiperSweepTime;
            if (m_wiperPhase >= 1f)
            {
                m_wiperPhase = 0f;
                if (m_wiperMode == MachineController.Wiper.Intermittent)
                {
                    m_wiperWait = wiperPause;
                }
            }

            float angle = wiperAngle * Mathf.Sin(m_wiperPhase * Mathf.PI);
            for (int i = 0; i < wipers.Length; i++)
            {
                if (wipers[i] != null)
                {
                    wipers[i].localRotation = m_wiperRestRotations[i] * Quaternion.Euler(0f, 0f, angle);
                }
            }
        }

        #endregion
    }
}
