using System;
using UnityEngine;

/// <summary>
/// The weather of a drive, beside the day/night controller. Dry, it counts timeToRain down and then
/// starts a rain of a random strength (TargetState) for rainDuration seconds, heavy rain sometimes as a
/// storm with lightning every LightningTime seconds; the falling rain (CurrentState) moves one
/// strength each timeToChange towards the target, and back to no rain once the rain is over. It starts
/// when the player's bus is loaded (OnPlayerLoaded), from the saved weather of a continued session;
/// the rain effect follows the bus and the bus's glass gets the rain.
/// </summary>
public class RainGenerator : MonoBehaviour
{
    public BUSSIDRain rain;
    public Light lightning;

    public float minTimeToRain = 60f;
    public float maxTimeToRain = 300f;
    public float minRainDuration = 60f;
    public float maxRainDuration = 240f;
    /// <summary>Seconds between two changes of the rain's strength.</summary>
    public float changeTime = 5f;
    /// <summary>The chance that a heavy rain is a storm.</summary>
    public float stormChance = 0.5f;
    public float minLightningTime = 4f;
    public float maxLightningTime = 15f;
    public float lightningFlashTime = 0.2f;

    public float timeToRain;
    public float timeToChange;
    public float rainDuration;
    public bool isStorm;

    BUSSIDRain.State _targetState = BUSSIDRain.State.NoRain;
    BUSSIDRain.State _currentState = BUSSIDRain.State.NoRain;
    float _lightningTime;
    float _flashLeft;
    Transform _player;
    BusSimulator.CustomEVP.BUSSIDVehicleVisualEffects _playerEffects;
    bool _running;

    public BUSSIDRain.State TargetState => _targetState;
    public BUSSIDRain.State CurrentState => _currentState;
    public float LightningTime => _lightningTime;

    public Action OnPlayerLoaded;

    void Awake()
    {
        OnPlayerLoaded += PlayerLoaded;
    }

    void OnDestroy()
    {
        OnPlayerLoaded -= PlayerLoaded;
    }

    void PlayerLoaded()
    {
        GameController gc = GameController.Instance;
        _player = gc.playerBus != null ? gc.playerBus.transform : null;
        _playerEffects = gc.playerBus != null ? gc.playerBus.GetComponentInChildren<BusSimulator.CustomEVP.BUSSIDVehicleVisualEffects>() : null;

        JsonDatabase.RainData saved = gc.gameMode != null ? gc.gameMode.LastRainData : null;
        if (saved != null && saved.timeToRain != JsonDatabase.GameplayData.EMPTY_FLOAT)
        {
            _targetState = saved.targetState;
            _currentState = saved.currentState;
            timeToRain = saved.timeToRain;
            timeToChange = saved.timeToChange;
            rainDuration = saved.rainDuration;
            isStorm = saved.isStorm;
            _lightningTime = saved.timeToLightning;
        }
        else
        {
            _targetState = BUSSIDRain.State.NoRain;
            _currentState = BUSSIDRain.State.NoRain;
            timeToRain = UnityEngine.Random.Range(minTimeToRain, maxTimeToRain);
            timeToChange = changeTime;
            rainDuration = 0f;
            isStorm = false;
            _lightningTime = maxLightningTime;
        }

        _running = true;
        ApplyRain();
    }

    /// <summary>
    /// Starts a rain towards the given strength for the given seconds.
    /// </summary>
    void StartRain(BUSSIDRain.State strength, float duration, bool storm)
    {
        _targetState = strength;
        rainDuration = duration;
        isStorm = storm && strength == BUSSIDRain.State.RainHeavy;
        timeToChange = changeTime;
        _lightningTime = UnityEngine.Random.Range(minLightningTime, maxLightningTime);
    }

    /// <summary>
    /// Ends the rain: it fades out a strength at a time.
    /// </summary>
    void StopRain()
    {
        _targetState = BUSSIDRain.State.NoRain;
        rainDuration = 0f;
        isStorm = false;
        timeToChange = changeTime;
    }

    void Update()
    {
        if (!_running) return;

        float dt = Time.deltaTime;

        if (_targetState == BUSSIDRain.State.NoRain)
        {
            if (_currentState == BUSSIDRain.State.NoRain)
            {
                timeToRain -= dt;
                if (timeToRain <= 0f)
                {
                    BUSSIDRain.State strength = (BUSSIDRain.State)UnityEngine.Random.Range((int)BUSSIDRain.State.RainLight, (int)BUSSIDRain.State.RainHeavy + 1);
                    StartRain(strength, UnityEngine.Random.Range(minRainDuration, maxRainDuration), UnityEngine.Random.value < stormChance);
                }
            }
        }
        else
        {
            rainDuration -= dt;
            if (rainDuration <= 0f)
            {
                StopRain();
            }
        }

        if (_currentState != _targetState)
        {
            timeToChange -= dt;
            if (timeToChange <= 0f)
            {
                _currentState += _currentState < _targetState ? 1 : -1;
                timeToChange = changeTime;

                if (_currentState == BUSSIDRain.State.NoRain && _targetState == BUSSIDRain.State.NoRain)
                {
                    timeToRain = UnityEngine.Random.Range(minTimeToRain, maxTimeToRain);
                }

                ApplyRain();
            }
        }

        UpdateLightning(dt);

        if (_player != null)
        {
            transform.position = _player.position;
        }
    }

    void UpdateLightning(float dt)
    {
        if (_flashLeft > 0f)
        {
            _flashLeft -= dt;
            if (_flashLeft <= 0f && lightning != null)
            {
                lightning.enabled = false;
            }
        }

        if (isStorm && _currentState != BUSSIDRain.State.NoRain)
        {
            _lightningTime -= dt;
            if (_lightningTime <= 0f)
            {
                _lightningTime = UnityEngine.Random.Range(minLightningTime, maxLightningTime);
                _flashLeft = lightningFlashTime;
                if (lightning != null)
                {
                    lightning.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Shows the falling rain and puts it on the player's bus (its glass).
    /// </summary>
    void ApplyRain()
    {
        if (rain != null)
        {
            rain.SetState(_currentState);
        }

        if (_playerEffects != null)
        {
            _playerEffects.rainDropState = _currentState;
        }
    }
}
