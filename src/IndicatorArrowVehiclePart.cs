/*
 * Registers its animator with the engine under its arrow type and hands its GameObject to the
 * city-light lamp.
 */
using UnityEngine;

public class IndicatorArrowVehiclePart : TransformAnimatedVehiclePart
{
    public IndicatorArrowVehiclePart()
    {}

    public override void PrepareVehicleConstruction()
    {
        vehicle.engine.RegisterArrow(transformAnimator, partType);
        vehicle.lamps.cityLight.RegisterObject(gameObject);
    }
}
