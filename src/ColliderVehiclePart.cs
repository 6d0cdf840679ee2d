/*
 * Gives the part a convex MeshCollider once the vehicle is built.
 */
using UnityEngine;

public class ColliderVehiclePart : VehiclePart
{
    public override void PrepareVehicleConstruction()
    {
        var col = gameObject.AddComponent<MeshCollider>();
        col.convex = true;
    }
}
