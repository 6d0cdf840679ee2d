using EVP;
using UnityEngine;

/// <summary>
/// A wheel of the vehicle: gives the vehicle controller its wheel, with the roles saved as fields.
/// </summary>
public class WheelVehiclePart : VehiclePart
{
    [EditableField]
    public bool steer = false;
    [EditableField]
    public bool drive = false;
    [EditableField]
    public bool handbrake = false;

    public Wheel evpWheel;

    public override void PrepareVehicleConstruction()
    {
        // NORLANIAVehicle.ConstructVehicle hands this wheel to the controller after every part
        // is prepared.
        evpWheel = new Wheel()
        {
            wheelCollider = gameObject.AddComponent<WheelCollider>(),
            wheelTransform = transform,
            steer = steer,
            drive = drive,
            handbrake = handbrake
        };
    }
}
