// Stand-in for the iTS traffic system's TSSimpleCar (a traffic car's engine and brakes; the traffic system is
// not rebuilt here): a small working replacement. Each physics step it turns the throttle and brake its driver
// (TSNavigation) sets into speed, up to maxSpeed. A forced throttle replaces the driver's throttle (not its
// brake); a forced brake holds the brake fully. The car's own AudioSource is its engine, its pitch following
// the speed while engineAudioEnabled.
using UnityEngine;

public class TSSimpleCar : MonoBehaviour
{
    /// <summary>The tyres' limit: no throttle accelerates a car harder than this (m/s²).</summary>
    const float MaxGrip = 9.81f;
    /// <summary>Slowing above maxSpeed without the brake, and rolling without throttle (m/s²).</summary>
    const float EngineBraking = 2f;
    const float Rolling = 0.3f;

    /// <summary>Top speed, km/h.</summary>
    public float maxSpeed = 60f;
    /// <summary>Acceleration at full throttle, m/s².</summary>
    public float maxAcceleration = 3f;
    /// <summary>Deceleration at full brake, m/s².</summary>
    public float brakeDeceleration = 8f;
    /// <summary>Speed now, km/h.</summary>
    public float currentSpeed;

    /// <summary>The driver's throttle and brake, 0 to 1.</summary>
    public float throttle;
    public float brake;

    public bool isForcedThrottle;
    public float forcedThrottle;
    public bool isForcedBrake;

    public bool engineAudioEnabled;

    /// <summary>True while the car brakes.</summary>
    public bool braking { get; private set; }

    AudioSource _engineAudio;

    void Awake()
    {
        _engineAudio = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        float dt = Time.deltaTime;
        float v = currentSpeed / 3.6f;
        float limit = maxSpeed / 3.6f;
        float t = Mathf.Clamp01(isForcedThrottle ? forcedThrottle : throttle);
        float b = isForcedBrake ? 1f : Mathf.Clamp01(brake);

        if (b > 0f)
        {
            v = Mathf.Max(0f, v - b * brakeDeceleration * dt);
        }
        else if (v > limit)
        {
            v = Mathf.Max(limit, v - EngineBraking * dt);
        }
        else if (t > 0f)
        {
            v = Mathf.Min(limit, v + t * Mathf.Min(maxAcceleration, MaxGrip) * dt);
        }
        else
        {
            v = Mathf.Max(0f, v - Rolling * dt);
        }

        braking = b > 0f;
        currentSpeed = v * 3.6f;

        if (engineAudioEnabled && _engineAudio != null)
        {
            _engineAudio.pitch = 0.8f + currentSpeed / 100f;
        }
    }
}
