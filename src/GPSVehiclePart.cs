/*
 * At construction, swaps the mesh's shared material for a new unlit material that shows the
 * settings' GPS texture; a part without a MeshRenderer is left unchanged.
 */
using UnityEngine;

public class GPSVehiclePart : VehiclePart
{
    public GPSVehiclePart()
    {
    }

    public override void PrepareVehicleConstruction()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        if (mr)
        {
            // use alt material
            Material m = new Material(Shader.Find("Unlit/Texture"));
            m.mainTexture = VehicleSettings.I.gpsTexture;

            mr.sharedMaterial = m;
        }
    }
}
