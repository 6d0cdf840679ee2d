/*
 * Turns the steering wheel mesh each frame by steer input times steeringMaxAngle about a chosen
 * local axis, relative to its rotation at Start.
 */
using UnityEngine;

public class VehicleSteeringWheel : VehiclePart 
{
    #region setup

    public enum Axis { Up, Down, Left, Right, Forward, Back }

    [EditableField]
    public Axis steeringAxis
    {
        get { return _steeringAxis; }

        set
        {
            _steeringAxis = value;
            axis = GetDirection(_steeringAxis);
        }
    }

    private Axis _steeringAxis = Axis.Up;
    #endregion

    Quaternion steeringWheelInitialRotation;

    /// <summary>
    /// Kept in step with steeringAxis only through that property's setter.
    /// </summary>
    Vector3 axis = Vector3.up;


    #region editable vars

    [EditableField]
    public float steeringMaxAngle = 90f;

    #endregion


    void Start ()
	{
        steeringWheelInitialRotation = transform.localRotation;
    }
	
	void Update ()
	{
        // Composing with the rotation captured in Start keeps the turn absolute instead of
        // accumulating; steerInput 0.5 with 90 gives 45 about axis.
        transform.localRotation = steeringWheelInitialRotation *
            Quaternion.AngleAxis(
                vehicle.controller.steerInput * steeringMaxAngle, axis);
    }

    /// <summary>
    /// Undefined Axis values fall back to up.
    /// </summary>
    public static Vector3 GetDirection(Axis axis)
    {
        switch (axis)
        {
            case Axis.Up: return Vector3.up;
            case Axis.Down: return Vector3.down;
            case Axis.Left: return Vector3.left;
            case Axis.Right: return Vector3.right;
            case Axis.Forward: return Vector3.forward;
            case Axis.Back: return Vector3.back;
        }

        return Vector3.up;
    }
}
