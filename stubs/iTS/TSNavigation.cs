// Stand-in for the iTS traffic system's TSNavigation (a traffic car's driver on the lanes of its manager; the
// traffic system is not rebuilt here): a small working replacement. Each physics step the car moves along its
// lane's points at its speed (TSSimpleCar), keeping its distance to what its sensor finds ahead (a sphere cast
// on sensorLayers, triggers ignored). Where its lane allows, it overtakes a slower vehicle on the lane beside
// when that is clear ahead (overTaking while it passes), and it pulls over to the roadside when told (Melipir),
// stops, and comes back once nothing is coming behind it in its lane. A car that reaches its lane's end starts
// again at the lane's first point once there is room there, as the spawner recycles it.
using UnityEngine;

public class TSNavigation : MonoBehaviour
{
    enum State { Driving, Overtaking, Returning, PullingOver, PulledOver, Rejoining }

    public TSMainManager manager;
    /// <summary>The lane the car drives, by its index in the manager's lanes.</summary>
    public int currentLane;
    /// <summary>How far along its lane the car is: metres from the lane's first point.</summary>
    public float laneDistance;
    /// <summary>Sideways offset from the lane's line (metres, + to the right), set by the car's driver.</summary>
    public float offset;
    /// <summary>True while the car passes a slower vehicle on the lane beside.</summary>
    public bool overTaking;

    [Header("Sensor")]
    public LayerMask sensorLayers;
    public float sensorLength = 40f;
    public float sensorRadius = 1f;
    /// <summary>Half the car's length: the sensor counts from the car's centre.</summary>
    public float halfLength = 2.25f;
    /// <summary>The gap kept to what is ahead when standing; at speed timeGap seconds of it are added.</summary>
    public float safeDistance = 5f;
    public float timeGap = 1.2f;

    [Header("Manoeuvres")]
    /// <summary>Sideways speed of a lane change or of pulling over, m/s.</summary>
    public float laneChangeSpeed = 2f;
    /// <summary>A slower vehicle nearer than this (gap, metres) is overtaken.</summary>
    public float overtakeDistance = 25f;
    /// <summary>The lane beside must be clear this far ahead to overtake.</summary>
    public float overtakeLookAhead = 80f;
    /// <summary>Speed while pulling over, km/h.</summary>
    public float pullOverSpeed = 20f;
    /// <summary>Seconds a pulled-over car stands at least, and how far behind it its lane must be clear to come back.</summary>
    public float melipirStopTime = 2f;
    public float melipirClearDistance = 80f;

    [System.NonSerialized] TSSimpleCar _car;
    [System.NonSerialized] State _state;
    [System.NonSerialized] float _manoeuvre, _manoeuvreTarget, _stoppedSince;
    [System.NonSerialized] Transform _passing;
    [System.NonSerialized] TSLaneInfo _measured;
    [System.NonSerialized] float[] _lengths;

    /// <summary>The car's whole sideways offset from its lane's line: the driver's and that of an overtaking or pulling over.</summary>
    public float LateralOffset => offset + _manoeuvre;

    void Awake()
    {
        _car = GetComponent<TSSimpleCar>();
    }

    void Start()
    {
        Place();
    }

    /// <summary>
    /// Whether the car can pull over to the roadside (true: its lane has one and it is not passing another
    /// car) or come back from it (false: it is at or on its way to the roadside).
    /// </summary>
    public bool CheckCanMelipir(bool melipir)
    {
        if (!melipir)
        {
            return _state == State.PullingOver || _state == State.PulledOver;
        }
        return Lane().melipirOffset != 0f && _state != State.Overtaking && _state != State.Returning;
    }

    /// <summary>Pulls over to the roadside and stops there (true), or comes back to the lane (false).</summary>
    public void Melipir(bool melipir)
    {
        if (melipir)
        {
            if (_state != State.PulledOver)
            {
                _state = State.PullingOver;
            }
            _stoppedSince = Time.time;
            _manoeuvreTarget = Lane().melipirOffset;
        }
        else
        {
            _state = State.Rejoining;
            _manoeuvreTarget = 0f;
        }
    }

    void FixedUpdate()
    {
        TSLaneInfo lane = Lane();
        float dt = Time.deltaTime;
        float v = _car.currentSpeed / 3.6f;

        RaycastHit ahead;
        bool blocked = Sense(transform.position, transform.forward, sensorLength, out ahead);

        switch (_state)
        {
            case State.Driving:
                if (blocked && lane.overtakeOffset != 0f && ahead.distance - halfLength < overtakeDistance
                    && IsSlowerAhead(ahead) && !Sense(transform.position + transform.right * lane.overtakeOffset, transform.forward, overtakeLookAhead, out _))
                {
                    _state = State.Overtaking;
                    overTaking = true;
                    _passing = ahead.transform;
                    _manoeuvreTarget = lane.overtakeOffset;
                    blocked = Sense(transform.position, transform.forward, sensorLength, out ahead);
                }
                break;
            case State.Overtaking:
                // Done once the passed vehicle is well behind; given up when something comes the other way.
                if (_passing == null || transform.InverseTransformPoint(_passing.position).z < -(2f * halfLength + safeDistance)
                    || blocked && ahead.distance - halfLength < overtakeDistance && Vector3.Dot(ahead.transform.forward, transform.forward) < 0f)
                {
                    _state = State.Returning;
                    overTaking = false;
                    _passing = null;
                    _manoeuvreTarget = 0f;
                }
                break;
            case State.Returning:
            case State.Rejoining:
                if (_manoeuvre == _manoeuvreTarget)
                {
                    _state = State.Driving;
                }
                break;
            case State.PullingOver:
                if (_manoeuvre == _manoeuvreTarget)
                {
                    _state = State.PulledOver;
                    _stoppedSince = Time.time;
                }
                break;
            case State.PulledOver:
                if (Time.time - _stoppedSince >= melipirStopTime && BehindClear())
                {
                    Melipir(false);
                }
                break;
        }

        float target = _car.maxSpeed / 3.6f;
        if (blocked)
        {
            target = Mathf.Min(target, Mathf.Max(0f, (ahead.distance - halfLength - safeDistance) / timeGap));
        }
        if (_state == State.PullingOver)
        {
            target = Mathf.Min(target, pullOverSpeed / 3.6f);
        }
        else if (_state == State.PulledOver)
        {
            target = 0f;
        }

        float diff = target - v;
        _car.throttle = diff > 0f ? Mathf.Clamp01(diff) : 0f;
        _car.brake = diff < -0.5f ? Mathf.Clamp01(-diff / 4f) : 0f;

        _manoeuvre = Mathf.MoveTowards(_manoeuvre, _manoeuvreTarget, laneChangeSpeed * dt);
        laneDistance += v * dt;
        Measure(lane);
        float length = _lengths[_lengths.Length - 1];
        if (laneDistance >= length)
        {
            // Back to the lane's start once there is room there (its length and safeDistance); until then it waits at the end.
            Vector3 start, startDirection;
            PointAt(lane, 0f, out start, out startDirection);
            if (Sense(start, startDirection, 2f * halfLength + safeDistance, out _))
            {
                laneDistance = length;
                _car.currentSpeed = 0f;
            }
            else
            {
                laneDistance -= length;
                _state = State.Driving;
                overTaking = false;
                _passing = null;
                _manoeuvre = _manoeuvreTarget = 0f;
            }
        }
        Place();
    }

    TSLaneInfo Lane()
    {
        return manager.lanes[currentLane];
    }

    /// <summary>Puts the car on its lane at laneDistance, its sideways offset to the right, facing along the lane.</summary>
    void Place()
    {
        Vector3 point, direction;
        PointAt(Lane(), laneDistance, out point, out direction);
        Vector3 right = new Vector3(direction.z, 0f, -direction.x);
        transform.position = point + right * LateralOffset;
        transform.rotation = Quaternion.LookRotation(direction);
    }

    void Measure(TSLaneInfo lane)
    {
        if (lane == _measured)
        {
            return;
        }
        _lengths = new float[lane.points.Length];
        for (int i = 1; i < lane.points.Length; i++)
        {
            _lengths[i] = _lengths[i - 1] + Vector3.Distance(lane.points[i - 1].point, lane.points[i].point);
        }
        _measured = lane;
    }

    void PointAt(TSLaneInfo lane, float distance, out Vector3 point, out Vector3 direction)
    {
        Measure(lane);
        TSPoints[] points = lane.points;
        int i = 1;
        while (i < points.Length - 1 && _lengths[i] < distance)
        {
            i++;
        }
        Vector3 a = points[i - 1].point, b = points[i].point;
        float segment = _lengths[i] - _lengths[i - 1];
        point = Vector3.Lerp(a, b, segment > 0f ? (distance - _lengths[i - 1]) / segment : 0f);
        direction = (b - a).normalized;
    }

    /// <summary>The nearest thing on sensorLayers along a sweep (not this car, nor the vehicle it is passing).</summary>
    bool Sense(Vector3 origin, Vector3 direction, float length, out RaycastHit nearest)
    {
        nearest = default(RaycastHit);
        bool found = false;
        foreach (RaycastHit hit in Physics.SphereCastAll(origin + Vector3.up, sensorRadius, direction, length, sensorLayers, QueryTriggerInteraction.Ignore))
        {
            if (hit.collider.transform.IsChildOf(transform) || _passing != null && hit.transform == _passing)
            {
                continue;
            }
            if (!found || hit.distance < nearest.distance)
            {
                nearest = hit;
                found = true;
            }
        }
        return found;
    }

    /// <summary>A vehicle ahead going the same way, slower than this car can go.</summary>
    bool IsSlowerAhead(RaycastHit hit)
    {
        float speed;
        TSSimpleCar other = hit.collider.GetComponentInParent<TSSimpleCar>();
        if (other != null)
        {
            speed = other.currentSpeed;
        }
        else if (hit.rigidbody != null)
        {
            speed = hit.rigidbody.velocity.magnitude * 3.6f;
        }
        else
        {
            return false;
        }
        return Vector3.Dot(hit.transform.forward, transform.forward) > 0.5f && speed < _car.maxSpeed - 10f;
    }

    /// <summary>Nothing on the lane's line from just ahead of the car to melipirClearDistance behind it.</summary>
    bool BehindClear()
    {
        Vector3 point, direction;
        PointAt(Lane(), laneDistance + 2f * halfLength, out point, out direction);
        RaycastHit hit;
        return !Sense(point, -direction, melipirClearDistance + 2f * halfLength, out hit);
    }
}
