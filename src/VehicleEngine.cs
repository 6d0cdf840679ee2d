/*
 * Keeps engine state and gauge readings. A coroutine moves ignition through a timed starter phase
 * into a running phase. Update derives ground speed from frame-to-frame movement and a display RPM
 * from the active transmission's gear. RegisterArrow links dashboard needle animators to these
 * readings as fractions of their maxima.
 */
using System.Collections;
using UnityEngine;

public class VehicleEngine : VehiclePart
{
    public bool isStarterRunning { get { return _isStarterRunning; } }
    public bool isEngineRunning { get { return _isEngineRunning; } }

    [EditableField]
    public float force = 20000f;

    [EditableField]
    public float maxRPM = 2500f;

    [EditableField]
    public float idleRPM = 600f;

    [EditableField]
    public float shiftUpRPM = 1400f;

    [EditableField]
    public float maxSpeed = 120f;

    public float RPM;

    public float speed;

    Vector3 lastPosition;

    EVP.VehicleController controller;

    public string currentGearName;
    public int currentGear;

    public Vector3 moveDirection;

    public bool isIgnitionOn;

    bool _isStarterRunning;
    bool _isEngineRunning;

    IEnumerator Start()
    {
        lastPosition = transform.position;
        // Height is dropped so vertical movement does not count toward speed.
        lastPosition.y = 0;

        while (true)
        {
            if (isIgnitionOn && !_isStarterRunning)
            {
                _isStarterRunning = true;
                yield return null;
                yield return new WaitForSeconds(VehicleSettings.I.starterRunningTime);
                _isStarterRunning = false;
            }
            // If ignition is still on after the starter phase, the engine counts as running until
            // ignition goes off; the loop then waits for the next ignition.
            if (isIgnitionOn)
            {
                _isEngineRunning = true;

                while (isIgnitionOn)
                {
                    yield return null;
                }

                _isEngineRunning = false;
            }

            yield return null;
        }
    }

    public void RegisterArrow(TransformAnimator animator, VehiclePart.PartType arrowType)
    {
        switch (arrowType)
        {
            case PartType.Arrow_RPM:
                // RPM is not clamped, so the needle goes past full deflection when RPM exceeds
                // maxRPM; 1250 with maxRPM 2500 gives 0.5.
                animator.GetDeltaFunc = () => { return RPM / maxRPM; };
                break;

            case PartType.Arrow_Speed:
                // Clamped to 0..1: with maxSpeed 120, a speed of 60 gives 0.5 and a speed of 150
                // gives 1.
                animator.GetDeltaFunc = () => { return Mathf.Clamp01(speed / maxSpeed); };
                break;

            case PartType.Arrow_Fuel:
                animator.GetDeltaFunc = () => { return 0.5f; };
                break;
        }
    }

    private void Update()
    {
        Vector3 currentPosition = transform.position;
        currentPosition.y = 0;

        moveDirection = lastPosition - currentPosition;
        // Distance per frame over frame time gives metres per second, and times 3.6 gives km/h;
        // 0.5 m in 0.05 s is 10 m/s, or 36 km/h.
        speed = moveDirection.magnitude / Time.deltaTime;
        speed *= 3.6f;
        lastPosition = currentPosition;

        VehicleTransmission transmission = vehicle.autoTransmission;

        if (!transmission.enabled)
        {
            transmission = vehicle.manualTransmission;
        }

        currentGearName = transmission.currentGearName;

        RPM = idleRPM;

        // For gear indices below 0 the idle value stays. Otherwise RPM scales linearly with speed:
        // shiftUpRPM 1400, shiftNextSpeed 40 and speed 20 give 700, and standing still gives 0,
        // below idle.
        if (transmission.currentGear > -1)
        {
            VehicleTransmission.Gear gear = transmission.gears[transmission.currentGear];

            float shiftFraction = speed / gear.shiftNextSpeed;

            RPM = shiftUpRPM * shiftFraction;
        }
    }

    public override bool IsPredefined()
    {
        return true;
    }
}
