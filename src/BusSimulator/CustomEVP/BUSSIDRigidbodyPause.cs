/*
 * Freezes and restores a rigidbody vehicle's motion. The pause flag is set through SetPause or by
 * toggling pauseKey outside multiplayer, and FixedUpdate acts on it. In the default mode, the
 * first paused step saves the velocities, makes the body kinematic and disables the vehicle
 * controller and wheel colliders. With IsPauseWithoutKinematic, every paused step instead pulls
 * the transform back toward the pose of the previous step while player input is disabled. On
 * unpause, MoveRigidbody restores physics and reapplies the saved velocity, turned through any yaw
 * change recorded in m_eulerAngles.
 */
using BusSimulator.Modules;
using ControlFreak2;
using UnityEngine;

namespace BusSimulator.CustomEVP
{
	[RequireComponent(typeof(Rigidbody))]
	public class BUSSIDRigidbodyPause : MonoBehaviour
	{
		public bool PausedState
		{
			get
			{
				return this.m_pausedState;
			}
		}

		public bool IsPauseWithoutKinematic
		{
			get
			{
				return this.m_isPauseWithoutKinematic;
			}
			set
			{
				this.m_isPauseWithoutKinematic = value;
			}
		}

		private void OnEnable()
		{
			this.m_rigidbody = base.GetComponent<Rigidbody>();
			this.m_vehicle = base.GetComponent<EVP.VehicleController>();
			this.m_input = base.GetComponent<BUSSIDVehicleStandardInput>();
			this.prevPosition = base.transform.position;
			this.prevRotation = base.transform.rotation;
		}

		private void FixedUpdate()
		{
			// Velocities are saved once per pause, before any mode changes them; the hold without
			// kinematic runs on every step of the pause.
			bool pausing = !this.m_pausedState;
			// pausing is true only on the first paused step, so the velocities saved below come
			// from before the pause changed anything.
			if (this.pause && (pausing || this.m_isPauseWithoutKinematic))
			{
				if (pausing)
				{
					this.m_velocity = this.m_rigidbody.velocity;
					this.m_angularVelocity = this.m_rigidbody.angularVelocity;
				}
				this.m_pausedState = true;
				if (!this.m_isPauseWithoutKinematic)
				{
					this.m_rigidbody.isKinematic = true;
					if (this.m_vehicle)
					{
						this.m_vehicle.enabled = false;
						this.DisableWheelColliders();
					}
				}
				else
				{
					float moved = Vector3.Distance(this.prevPosition, base.transform.position);
					if (moved < 10f)
					{
						// Time.deltaTime inside FixedUpdate is the fixed step, so this keeps
						// mostly the old pose; with a 0.02 s step, a drift from x=0 to x=1 ends at
						// x=0.02. Jumps of 10 units or more are left as they are.
						base.transform.position = Vector3.Lerp(this.prevPosition, base.transform.position, Time.deltaTime);
						base.transform.rotation = Quaternion.Lerp(this.prevRotation, base.transform.rotation, Time.deltaTime);
					}
					if (this.m_vehicle)
					{
						this.m_vehicle.enabled = true;
						this.m_input.enabled = false;
					}
					this.prevPosition = base.transform.position;
					this.prevRotation = base.transform.rotation;
					if (pausing)
					{
						this.ApplyObjectRotation();
					}
				}
			}
			else if (!this.pause && this.m_pausedState)
			{
				// Runs once on the first unpaused step; MoveRigidbody clears m_pausedState, so
				// later steps do nothing.
				this.MoveRigidbody();
			}
		}

		private void MoveRigidbody()
		{
			this.m_rigidbody.isKinematic = false;
			this.m_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			if (this.m_vehicle)
			{
				this.EnableWheelColliders();
				this.m_vehicle.enabled = true;
				this.m_input.enabled = true;
			}
			this.ApplyObjectRotation();
			if (!this._stopOnSpawn)
			{
				// A VelocityChange force adds the saved velocity without regard to mass; SetPause
				// with stopOnSpawn skips this so the vehicle resumes from rest.
				this.m_rigidbody.AddForce(this.m_velocity, ForceMode.VelocityChange);
				this.m_rigidbody.AddTorque(this.m_angularVelocity, ForceMode.VelocityChange);
			}
			this.m_eulerAngles = Vector3.zero;
			this.m_pausedState = false;
		}

		private void ApplyObjectRotation()
		{
			if (this.m_eulerAngles != Vector3.zero)
			{
				// For example, a stored yaw of 10 and a current yaw of 100 give 90, so the saved
				// velocity is turned 90 degrees about up to follow the new heading.
				float yawChange = Mathf.DeltaAngle(this.m_eulerAngles.y, this.m_rigidbody.transform.eulerAngles.y);
				this.m_velocity = Quaternion.AngleAxis(yawChange, Vector3.up) * this.m_velocity;
			}
		}

		private void DisableWheelColliders()
		{
			WheelCollider[] componentsInChildren = base.GetComponentsInChildren<WheelCollider>();
			foreach (WheelCollider wheelCollider in componentsInChildren)
			{
				wheelCollider.enabled = false;
			}
		}

		private void EnableWheelColliders()
		{
			WheelCollider[] componentsInChildren = base.GetComponentsInChildren<WheelCollider>();
			foreach (WheelCollider wheelCollider in componentsInChildren)
			{
				wheelCollider.enabled = true;
			}
		}

		private void Update()
		{
			if (this.m_input.IsControllable && CF2Input.GetKeyDown(this.pauseKey) && GameController.Instance.gameMode != GameMode.MULTIPLAYER_MODE)
			{
				this.pause = !this.pause;
			}
		}

		public void SetPause(bool on, bool stopOnSpawn = false)
		{
			Rigidbody body = base.GetComponent<Rigidbody>();
			// A kinematic pause turns interpolation off and unpausing turns it back on; the
			// non-kinematic mode always keeps interpolation on.
			if (!this.m_isPauseWithoutKinematic)
			{
				if (on)
				{
					if (body != null)
					{
						body.interpolation = RigidbodyInterpolation.None;
					}
				}
				else if (body != null)
				{
					body.interpolation = RigidbodyInterpolation.Interpolate;
				}
			}
			else if (body != null)
			{
				body.interpolation = RigidbodyInterpolation.Interpolate;
			}
			this._stopOnSpawn = stopOnSpawn;
			this.pause = on;
		}

		public void SetVelocity(Vector3 velocity)
		{
			this.m_rigidbody.velocity = velocity;
		}

		public void SetInterpolation(RigidbodyInterpolation interpolation)
		{
			base.GetComponent<Rigidbody>().interpolation = interpolation;
		}

		public bool pause;

		public KeyCode pauseKey = KeyCode.P;

		private Vector3 m_velocity = Vector3.zero;

		private Vector3 m_angularVelocity = Vector3.zero;

		[HideInInspector]
		public Vector3 m_eulerAngles = Vector3.zero;

		private Rigidbody m_rigidbody;

		private bool m_pausedState;

		private Vector3 prevPosition;

		private Quaternion prevRotation;

		private EVP.VehicleController m_vehicle;

		private BUSSIDVehicleStandardInput m_input;

		private bool _stopOnSpawn;

		private bool m_isPauseWithoutKinematic;
	}
}
