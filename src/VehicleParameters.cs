/*
 * Exposes vehicle tuning values as editable fields that hold no state of their own: each property
 * reads and writes straight through to the vehicle's rigidbody or controller. Reading or writing
 * any of them therefore needs vehicle assigned, and a change lands on the live physics at once.
 * The min and max on each attribute give only the editing range, because the setters pass any
 * value through unclamped.
 */
using UnityEngine;

public class VehicleParameters : VehiclePart
{

    #region constructor
    public VehicleParameters()
    {
    }
    #endregion

    #region editable fields

    /// <summary>
    /// This is the only property backed by the rigidbody rather than the controller.
    /// </summary>
    [EditableField(min = 1f, max = 10000f)]
    public float mass
    {
        get { return vehicle.rigidBody.mass; }
        set { vehicle.rigidBody.mass = value; }
    }

    /// <summary>
    /// Both center-of-mass offsets share the -0.9 to 0.9 range; the controller decides how they
    /// shift the center.
    /// </summary>
    [EditableField(min = -0.9f, max = 0.9f)]
    public float centerOfMassPosition
    {
        get { return vehicle.controller.centerOfMassPosition; }
        set { vehicle.controller.centerOfMassPosition = value; }
    }

    [EditableField(min = -0.9f, max = 0.9f)]
    public float centerOfMassHeightOffset
    {
        get { return vehicle.controller.centerOfMassHeightOffset; }
        set { vehicle.controller.centerOfMassHeightOffset = value; }
    }


    /// <summary>
    /// This is the only range here that allows negative values, from -1 to 3.
    /// </summary>
    [EditableField(min = -1.0f, max = 3.0f)]
    public float tireFriction
    {
        get { return vehicle.controller.tireFriction; }
        set { vehicle.controller.tireFriction = value; }
    }

    [EditableField(min = 0.0f, max = 1f)]
    public float antiRoll
    {
        get { return vehicle.controller.antiRoll; }
        set { vehicle.controller.antiRoll = value; }
    }

    [EditableField(min = 0.0f, max = 89f)]
    public float maxSteerAngle
    {
        get { return vehicle.controller.maxSteerAngle; }
        set { vehicle.controller.maxSteerAngle = value; }
    }

    [EditableField(min = 0.0f, max = 1f)]
    public float rollingResistance
    {
        get { return vehicle.controller.rollingResistance; }
        set { vehicle.controller.rollingResistance = value; }
    }

    /// <summary>
    /// This is the widest range here, 0 to 100000, and the controller receives the raw value.
    /// </summary>
    [EditableField(min = 0.0f, max = 100000f)]
    public float maxBrakeForce
    {
        get { return vehicle.controller.maxBrakeForce; }
        set { vehicle.controller.maxBrakeForce = value; }
    }

    #endregion

    #region physics controls

    /// <summary>
    /// Each assist comes as an on/off flag plus a ratio, and the ratio attributes set no min or
    /// max.
    /// </summary>
    [EditableField]
    public bool useTractionControl
    {
        get { return vehicle.controller.tractionControl; }
        set { vehicle.controller.tractionControl = value; }
    }

    [EditableField]
    public float tractionControlRatio
    {
        get { return vehicle.controller.tractionControlRatio; }
        set { vehicle.controller.tractionControlRatio = value; }
    }

    [EditableField]
    public bool useBrakeAssist
    {
        get { return vehicle.controller.brakeAssist; }
        set { vehicle.controller.brakeAssist = value; }
    }

    [EditableField]
    public float brakeAssistRatio
    {
        get { return vehicle.controller.brakeAssistRatio; }
        set { vehicle.controller.brakeAssistRatio = value; }
    }

    [EditableField]
    public bool useSteeringLimit
    {
        get { return vehicle.controller.steeringLimit; }
        set { vehicle.controller.steeringLimit = value; }
    }

    [EditableField]
    public float steeringLimitRatio
    {
        get { return vehicle.controller.steeringLimitRatio; }
        set { vehicle.controller.steeringLimitRatio = value; }
    }

    [EditableField]
    public bool useSteeringAsist
    {
        get { return vehicle.controller.steeringAssist; }
        set { vehicle.controller.steeringAssist = value; }
    }

    [EditableField]
    public float steeringAssistRatio
    {
        get { return vehicle.controller.steeringAssistRatio; }
        set { vehicle.controller.steeringAssistRatio = value; }
    }

    #endregion

}
