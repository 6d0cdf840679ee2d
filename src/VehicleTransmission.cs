/*
 * Picks a gear each frame, either automatically from speed or by the E and Q keys, and turns it
 * into drive limits on the vehicle controller. Each gear's ratio scales engine force, and its
 * shiftNextSpeed sets both the automatic upshift point and the forward speed cap. isShifting stays
 * true for gearShiftTime after an automatic gear change.
 */
using System;
using UnityEngine;

public class VehicleTransmission : VehiclePart
{
    [EditableField(isObjectArray = true, max = 32)]
    public Gear[] gears = new Gear[]
    {
        new Gear(2.8f, 40f), new Gear(1.5f, 60f),
        new Gear(1f, 80f), new Gear(0.7f, 100f)
    };

    public bool automatic = true;
    public float shiftDownRPM = 1000;
    public float shiftUpRPM = 2000;

    [Serializable]
    public class Gear
    {
        [EditableField]
        public float ratio;
        [EditableField]
        public float shiftNextSpeed;

        public Gear() {}

        public Gear(float _ratio, float _shiftNextSpeed)
        {
            ratio = _ratio;
            shiftNextSpeed = _shiftNextSpeed;
        }
    }

    public object onGearsCountChangedParamenter;
    public Action<object> onGearsCountChanged;

    public bool isShifting { get { return gearShifting > 0.0f; } }

    /// <summary>
    /// currentGear -1 shows "N"; other gears are shown one-based, so gear 0 shows "1".
    /// </summary>
    public string currentGearName
    {
        get
        {
            return currentGear == -1 ? "N"
                : (currentGear + 1).ToString();
        }
    }

    public int currentGear = 0;
    int prevGear = 0;

    const float gearShiftTime = 0.2f;
    /// <summary>
    /// Starts at gearShiftTime on a gear change and counts down to 0 each frame.
    /// </summary>
    float gearShifting = 0.0f;
    
    void Start()
    {}

    void Update()
    {
        gearShifting = Mathf.Max(0f, gearShifting - Time.deltaTime);

        if (automatic)
            UpdateAutomatic();
        else
            UpdateManual();
    }

    /// <summary>
    /// Each key press steps one gear and the result is clamped into the array, so Q in first gear
    /// stays in first. A stopped engine zeroes drive force before any key is read.
    /// </summary>
    void UpdateManual()
    {
        if (!vehicle.engine.isEngineRunning)
        {
            vehicle.controller.maxDriveForce = 0f;
            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            currentGear++;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            currentGear--;
        }

        currentGear = Mathf.Clamp(currentGear, 0, gears.Length - 1);
        ApplyGearToVehicle(gears[currentGear]);
    }

    void UpdateAutomatic()
    {
        if (!vehicle.engine.isEngineRunning)
        {
            vehicle.controller.maxDriveForce = 0f;
            return;
        }

        float kmh = vehicle.engine.speed;
      
        // Below 1 the gear shows as neutral, but the first gear's limits still apply.
        if (kmh < 1.0f)
        {
            currentGear = -1;
            if (gears.Length > 0)
                ApplyGearToVehicle(gears[0]);
        }
        else
        {
            // Walks up from first gear while speed exceeds the gear's shiftNextSpeed. With the
            // default gears, 70 passes 40 and 60 and stops at index 2 ("3"); past the last gear it
            // stays on the last.
            currentGear = 0;
            Gear gear = gears[0];

            while (kmh > gear.shiftNextSpeed)
            {
                currentGear++;
                if (currentGear > gears.Length - 1)
                {
                    currentGear = gears.Length - 1;
                    break;
                }

                gear = gears[currentGear];
            }

            ApplyGearToVehicle(gear);
        }

        if (prevGear != currentGear)
            gearShifting = gearShiftTime;

        prevGear = currentGear;
    }

    void ApplyGearToVehicle(Gear gear)
    {
        // shiftNextSpeed is divided by 3.6 and raised 20%, so a gear with 40 gives a cap of 13.33.
        vehicle.controller.maxSpeedForward = gear.shiftNextSpeed / 3.6f * 1.2f;
        vehicle.controller.maxDriveForce = vehicle.engine.force * gear.ratio;
    }

    public override bool IsPredefined()
    {
        return true;
    }
}
