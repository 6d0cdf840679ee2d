/// <summary>
/// Registers its transform animator under its part type with the vehicle's doors.
/// </summary>
public class DoorVehiclePart : TransformAnimatedVehiclePart
{
    public DoorVehiclePart()
    {
    }

    public override void PrepareVehicleConstruction()
    {
        vehicle.doors.RegisterDoor(transformAnimator, partType);
    }
}
