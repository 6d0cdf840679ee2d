/*
 * Registers its GameObject with the vehicle's lamps under its part type at construction.
 */
using UnityEngine;

public class LampVehiclePart : VehiclePart 
{
    public LampVehiclePart()
    {}

    public override void PrepareVehicleConstruction()
    {
        vehicle.lamps.RegisterLamp(
            gameObject, partType);
    }
}
