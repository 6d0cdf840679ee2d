/*
 * Moves the part's GameObject to layer 1 at construction.
 */
using UnityEngine;

public class GlassVehiclePart : VehiclePart
{
    public GlassVehiclePart()
    {}

    public override void PrepareVehicleConstruction()
    {
        gameObject.layer = 1;
    }
}
