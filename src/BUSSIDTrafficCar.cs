/*
 * Drives one AI traffic vehicle's reactions to the player and its lights and sounds. Each frame,
 * Update runs the klaxon, high-beam and oncoming-player checks, then the overtaking check. Each of
 * these slows the car through SetForcedThrottle and restores it through ReleaseForcedThrottle.
 * Player detection sphere-casts a fan of rays built once in Start. Lights are shown by writing
 * emission colours into renderer materials, with child flare objects toggled alongside. The
 * day/night controller switches headlights through TurnLight, subscribed in Awake and removed in
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BUSSIDTrafficCar : MonoBehaviour
{
	public BUSSIDTrafficCar.CarType Type;

	private TSSimpleCar _itsSimpleCar;

	[HideInInspector]
	public TSNavigation itsNavigation;

	private DayNightController _todController;

	private BUSSIDTrafficAI _bussidTrafficAI;

	[Space(5f)]
	[Header("Lights")]
	public Renderer brakeLight;

	public Renderer headLight;

	public Renderer leftSignal;

	public Renderer rightSignal;

	public GameObject headLightEffect;

	public Renderer sirenLight;

	public Color brakeOn;

	public Color signalOn;

	public Color cityOn;

	/// <summary>
	/// One shared wait object serves every blinking coroutine on every car, so each toggle is 0.2 s
	/// apart and a full blink cycle takes 0.4 s.
	/// </summary>
	private static WaitForSeconds blinkWait = new WaitForSeconds(0.2f);

	/// <summary>
	/// Set only by the callback handed to SetOffset in SetAside, and cleared by the callback of the
	/// offset reset in DetectKlaxoner; DetectKlaxoner holds the slow throttle only while it is
	/// true.
	/// </summary>
	private bool isAside;

	[Space(5f)]
	[Header("Klaxoned properties")]
	public float KlaxonedCarOffset = -4f;

	public float KlaxonedCarTime = 4f;

	public float CastRadius = 1f;

	public float KlaxonCarDetectOffset = 2f;

	[Tooltip("Car's throttle when being klaxoned")]
	public float AsideForcedThrottle = 0.2f;

	private GameObject klaxonerObj;

	/// <summary>
	/// Distance to the klaxoning object when SetAside ran; the car returns to its lane once the
	/// klaxoner is more than KlaxonCarDetectOffset farther than this.
	/// </summary>
	private float firstKlaxonerDistance;

	private float currentKlaxonerDistance;

	[SerializeField]
	private AudioSource KlaxonAudioSource;

	[SerializeField]
	private List<AudioClip> KlaxonSounds = new List<AudioClip>();

	public LayerMask PlayerLayer;

	private bool isBeamed;

	/// <summary>
	/// Set after the first beamed frame in which the player is actually detected; from then on the
	/// car stays slowed only while detection keeps succeeding.
	/// </summary>
	private bool isDimmerSeen;

	[Header("Other car rotation detection")]
	public float MinRotationTolerance;

	public float MaxRotationTolerance = 90f;

	/// <summary>
	/// Filled by InitializeRay with RayCount child transforms of DimRayStartPos; DetectPlayer casts
	/// toward each of them in turn.
	/// </summary>
	private Transform[] DimRayTargets;

	public Transform DimRayStartPos;

	private int CheckPlayerLaneLength = 20;

	private int RayCount = 20;

	private float RayOffset = 0.1f;

	private float DetectPlayerFrontDistance = 50f;

	private Coroutine playKlaxonRoutine;

	private int MAX_KLAXON_RANDOM_TRY = 10;

	private bool checkMeetPlayer;

	[Header("Driver (motorcycle only)")]
	[Space(5f)]
	public GameObject legOnTop;

	public GameObject legOnBttom;

	public Action OnSignalChanged;

	private AIBody _aiBody;

	private AudioSource _engineAudioSource;

	private AudioSource _sirenAudioSource;

	public float overtakeVolume = 1f;

	private float initMaxAcceleration;

	private float initMaxSpeed;

	private bool initialized;

	private bool brake;

	private GameObject[] flares;

	/// <summary>
	/// One counter per LightType value; turning a signal off increments its slot, which ends every
	/// LightBlinking coroutine started before that.
	/// </summary>
	private int[] blinking = new int[6];

	private bool overtaking;

	/// <summary>
	/// Integer speed at the last motorcycle leg switch; it is updated only when the speed crosses
	/// zero, so it records which pose is shown.
	/// </summary>
	private int lastSpeed;

	/// <summary>
	/// Emission colour the brake renderer falls back to when the brake turns off; TurnVehicleLight
	/// sets it to cityOn or black each time the city light changes.
	/// </summary>
	private Color prevBrakeColor = Color.black;

	private Coroutine CheckMeetPlayerRoutine;

	private Coroutine StoppingEngineAudioCoroutine;

	public enum CarType
	{
		BUS,
		CAR,
		MOTORCYCLE
	}

	public enum LightType
	{
		Brake,
		Head,
		LeftSignal,
		RightSignal,
		Siren,
		CityLight
	}

	private void Awake()
	{
		if (GameController.Instance != null)
		{
			this._todController = GameController.Instance.todController;
			if (this._todController != null)
			{
				this._todController.TurnLight += this.TurnLight;
			}
		}
		if (this.Type != BUSSIDTrafficCar.CarType.BUS)
		{
			// Five slots indexed by LightType; CityLight (index 5) never gets a flare and Brake's
			// slot stays null, and buses get no array at all, which TurnVehicleLight checks.
			this.flares = new GameObject[5];
			this.flares[(int)BUSSIDTrafficCar.LightType.Head] = this.headLight.transform.GetChild(0).gameObject;
			this.flares[(int)BUSSIDTrafficCar.LightType.LeftSignal] = this.leftSignal.transform.GetChild(0).gameObject;
			this.flares[(int)BUSSIDTrafficCar.LightType.RightSignal] = this.rightSignal.transform.GetChild(0).gameObject;
			if (this.sirenLight != null)
			{
				this.flares[(int)BUSSIDTrafficCar.LightType.Siren] = this.sirenLight.transform.GetChild(0).gameObject;
			}
		}
	}

	private void Start()
	{
		this.checkMeetPlayer = false;
		this._itsSimpleCar = base.GetComponent<TSSimpleCar>();
		this.itsNavigation = base.GetComponent<TSNavigation>();
		this._bussidTrafficAI = base.GetComponent<BUSSIDTrafficAI>();
		this._aiBody = base.GetComponentInChildren<AIBody>();
		// Start must run its lookups before the first Update, since Update reads _bussidTrafficAI
		// and itsNavigation without null checks.
		this._aiBody.SetParent(this);
		this._engineAudioSource = base.GetComponent<AudioSource>();
		this.InitializeRay();
		this.ReleaseForcedThrottle();
		// The unforced limits are cached here, before any forced throttle overwrites them;
		// ReleaseForcedThrottle restores exactly these values.
		this.initMaxAcceleration = this._itsSimpleCar.maxAcceleration;
		this.initMaxSpeed = this._itsSimpleCar.maxSpeed;
		this.lastSpeed = (int)this._itsSimpleCar.currentSpeed;
		this.initialized = true;
		this.setupLights();
		// OnDestroy removes these with new delegate instances, which compare equal because they
		// wrap the same method on the same object.
		EventManager.AddListener<GameplayEvent.CarForceThrottle>(new EventManager.DelegateEvent<GameplayEvent.CarForceThrottle>(this.OnCarForceThrottle));
		EventManager.AddListener<GameplayEvent.ReleaseCarForceThrottle>(new EventManager.DelegateEvent<GameplayEvent.ReleaseCarForceThrottle>(this.OnReleaseCarForceThrottle));
	}

	private void OnCarForceThrottle(GameplayEvent.CarForceThrottle eve)
	{
		this.SetForcedThrottle(eve.forcedThrottle);
	}

	private void OnReleaseCarForceThrottle(GameplayEvent.ReleaseCarForceThrottle eve)
	{
		this.ReleaseForcedThrottle();
	}

	private void OnEnable()
	{
		if (this._todController != null)
		{
			// Re-syncs the headlights with the current day/night state each time a pooled car is
			// re-enabled, since TurnLight events may have fired while it was inactive.
			this.TurnLight(this._todController.IsLightTurnedOn);
		}
		this.checkMeetPlayer = false;
		if (this.sirenLight != null)
		{
			// Random.value is in [0, 1], so about one enabled car in five that has a siren light
			// turns it on.
			bool on = UnityEngine.Random.value > 0.8f;
			this.TurnSirenLight(on);
		}
	}

	private void OnDestroy()
	{
		if (this._todController != null)
		{
			this._todController.TurnLight -= this.TurnLight;
		}
		EventManager.RemoveListener<GameplayEvent.CarForceThrottle>(new EventManager.DelegateEvent<GameplayEvent.CarForceThrottle>(this.OnCarForceThrottle));
		EventManager.RemoveListener<GameplayEvent.ReleaseCarForceThrottle>(new EventManager.DelegateEvent<GameplayEvent.ReleaseCarForceThrottle>(this.OnReleaseCarForceThrottle));
	}

	private void Update()
	{
		this.DetectKlaxoner();
		this.DetectBeamer();
		// The oncoming-player check starts only when no check routine is already running;
		// IECheckMeetPlayer clears checkMeetPlayer when it ends, which lets the next detection
		// start a new one.
		if (!this.checkMeetPlayer && this._bussidTrafficAI.Players.Count > 0)
		{
			Transform player = this._bussidTrafficAI.Players[0];
			if (this.IsOppositeDirection(player) && this.DetectPlayer())
			{
				this.checkMeetPlayer = true;
				if (this.CheckMeetPlayerRoutine != null)
				{
					base.StopCoroutine(this.CheckMeetPlayerRoutine);
				}
				this.CheckMeetPlayerRoutine = base.StartCoroutine(this.IECheckMeetPlayer());
			}
		}
		// Because this runs after the klaxon and beam checks, its throttle write or release is the
		// last one applied in the frame.
		this.DetectOvertaking();
		if (this.Type == BUSSIDTrafficCar.CarType.MOTORCYCLE)
		{
			// Legs switch only on zero crossings of the truncated speed; for example, a speed of
			// 3.7 becomes 3, and if lastSpeed was 0 the top leg is shown and lastSpeed becomes 3.
			if ((int)this._itsSimpleCar.currentSpeed <= 0f && this.lastSpeed > 0f)
			{
				this.legOnBttom.SetActive(true);
				this.legOnTop.SetActive(false);
				this.lastSpeed = (int)this._itsSimpleCar.currentSpeed;
			}
			else if ((int)this._itsSimpleCar.currentSpeed > 0f && this.lastSpeed <= 0f)
			{
				this.legOnBttom.SetActive(false);
				this.legOnTop.SetActive(true);
				this.lastSpeed = (int)this._itsSimpleCar.currentSpeed;
			}
		}
	}

	private void DetectOvertaking()
	{
		// While overtaking, SetForcedThrottle writes 10000 into forcedThrottle, maxAcceleration
		// and maxSpeed; the cached limits are restored only on the frame overtaking ends.
		if (this.itsNavigation.overTaking)
		{
			this.SetForcedThrottle(10000f);
		}
		else if (this.overtaking)
		{
			this.ReleaseForcedThrottle();
		}
		this.overtaking = this.itsNavigation.overTaking;
	}

	internal void StopEngineAudio()
	{
		// The null check on the coroutine stops a second fade from starting while one is already
		// lowering the volume.
		if (this._engineAudioSource != null && this.StoppingEngineAudioCoroutine == null)
		{
			this.StoppingEngineAudioCoroutine = base.StartCoroutine(this.StoppingEngineAudio());
		}
	}

	private IEnumerator StoppingEngineAudio()
	{
		do
		{
			// Volume drops 0.05 per frame, so a source at 1 reaches 0 in about 20 frames before it
			// is stopped.
			this._engineAudioSource.volume -= 0.05f;
			yield return null;
		}
		while (this._engineAudioSource.volume > 0f);
		this._engineAudioSource.Stop();
		this._itsSimpleCar.engineAudioEnabled = false;
		this.StoppingEngineAudioCoroutine = null;
		yield break;
	}

	internal void PlayEngineAudio()
	{
		if (this._engineAudioSource != null)
		{
			// A fade still running would lower the volume again and stop the engine sound.
			if (this.StoppingEngineAudioCoroutine != null)
			{
				base.StopCoroutine(this.StoppingEngineAudioCoroutine);
				this.StoppingEngineAudioCoroutine = null;
			}
			// Volume is reset here because a finished fade leaves it at or below zero.
			this._engineAudioSource.volume = this.overtakeVolume;
			this._engineAudioSource.Play();
			this._itsSimpleCar.engineAudioEnabled = true;
		}
	}

	internal bool isPlayingEngineAudio()
	{
		return this._engineAudioSource != null && this._engineAudioSource.isPlaying;
	}

	private IEnumerator IECheckMeetPlayer()
	{
		bool playerFound = true;
		// Runs once per second while the player is still detected or the AI still lists found
		// players; each pass slows and brakes the car.
		while (playerFound || this._bussidTrafficAI.Players.Count > 0)
		{
			playerFound = this.DetectPlayer();
			if (!playerFound)
			{
				this._bussidTrafficAI.ClearPlayersFound();
			}
			if (this._bussidTrafficAI.Players.Count > 0)
			{
				// Walks backwards so RemoveAt does not shift entries that have not been visited
				// yet.
				for (int i = this._bussidTrafficAI.Players.Count - 1; i > 0; i--)
				{
					if (this._bussidTrafficAI.Players[i] == null)
					{
						this._bussidTrafficAI.Players.RemoveAt(i);
					}
				}
			}
			this.SetForcedThrottle(this.AsideForcedThrottle);
			this.ForceBrake();
			yield return new WaitForSeconds(1f);
		}
		// Restores the cached limits and clears checkMeetPlayer so Update can detect the next
		// meeting.
		this.ReleaseForcedThrottle();
		this.checkMeetPlayer = false;
		yield return null;
		yield break;
	}

	private void OnTriggerStay(Collider other)
	{
	}

	private void DetectKlaxoner()
	{
		if (this.klaxonerObj != null)
		{
			this.currentKlaxonerDistance = Vector3.Distance(this.klaxonerObj.transform.position, base.transform.position);
			// For example, if the klaxoner was 10 units away at SetAside and KlaxonCarDetectOffset
			// is 2, the car steers back once the gap exceeds 12.
			if (this.currentKlaxonerDistance > this.firstKlaxonerDistance + this.KlaxonCarDetectOffset)
			{
				this.klaxonerObj = null;
				this._bussidTrafficAI.SetOffset(0f, this.KlaxonedCarTime, delegate()
				{
					this.isAside = false;
				});
				this.ReleaseForcedThrottle();
			}
			else if (this.isAside)
			{
				this.SetForcedThrottle(this.AsideForcedThrottle);
			}
		}
	}

	private void DetectBeamer()
	{
		// A beam without a detected player is dropped after one slowed frame; once the player has
		// been seen, the car stays slowed until detection fails.
		if (this.isBeamed)
		{
			if (!this.isDimmerSeen)
			{
				this.SetForcedThrottle(this.AsideForcedThrottle);
				this.ForceBrake();
				if (this.DetectPlayer())
				{
					this.isDimmerSeen = true;
				}
				else
				{
					this.ReleaseForcedThrottle();
					this.isBeamed = false;
					this.isDimmerSeen = false;
				}
			}
			else if (this.DetectPlayer())
			{
				this.SetForcedThrottle(this.AsideForcedThrottle);
				this.ForceBrake();
			}
			else
			{
				this.ReleaseForcedThrottle();
				this.isBeamed = false;
				this.isDimmerSeen = false;
			}
		}
	}

	private bool DetectPlayer()
	{
		int targetIndex = 0;
		bool found = false;
		Vector3 direction = Vector3.zero;
		// Stops at the first target whose cast hits a player; only hits tagged "Player" that carry
		// a BUSSIDPlayerFinder count.
		while (targetIndex < this.DimRayTargets.Length && !found)
		{
			Transform target = this.DimRayTargets[targetIndex];
			direction = Vector3.Normalize(target.position - this.DimRayStartPos.position);
			RaycastHit[] hits = Physics.SphereCastAll(this.DimRayStartPos.position, this.CastRadius, direction, this.DetectPlayerFrontDistance, this.PlayerLayer);
			for (int i = 0; i < hits.Length && !found; i++)
			{
				if (hits[i].transform != null && hits[i].transform.tag == "Player")
				{
					BUSSIDPlayerFinder finder = hits[i].transform.GetComponent<BUSSIDPlayerFinder>();
					// The player must be in this car's current lane, unless the AI already lists
					// found players, and must also pass IsOppositeDirection.
					if (finder != null && (finder.laneFound == this.itsNavigation.currentLane || this._bussidTrafficAI.Players.Count > 0) && this.IsOppositeDirection(hits[i].transform))
					{
						found = true;
					}
				}
			}
			targetIndex++;
		}
		if (Application.isEditor && found)
		{
			// In the editor, the blue debug ray shows the direction of the cast that found the
			// player.
			Debug.DrawRay(this.DimRayStartPos.position, direction * this.DetectPlayerFrontDistance, Color.blue);
		}
		return found;
	}

	internal float GetSpeed()
	{
		return this._itsSimpleCar.currentSpeed;
	}

	public void ForceBrake()
	{
		this._bussidTrafficAI.ForceBrake();
	}

	public void SetBeamed(bool isBeamed)
	{
		this.isBeamed = isBeamed;
	}

	public void SetAside(GameObject klaxoningObj)
	{
		// If navigation reports that Melipir is possible, that is used instead of the timed
		// sideways offset, and no klaxoner is tracked.
		if (this.itsNavigation.CheckCanMelipir(true))
		{
			this.itsNavigation.Melipir(true);
		}
		else
		{
			this.firstKlaxonerDistance = Vector3.Distance(klaxoningObj.transform.position, base.transform.position);
			this.klaxonerObj = klaxoningObj;
			this._bussidTrafficAI.SetOffset(this.KlaxonedCarOffset, this.KlaxonedCarTime, delegate()
			{
				this.isAside = true;
			});
		}
	}

	private void InitializeRay()
	{
		this.DimRayTargets = new Transform[this.RayCount];
		for (int i = 0; i < this.RayCount; i++)
		{
			GameObject gameObject = new GameObject();
			gameObject.transform.SetParent(this.DimRayStartPos);
			// Targets sit one unit along local x, spread along local z; with 20 rays and 0.1
			// spacing, z runs from (0-10)*0.1 = -1.0 to (19-10)*0.1 = 0.9.
			gameObject.transform.localPosition = new Vector3(1f, 0f, (i - this.RayCount / 2) * this.RayOffset);
			this.DimRayTargets[i] = gameObject.transform;
		}
	}

	public void PlayKlaxon()
	{
		this.PlayKlaxon(string.Empty, 0f);
	}

	public void PlayKlaxon(string playerSoundName, float delay)
	{
		if (this.KlaxonSounds.Count > 0)
		{
			// Only one klaxon routine runs at a time, so a new call replaces a klaxon that is
			// still waiting out its delay.
			if (this.playKlaxonRoutine != null)
			{
				base.StopCoroutine(this.playKlaxonRoutine);
			}
			this.playKlaxonRoutine = base.StartCoroutine(this.IEPlayKlaxon(playerSoundName, delay));
		}
	}

	private IEnumerator IEPlayKlaxon(string playerSoundName, float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioClip clip = this.KlaxonSounds[UnityEngine.Random.Range(0, this.KlaxonSounds.Count)];
		int itRandomTry = 0;
		// Rerolls at most MAX_KLAXON_RANDOM_TRY times to avoid the clip named playerSoundName; if
		// only matching clips turn up, the last pick still plays.
		while (clip.name == playerSoundName && itRandomTry < this.MAX_KLAXON_RANDOM_TRY)
		{
			clip = this.KlaxonSounds[UnityEngine.Random.Range(0, this.KlaxonSounds.Count)];
			itRandomTry++;
		}
		this.KlaxonAudioSource.PlayOneShot(clip);
		yield return null;
		yield break;
	}

	private void SetForcedThrottle(float forcedThrottle)
	{
		// The same value becomes the forced throttle and both limits, so the car cannot exceed it
		// until ReleaseForcedThrottle runs.
		this._itsSimpleCar.isForcedThrottle = true;
		this._itsSimpleCar.forcedThrottle = forcedThrottle;
		this._itsSimpleCar.maxAcceleration = forcedThrottle;
		this._itsSimpleCar.maxSpeed = forcedThrottle;
	}

	private void ReleaseForcedThrottle()
	{
		// Does nothing until Start has cached the initial limits, since before that
		// initMaxAcceleration and initMaxSpeed are still zero.
		if (this.initialized)
		{
			this._itsSimpleCar.isForcedThrottle = false;
			this._itsSimpleCar.maxAcceleration = this.initMaxAcceleration;
			this._itsSimpleCar.maxSpeed = this.initMaxSpeed;
		}
	}

	private bool IsOppositeDirection(Transform otherTransform)
	{
		// Quaternion.Angle gives 0 to 180 degrees; with the defaults of 0 and 90, an angle of 120
		// counts as oncoming and 30 does not, and only the second test can pass.
		float angle = Quaternion.Angle(base.transform.rotation, otherTransform.rotation);
		return this.MinRotationTolerance > angle || angle >= this.MaxRotationTolerance;
	}

	private void OnDrawGizmosSelected()
	{
		// DimRayStartPos is drawn only in play mode, showing the cast radius at the ray origin.
		if (!Application.isPlaying)
		{
			return;
		}
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(this.DimRayStartPos.position, this.CastRadius);
	}

	private void TurnLight(bool on)
	{
		if (this.Type == BUSSIDTrafficCar.CarType.BUS)
		{
			if (this.headLightEffect != null)
			{
				this.headLightEffect.SetActive(on);
			}
		}
		else if (this.headLightEffect != null)
		{
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.Head, on);
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.CityLight, on);
		}
	}

	public void setupLights()
	{
		if (this._itsSimpleCar != null)
		{
			// The emission keyword is enabled on material 0 only, which matches the index every
			// later SetEmissionColor call uses.
			this.EnableMaterial(this.brakeLight, "_EMISSION", 0);
			this.EnableMaterial(this.headLight, "_EMISSION", 0);
			this.EnableMaterial(this.leftSignal, "_EMISSION", 0);
			this.EnableMaterial(this.rightSignal, "_EMISSION", 0);
		}
		this.TurnBrakeLight(false);
		this.TurnLeftSignal(false);
		this.TurnRightSignal(false);
	}

	/// <summary>
	/// Each call starts another blink coroutine; turning a side off stops that side's blink.
	/// </summary>
	internal void TurnLeftSignal(bool on)
	{
		if (on)
		{
			base.StartCoroutine(this.LightBlinking(BUSSIDTrafficCar.LightType.LeftSignal, 0));
		}
		else
		{
			this.blinking[(int)BUSSIDTrafficCar.LightType.LeftSignal]++;
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.LeftSignal, false);
		}
	}

	internal void TurnRightSignal(bool on)
	{
		if (on)
		{
			base.StartCoroutine(this.LightBlinking(BUSSIDTrafficCar.LightType.RightSignal, 0));
		}
		else
		{
			this.blinking[(int)BUSSIDTrafficCar.LightType.RightSignal]++;
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.RightSignal, false);
		}
	}

	private IEnumerator LightBlinking(BUSSIDTrafficCar.LightType light, int materialIndex = 0)
	{
		bool current = false;
		// Each off counts up, so only the blinks started since the last off go on.
		int run = this.blinking[(int)light];
		while (this.blinking[(int)light] == run)
		{
			current = !current;
			this.TurnVehicleLight(light, current);
			yield return BUSSIDTrafficCar.blinkWait;
		}
		this.TurnVehicleLight(light, false);
		yield break;
	}

	public void TurnVehicleLight(BUSSIDTrafficCar.LightType type, bool on)
	{
		Color color;
		// When a light turns off, the brake falls back to prevBrakeColor so a lit city light stays
		// visible; every other light turns black.
		if (!on)
		{
			if (type == BUSSIDTrafficCar.LightType.Brake)
			{
				color = this.prevBrakeColor;
			}
			else
			{
				color = Color.black;
			}
		}
		else if (type == BUSSIDTrafficCar.LightType.LeftSignal || type == BUSSIDTrafficCar.LightType.RightSignal)
		{
			color = this.signalOn;
		}
		else if (type == BUSSIDTrafficCar.LightType.CityLight)
		{
			color = this.cityOn;
		}
		else
		{
			// Brake, Head and Siren all use brakeOn when turned on.
			color = this.brakeOn;
		}
		if (type == BUSSIDTrafficCar.LightType.CityLight)
		{
			// For example, at night the city light stores cityOn here; if the brake is lit it
			// keeps brakeOn, and turning the brake off later restores cityOn.
			this.prevBrakeColor = color;
			if (this.GetLightStatus(BUSSIDTrafficCar.LightType.Brake))
			{
				return;
			}
		}
		switch (type)
		{
		case BUSSIDTrafficCar.LightType.Brake:
			this.SetEmissionColor(this.brakeLight, color, 0);
			break;
		case BUSSIDTrafficCar.LightType.Head:
			this.SetEmissionColor(this.headLight, color, 0);
			this.headLightEffect.SetActive(on);
			break;
		case BUSSIDTrafficCar.LightType.LeftSignal:
			this.SetEmissionColor(this.leftSignal, color, 0);
			// Both signal cases notify OnSignalChanged on every toggle, including each blink step.
			if (this.OnSignalChanged != null)
			{
				this.OnSignalChanged();
			}
			break;
		case BUSSIDTrafficCar.LightType.RightSignal:
			this.SetEmissionColor(this.rightSignal, color, 0);
			if (this.OnSignalChanged != null)
			{
				this.OnSignalChanged();
			}
			break;
		case BUSSIDTrafficCar.LightType.Siren:
			this.SetEmissionColor(this.sirenLight, color, 0);
			break;
		case BUSSIDTrafficCar.LightType.CityLight:
			this.SetEmissionColor(this.brakeLight, color, 0);
			break;
		}
		if (type != BUSSIDTrafficCar.LightType.CityLight && this.flares != null)
		{
			int slot = (int)type;
			if (this.flares[slot] != null)
			{
				this.flares[slot].SetActive(on);
			}
		}
	}

	public void SetEmissionColor(Renderer renderer, Color color, int index = -1)
	{
		if (renderer != null)
		{
			// A negative index writes every material of the renderer; otherwise only the given
			// one.
			if (index < 0)
			{
				for (int i = 0; i < renderer.materials.Length; i++)
				{
					renderer.materials[i].SetColor("_EmissionColor", color);
				}
			}
			else
			{
				renderer.materials[index].SetColor("_EmissionColor", color);
			}
		}
	}

	public void TurnBrakeLight(bool on)
	{
		if (this.brakeLight != null)
		{
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.Brake, on);
			// brake records the last requested state, even though the displayed colour may be the
			// city colour.
			this.brake = on;
		}
	}

	private void TurnSirenLight(bool on)
	{
		if (this.sirenLight != null)
		{
			this.TurnVehicleLight(BUSSIDTrafficCar.LightType.Siren, on);
			if (this._sirenAudioSource == null)
			{
				// The siren's AudioSource is looked up on first use and kept for later calls.
				this._sirenAudioSource = this.sirenLight.GetComponent<AudioSource>();
			}
			if (this._sirenAudioSource != null)
			{
				if (on)
				{
					this._sirenAudioSource.Play();
				}
				else
				{
					this._sirenAudioSource.Stop();
				}
			}
		}
	}

	/// <summary>
	/// A light is "on" only when material 0's emission exactly equals its on colour. Head and Siren
	/// compare with brakeOn because that is the colour they are turned on with.
	/// </summary>
	public bool GetLightStatus(BUSSIDTrafficCar.LightType type)
	{
		switch (type)
		{
		// The default branch handles Brake.
		default:
			if (this.brakeLight.materials[0].GetColor("_EmissionColor") == this.brakeOn)
			{
				return true;
			}
			break;
		case BUSSIDTrafficCar.LightType.Head:
			if (this.headLight.materials[0].GetColor("_EmissionColor") == this.brakeOn)
			{
				return true;
			}
			break;
		case BUSSIDTrafficCar.LightType.LeftSignal:
			if (this.leftSignal.materials[0].GetColor("_EmissionColor") == this.signalOn)
			{
				return true;
			}
			break;
		case BUSSIDTrafficCar.LightType.RightSignal:
			if (this.rightSignal.materials[0].GetColor("_EmissionColor") == this.signalOn)
			{
				return true;
			}
			break;
		case BUSSIDTrafficCar.LightType.Siren:
			if (this.sirenLight.materials[0].GetColor("_EmissionColor") == this.brakeOn)
			{
				return true;
			}
			break;
		case BUSSIDTrafficCar.LightType.CityLight:
			if (this.brakeLight.materials[0].GetColor("_EmissionColor") == this.cityOn)
			{
				return true;
			}
			break;
		}
		return false;
	}

	public void EnableMaterial(Renderer renderer, string keyword, int index = -1)
	{
		if (renderer != null)
		{
			// A negative index enables the keyword on every material; otherwise only on the given
			// one.
			if (index < 0)
			{
				for (int i = 0; i < renderer.materials.Length; i++)
				{
					renderer.materials[i].EnableKeyword(keyword);
				}
			}
			else
			{
				renderer.materials[index].EnableKeyword(keyword);
			}
		}
	}
}
