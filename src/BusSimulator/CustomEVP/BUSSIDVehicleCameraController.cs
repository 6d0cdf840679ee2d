using UnityEngine;
using ControlFreak2;

/// <summary>
/// Handles car camera views
/// </summary>
namespace BusSimulator.CustomEVP
{
    public class BUSSIDVehicleCameraController : MonoBehaviour
    {
        /// <summary>
        /// Enum values index m_cameraModes directly, so their order must match the array built in
        /// OnEnable: smoothFollow, attachTo, cameraDeck, followTop, mouseOrbit.
        /// </summary>
        public enum Mode
        {
            SmoothFollow = 0,
            DriverView,
            DeckView,
            FollowTop,
            MouseOrbit,
        }

        public Mode mode;

        // Target to look at
        public Transform target;

        // Adjust the camera position based on target rigidbody center of mass
        public bool followCenterOfMass = true;

        public KeyCode changeCameraKey = KeyCode.C;

        // Utility options
        public CameraAttachTo attachTo = new CameraAttachTo();
        [UnityEngine.Serialization.FormerlySerializedAs("smoothFollowSettings")]
        public CameraSmoothFollow smoothFollow = new CameraSmoothFollow();
        [UnityEngine.Serialization.FormerlySerializedAs("orbitSettings")]
        public CameraMouseOrbit mouseOrbit = new CameraMouseOrbit();
        public EVP.CameraLookAt lookAt = new EVP.CameraLookAt();
        public FollowTop followTop = new FollowTop();
        public CameraDeck cameraDeck = new CameraDeck();

        [HideInInspector] public int totalVehicleCamera = 3;

        CameraMode[] m_cameraModes = new CameraMode[0];

        // Cache
        Transform m_transform;
        Mode m_prevMode;
        bool m_resetMode;
        Transform m_prevTarget;
        Rigidbody m_targetRigidbody;
        Vector3 m_localTargetOffset;
        Vector3 m_targetOffset;

        private void Awake()
        {
            // This is registered in Awake and removed in OnDestroy, so enabling and disabling the
            // component do not add duplicate listeners.
            EventManager.AddListener<GameplayEvent.PlayerLoaded>(SetTotalCamera);
        }

        // Use this for initialization
        private void OnEnable()
        {
            // Cache
            m_transform = GetComponent<Transform>();

            // Set camera system to use
            m_cameraModes = new CameraMode[]
            {
                smoothFollow,
                attachTo,
                cameraDeck,
                followTop,
                mouseOrbit
            };

            for (int i = 0; i < m_cameraModes.Length; i++)
            {
                m_cameraModes[i].Initialize(m_transform);
            }

            AcquireTarget();

            ComputeTargetOffset();
            // The same ordering applies here: m_prevTarget must hold the target as replaced by
            // AcquireTarget.
            m_prevTarget = target;

            m_cameraModes[(int)mode].OnEnable(m_transform, target, m_targetOffset);
            m_cameraModes[(int)mode].Reset(m_transform, target, m_targetOffset);
            m_prevMode = mode;
        }

        private void OnDisable()
        {
            m_cameraModes[(int)m_prevMode].OnDisable(m_transform, target, m_targetOffset);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<GameplayEvent.PlayerLoaded>(SetTotalCamera);
        }

        private void SetTotalCamera(GameplayEvent.PlayerLoaded evt)
        {
            EVP.VehicleViewConfig viewConfig = target.GetComponent<EVP.VehicleViewConfig>();
            // This gives 4 cameras without a deck view and 5 with one. The target must have a
            // VehicleViewConfig.
            if (viewConfig.deckView == null)
            {
                totalVehicleCamera = 4;
            }
            else
            {
                totalVehicleCamera = 5;
            }
        }

        private void LateUpdate()
        {
            if (target != m_prevTarget)
            {
                AcquireTarget();
                // This is assigned after AcquireTarget because that call may swap target to the
                // lookAtPoint. Assigning it before would make the next frame see a change and
                // acquire the target again.
                m_prevTarget = target;
            }

            // Compute world space position and rotation based on target rigidbody local center of mass
            ComputeTargetOffset();

            if (CF2Input.GetKeyDown(changeCameraKey))
            {
                NextCameraMode();
            }

            // Init change when changed in editor
            if (mode != m_prevMode || m_resetMode)
            {
                // Mode changes from NextCameraMode, SetCameraMode or the inspector only take
                // effect here, on the next LateUpdate.
                m_cameraModes[(int)m_prevMode].OnDisable(m_transform, target, m_targetOffset);

                m_cameraModes[(int)mode].OnEnable(m_transform, target, m_targetOffset);
                m_cameraModes[(int)mode].Reset(m_transform, target, m_targetOffset);

                m_prevMode = mode;
                m_resetMode = false;
            }

            m_cameraModes[(int)mode].Update(m_transform, target, m_targetOffset);
        }

        /// <summary>
        /// Reset camera only with smooth follow
        /// Use for introduction race camera
        /// </summary>
        public void ResetSmoothFollowCamera()
        {
            // m_resetMode forces the next LateUpdate to run OnDisable on the active mode, then
            // OnEnable and Reset on smooth follow, even if it was already active.
            m_resetMode = true;
            mode = Mode.SmoothFollow;
            EventManager.TriggerEvent(new GameplayEvent.VehicleCameraChanged(mode));
        }

        public void NextCameraMode()
        {
            if (!enabled)
            {
                return;
            }
            // Steps to the next mode, skipping DeckView when the vehicle has no deck view. For
            // example, DriverView (1) becomes DeckView (2), then FollowTop (3) if there is no
            // deck.
            mode++;

            if (mode == Mode.DeckView)
            {
                //unground vehicle dont have deck view
                EVP.VehicleViewConfig viewConfig = target.GetComponentInParent<EVP.VehicleViewConfig>();
                if (viewConfig.deckView == null)
                {
                    mode++;
                }
            }

            // Stepping past MouseOrbit (4) gives 5, which wraps back to SmoothFollow.
            if((int)mode >= m_cameraModes.Length)
            {
                mode = Mode.SmoothFollow;
            }

            EventManager.TriggerEvent(new GameplayEvent.VehicleCameraChanged(mode));

        }

        public void SetCameraMode(Mode cameraMode)
        {
            mode = cameraMode;
            EventManager.TriggerEvent(new GameplayEvent.VehicleCameraChanged(cameraMode));
        }

        public void ResetCamera()
        {
            if (enabled)
            {
                m_cameraModes[(int)mode].Reset(m_transform, target, m_targetOffset);
            }
        }

        public void SaveStateOnExitRoute()
        {
            if (enabled)
            {
                m_cameraModes[(int)mode].SaveState(m_transform, target, m_targetOffset);
            }
        }

        public void RestoreStateOnEnterRoute()
        {
            if (enabled)
            {
                m_cameraModes[(int)mode].RestoreState(m_transform, target, m_targetOffset);
            }
        }

        public void SetViewConfig(EVP.VehicleViewConfig viewConfig)
        {
            for (int i = 0; i < m_cameraModes.Length; i++)
            {
                m_cameraModes[i].SetViewConfig(viewConfig);
            }
        }

        private void AcquireTarget()
        {
            if (target != null)
            {
                EVP.VehicleViewConfig viewConfig = target.GetComponent<EVP.VehicleViewConfig>();
                if (viewConfig != null)
                {
                    if (viewConfig.lookAtPoint != null)
                    {
                        target = viewConfig.lookAtPoint;
                    }
                    
                    SetViewConfig(viewConfig);
                }
            }

            if (followCenterOfMass && target != null)
            {
                // Only a target that carries a Rigidbody, after any swap to the lookAtPoint, has a
                // center of mass to follow.
                m_targetRigidbody = target.GetComponent<Rigidbody>();
                if (m_targetRigidbody != null)
                    m_localTargetOffset = m_targetRigidbody.centerOfMass;
            }
            else
            {
                m_targetRigidbody = null;
            }
            ResetCamera();
        }

        private void ComputeTargetOffset()
        {
            if (followCenterOfMass && m_targetRigidbody != null)
            {
                // TransformDirection only rotates the local center of mass into world axes. The
                // result is an offset from the target position, not a world point.
                m_targetOffset = target.TransformDirection(m_localTargetOffset);
            }
            else
            {
                m_targetOffset = Vector3.zero;
            }
        }

        public void DefaultAlign()
        {
            m_cameraModes[(int)mode].Initialize(target);
        }
    }

    /// <summary>
    /// Camera that is attach to a specific part of vehicle
    /// Mimic EVP Character controlling style
    /// Use for driver or player view
    /// </summary>
    [System.Serializable]
	public class CameraAttachTo: CameraMode
    {
        //attach target is our target
        public Transform attachTarget;

        //maximum rotation left & right
        public float maxDriverTurn = 11f;


        //adjustable driver prefence position
        [HideInInspector]
        public float driverPosPref;

        public float orbitDamping = 1f;
        private float input;

        [Range(0f, 1f)]
        public float resetSpeed = 0.02f;
        public float horizontalSpeed = 0.01f;
        public string horizontalAxis = "Mouse X";

        private bool beginBack = false;
        private bool isBack = false;
        private float step = 0f;

        private float localOrbitX;
        private float deltaLocalOrbitX;
        private float deltaLocalOrbitStart;

        private bool shouldAdjustDefaultRotation = false;

        private GameObject targetChild = null;

        public override void SetViewConfig(EVP.VehicleViewConfig viewConfig)
        {
            attachTarget = viewConfig.driverView;

            //create new object only one time
            if(targetChild == null)
            {
                // The child is created only once and moved under each new attachTarget.
                targetChild = new GameObject();
            }
            targetChild.transform.SetParent(attachTarget);
            targetChild.transform.localRotation = Quaternion.Euler(Vector3.zero);
            targetChild.transform.localPosition = Vector3.zero;
           
        }
        

        public override void Reset(Transform self, Transform target, Vector3 targetOffset)
        {
            // This requires GameController.Instance and a preference entry for the selected bus.
            // The preference becomes the yaw the view eases back to.
            driverPosPref = GameController.Instance.player.settings.busPreferences.Get(GameController.Instance.player.selectedBusID).driverHPosAdj;

            localOrbitX = driverPosPref;
        }

        public override void Update(Transform self, Transform target, Vector3 targetOffset)
        {
            // Use attach target if not null
            if (attachTarget != null)
            {
                target = attachTarget;
            }

            if (target == null)
            {
                return;
            }

            // Copy target's position and set another rotation
            self.position = target.position;

            //reset to default rotation if we change vehicle
            if(GameController.Instance != null)
            {
                // After a vehicle change the view snaps straight to the preference with no easing,
                // and any pending ease-back is cancelled.
                if (shouldAdjustDefaultRotation)
                {
                    localOrbitX = driverPosPref;
                    targetChild.transform.localRotation = Quaternion.Euler(0, localOrbitX, 0);
                    self.rotation = targetChild.transform.rotation;

                    shouldAdjustDefaultRotation = false;
                    isBack = false;
                    deltaLocalOrbitX = localOrbitX;
                }

                //update rotation if we already race
                if (GameController.Instance.GameState == BusSimulator.Modules.GameState.ON_GOING)
                {

                    input = GetInputForAxis(horizontalAxis);
                    beginBack = shouldBeginBack();

                    // The first touch ending starts an ease-back from the current yaw toward the
                    // preference.
                    if (beginBack)
                    {
                        beginBack = false;
                        isBack = true;
                        deltaLocalOrbitStart = deltaLocalOrbitX;

                        step = 0f;
                    }

                    //camera is not rotating
                    if (input == 0 && isBack)
                    {

                        // Step grows per frame, not per second, and Lerp clamps it at 1. With
                        // resetSpeed 0.02 the yaw reaches the preference after about 50 frames.
                        step = step + resetSpeed;
                        deltaLocalOrbitX = Mathf.Lerp(deltaLocalOrbitStart, driverPosPref, step);
                        localOrbitX = deltaLocalOrbitX;

                        if (deltaLocalOrbitX == driverPosPref)
                        {
                            isBack = false;
                        }

                    }
                    else
                    {
                        //camera rotating
                        isBack = false;
                        // Each unit of axis input lowers yaw by horizontalSpeed. For example,
                        // input 100 at 0.01 turns 1 degree per frame. Any input cancels an
                        // ease-back.
                        localOrbitX = localOrbitX - input * horizontalSpeed;
                        deltaLocalOrbitX = localOrbitX;

                    }

                    // Yaw is limited to plus or minus maxDriverTurn, 11 degrees by default. This
                    // clamp also applies to the preference.
                    localOrbitX = Mathf.Clamp(localOrbitX, -(maxDriverTurn), maxDriverTurn);

                    // The yaw is applied through a child of the attach point, so the head turn is
                    // relative to the vehicle.
                    targetChild.transform.localRotation = Quaternion.Euler(0, localOrbitX, 0);
                    self.rotation = targetChild.transform.rotation;

                }
            }
           
        }

        private bool shouldBeginBack()
        {
           
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    return true;
                }
            }

            return false;
        }

        //if we change vehicle adjust to default rotation
        public void AdjustDefaultRotation()
        {
            shouldAdjustDefaultRotation = true;
        }

        /// <summary>
        /// Saved state is not used. Restoring re-reads the preference, and immediate has no effect.
        /// </summary>
        public override void RestoreState(Transform self, Transform target, Vector3 targetOffset, bool immediate = true)
        {
            Reset(self, target, targetOffset);
        }
    }
}
