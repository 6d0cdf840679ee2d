public class RainGlassVehiclePart : VehiclePart
{
    public override void PrepareVehicleConstruction()
    {
        // The glass that shows the rain drops and the wiped areas.
        vehicle.wipers.RegisterGlass(gameObject);
    }
}
