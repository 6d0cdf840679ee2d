public class WiperVehiclePart : TransformAnimatedVehiclePart
{
    public override void PrepareVehicleConstruction()
    {
        // The wiper system drives the animator of each wiper by its side.
        vehicle.wipers.RegisterWiper(transformAnimator, partType);
    }
}
