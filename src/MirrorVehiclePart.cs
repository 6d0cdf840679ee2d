public class MirrorVehiclePart : VehiclePart
{
    public override void PrepareVehicleConstruction()
    {
        // The mirror system gives the surface its own camera and material by side.
        vehicle.mirrors.RegisterMirror(gameObject, partType);
    }
}
