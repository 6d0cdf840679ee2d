using UnityEngine;

namespace BusSimulator.CustomEVP
{
	/// <summary>
	/// Deck camera mode that pins the camera to an anchor's position and turns it sideways by a
	/// clamped local yaw, easing back to the driver's preferred yaw after a touch ends.
	/// </summary>
	[System.Serializable]
	public class CameraDeck : CameraMode
	{
		public Transform attachTarget;
		public float maxDriverTurn = 11f, orbitDamping = 1f;
        
		[Range(0f, 1f)]
		public float resetSpeed = 0.02f;
		public float horizontalSpeed = 0.01f;
		public string horizontalAxis = "Mouse X";
        [HideInInspector]
        public float driverPosPref;

		float input = 0f;
        bool beginBack = false;
        bool isBack = false;
        float step = 0f;

		float localOrbitX = 0f;
        float deltaLocalOrbitX = 0f;
        float deltaLocalOrbitStart = 0f;
        bool shouldAdjustDefaultRotation = false;
		/// <summary>
		/// Helper object parented to the anchor, so setting its local yaw yields a world rotation
		/// that follows the anchor's own turning.
		/// </summary>
		GameObject targetChild;

		public override void SetViewConfig (EVP.VehicleViewConfig viewConfig)
		{
			attachTarget = viewConfig.deckView;

			// The child is created once and moved under each new anchor.
			if (targetChild == null) {
				targetChild = new GameObject ();
			}
			targetChild.transform.SetParent (attachTarget);
			targetChild.transform.localRotation = Quaternion.Euler (Vector3.zero);
			targetChild.transform.localPosition = Vector3.zero;
		}

		public override void Reset (Transform self, Transform target, Vector3 targetOffset)
		{
			localOrbitX = 0f;
		}

		public override void Update (Transform self, Transform target, Vector3 targetOffset)
		{
			// The anchor from SetViewConfig takes precedence over the target passed in by the
			// caller.
			if (attachTarget != null) {
				target = attachTarget;
			}

			if (target == null)
				return;
			
			self.position = target.position;

            if (GameController.Instance != null)
            {
                // One-shot request set by AdjustDefaultRotation: snaps the yaw to driverPosPref
                // even outside the ON_GOING state; targetChild must already exist from
                // SetViewConfig.
                if (shouldAdjustDefaultRotation)
                {
                    localOrbitX = driverPosPref;
                    targetChild.transform.localRotation = Quaternion.Euler(0f, localOrbitX, 0f);
                    self.rotation = targetChild.transform.rotation;
                    shouldAdjustDefaultRotation = false;
                    isBack = false;
                    deltaLocalOrbitX = localOrbitX;
                }
                if (GameController.Instance.GameState == Modules.GameState.ON_GOING)
                {
                    input = GetInputForAxis(horizontalAxis);
                    beginBack = shouldBeginBack();
                    if (beginBack)
                    {
                        beginBack = false;
                        isBack = true;
                        // The ease starts from the current yaw, and step restarts at zero.
                        deltaLocalOrbitStart = deltaLocalOrbitX;
                        step = 0f;
                    }
                    // Any axis input cancels the ease, so the player can grab the view mid-return.
                    if (input == 0f && isBack)
                    {
                        step += resetSpeed;
                        deltaLocalOrbitX = Mathf.Lerp(deltaLocalOrbitStart, driverPosPref, step);
                        localOrbitX = deltaLocalOrbitX;
                        // Mathf.Lerp clamps its parameter, so once step reaches 1 the result
                        // equals driverPosPref exactly and this exact comparison ends the return.
                        if (deltaLocalOrbitX == driverPosPref)
                        {
                            isBack = false;
                        }
                    }
                    else
                    {
                        isBack = false;
                        // For example, input 100 with horizontalSpeed 0.01 turns the view 1
                        // degree, opposite to the axis sign.
                        localOrbitX -= input * horizontalSpeed;
                        deltaLocalOrbitX = localOrbitX;
                    }

                    // With maxDriverTurn 11 the yaw stays within -11 to 11 degrees.
                    localOrbitX = Mathf.Clamp(localOrbitX, -maxDriverTurn, maxDriverTurn);

                    targetChild.transform.localRotation = Quaternion.Euler(0f, localOrbitX, 0f);
                    self.rotation = targetChild.transform.rotation;
                }
            }
		}


        bool shouldBeginBack()
        {
            // Only the first touch is checked; its lifting starts the return.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    return true;
                }
            }
            return false;
        }

        public void AdjustDefaultRotation ()
        {
            shouldAdjustDefaultRotation = true;
        }

		public override void RestoreState (Transform self, Transform target, Vector3 targetOffset, bool immediate = true)
		{
			// Resetting zeroes the yaw, which is applied on the next ON_GOING Update.
			Reset (self, target, targetOffset);
		}
	}
}
