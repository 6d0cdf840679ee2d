/*
 * Switches a pair of headlight Light components to match a three-way state and a dim flag, and
 * exposes their range, cone angle and local pose as editable values with attribute limits. Update
 * touches the lights only when one of two change triggers reports a new state or dim value.
 */
using UnityEngine;

public class VehicleLights : VehiclePart
{
    public Light far;
    public Light near;

    public HeadlightState state;
    public bool dim;

    public enum HeadlightState
    {
        Off,
        Near,
        Far
    }

    ChangedTrigger stateChanged = new ChangedTrigger(HeadlightState.Off);
    ChangedTrigger dimChanged = new ChangedTrigger(false);

    [EditableField(min = 1, max = 200)]
    public float nearRange
    {
        // The accessors go straight to the Light, so near and far must be assigned before these
        // values are read or written.
        get { return near.range; }
        set { near.range = value; }
    }

    [EditableField(min = 1, max = 179)]
    public float nearSpotAngle
    {
        get { return near.spotAngle; }
        set { near.spotAngle = value; }
    }

    [EditableField(min = 1, max = 200)]
    public float farRange
    {
        get { return far.range; }
        set { far.range = value; }
    }

    [EditableField(min = 1, max = 179)]
    public float farSpotAngle
    {
        get { return far.spotAngle; }
        set { far.spotAngle = value; }
    }

    [EditableField]
    public Vector3 localPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    [EditableField]
    public Vector3 localRotation
    {
        // The value read back is derived from the quaternion, so it may differ from the value
        // written; 370 reads back as 10.
        get { return transform.localRotation.eulerAngles; }
        set { transform.localRotation = Quaternion.Euler(value); }
    }

    public void SetHeadlightState(VehicleLights.HeadlightState _state)
    {
        state = _state;
    }

    private void Update()
    {
        // The || short-circuits, so the dim trigger is not consulted in a frame where the state
        // trigger fires.
        if (stateChanged.ThisFrame(state) || dimChanged.ThisFrame(dim))
        {
            // выбор наличия дальнего и ближнего света, не важно как было установлено ранее
            switch (state)
            {
                case VehicleLights.HeadlightState.Off:
                    near.enabled = false;
                    far.enabled = false;
                    break;

                case VehicleLights.HeadlightState.Near:
                    near.enabled = true;
                    far.enabled = false;
                    break;

                case VehicleLights.HeadlightState.Far:
                    near.enabled = false;
                    far.enabled = true;
                    break;
            }

            // Dim turns the far light on after the switch, on top of Off or Near; the near light
            // stays as the state set it.
            if (dim)
            {
                far.enabled = true;
            }
        }
    }

    public override bool IsEditableTransform()
    {
        return true;
    }

    public override bool IsPredefined()
    {
        return true;
    }
}
