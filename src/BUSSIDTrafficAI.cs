using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The driver of a traffic car, over the traffic system's navigation (TSNavigation) and car (TSSimpleCar).
/// It keeps the player buses that are ahead of the car in its lane (Players, searched every
/// searchInterval seconds), moves the car sideways in its lane when told (SetOffset), holds the brake when
/// told (ForceBrake), and works the car's lamps and engine sound from what the car does: the brake lights
/// while it brakes, the turn signal of the side it moves to (and signalHoldTime after), the engine sound
/// while a player bus is within engineAudioDistance.
/// </summary>
public class BUSSIDTrafficAI : MonoBehaviour
{
    /// <summary>The player buses found ahead of the car in its lane.</summary>
    public List<Transform> Players = new List<Transform>();

    public float playerDetectDistance = 50f;
    /// <summary>How far to either side of the car a player bus counts as in its lane.</summary>
    public float playerDetectWidth = 2.5f;
    public float searchInterval = 0.25f;
    /// <summary>Seconds one ForceBrake holds the brake.</summary>
    public float forceBrakeTime = 1f;
    public float signalHoldTime = 0.5f;
    public float engineAudioDistance = 40f;

    private TSSimpleCar _car;
    private TSNavigation _navigation;
    private BUSSIDTrafficCar _trafficCar;
    private BUSSIDPlayerFinder[] _playerBuses = new BUSSIDPlayerFinder[0];
    private float _nextSearch;
    private float _forceBrakeUntil;
    private Coroutine _offsetRoutine;
    private bool _brakeLight;
    private int _signal;
    private float _signalUntil;
    private float _lastLateral;

    private void Awake()
    {
        _car = GetComponent<TSSimpleCar>();
        _navigation = GetComponent<TSNavigation>();
        _trafficCar = GetComponent<BUSSIDTrafficCar>();
    }

    private void Start()
    {
        _lastLateral = _navigation.LateralOffset;
    }

    private void Update()
    {
        if (Time.time >= _nextSearch)
        {
            _nextSearch = Time.time + searchInterval;
            SearchPlayers();
        }

        _car.isForcedBrake = Time.time < _forceBrakeUntil;

        UpdateBrakeLight();
        UpdateSignals();
        UpdateEngineAudio();
    }

    /// <summary>
    /// Lists the player buses now ahead of the car within playerDetectDistance and playerDetectWidth, and
    /// drops those that are no longer.
    /// </summary>
    private void SearchPlayers()
    {
        _playerBuses = FindObjectsOfType<BUSSIDPlayerFinder>();
        foreach (BUSSIDPlayerFinder bus in _playerBuses)
        {
            Transform player = bus.transform;
            Vector3 local = transform.InverseTransformPoint(player.position);
            bool ahead = local.z > 0f && local.z < playerDetectDistance && Mathf.Abs(local.x) < playerDetectWidth;
            if (ahead && !Players.Contains(player))
            {
                Players.Add(player);
            }
            else if (!ahead)
            {
                Players.Remove(player);
            }
        }
    }

    public void ClearPlayersFound()
    {
        Players.Clear();
    }

    /// <summary>Holds the brake fully for forceBrakeTime seconds.</summary>
    public void ForceBrake()
    {
        _forceBrakeUntil = Time.time + forceBrakeTime;
        _car.isForcedBrake = true;
    }

    /// <summary>
    /// Moves the car sideways in its lane to offset (metres, + to the right) over time seconds, then calls
    /// done. A new call takes over from one still moving (whose done is then not called).
    /// </summary>
    public void SetOffset(float offset, float time, Action done)
    {
        if (_offsetRoutine != null)
        {
            StopCoroutine(_offsetRoutine);
        }
        _offsetRoutine = StartCoroutine(MoveOffset(offset, time, done));
    }

    private IEnumerator MoveOffset(float offset, float time, Action done)
    {
        float from = _navigation.offset;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            _navigation.offset = Mathf.Lerp(from, offset, t / time);
            yield return null;
        }
        _navigation.offset = offset;
        _offsetRoutine = null;
        if (done != null)
        {
            done();
        }
    }

    private void UpdateBrakeLight()
    {
        bool on = _car.braking;
        if (on != _brakeLight)
        {
            _brakeLight = on;
            _trafficCar.TurnBrakeLight(on);
        }
    }

    /// <summary>The signal of the side the car moves to (left: -1, right: 1), kept on signalHoldTime after.</summary>
    private void UpdateSignals()
    {
        float lateral = _navigation.LateralOffset;
        int side = 0;
        if (Time.deltaTime > 0f)
        {
            float rate = (lateral - _lastLateral) / Time.deltaTime;
            side = rate < -0.1f ? -1 : (rate > 0.1f ? 1 : 0);
        }
        _lastLateral = lateral;

        if (side != 0)
        {
            _signalUntil = Time.time + signalHoldTime;
        }
        else if (Time.time < _signalUntil)
        {
            side = _signal;
        }

        if (side != _signal)
        {
            if (_signal < 0)
            {
                _trafficCar.TurnLeftSignal(false);
            }
            else if (_signal > 0)
            {
                _trafficCar.TurnRightSignal(false);
            }

            if (side < 0)
            {
                _trafficCar.TurnLeftSignal(true);
            }
            else if (side > 0)
            {
                _trafficCar.TurnRightSignal(true);
            }
            _signal = side;
        }
    }

    private void UpdateEngineAudio()
    {
        float nearest = float.MaxValue;
        foreach (BUSSIDPlayerFinder bus in _playerBuses)
        {
            if (bus != null)
            {
                nearest = Mathf.Min(nearest, Vector3.Distance(bus.transform.position, transform.position));
            }
        }

        bool playing = _trafficCar.isPlayingEngineAudio();
        if (nearest < engineAudioDistance && !playing)
        {
            _trafficCar.PlayEngineAudio();
        }
        else if (nearest > engineAudioDistance * 1.25f && playing)
        {
            _trafficCar.StopEngineAudio();
        }
    }
}
