/*
 * Exposes the transform's local position and rotation as editable fields, and marks the part as
 * predefined with an editable transform.
 */
using UnityEngine;

public class DriverViewPointVehiclePart : VehiclePart
{
    public DriverViewPointVehiclePart()
    {}


    #region editable fields

    [EditableField]
    public Vector3 localPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    /// <summary>
    /// Works in Euler degrees, and the getter returns Unity's normalized angles, so setting -10 on
    /// an axis reads back as 350.
    /// </summary>
    [EditableField]
    public Vector3 localRotation
    {
        get { return transform.localRotation.eulerAngles; }
        set { transform.localRotation = Quaternion.Euler(value); }
    }

    #endregion


    #region inherited methods

    public override bool IsEditableTransform()
    {
        return true;
    }

    public override bool IsPredefined()
    {
        return true;
    }

    #endregion

}
