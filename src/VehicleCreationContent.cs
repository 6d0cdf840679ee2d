/*
 * Plain holder grouping a prefab, a name, vehicle data and a model flag.
 */
using UnityEngine;

public class VehicleCreationContent
{
    public GameObject prefab;
    public string name = string.Empty;
    public VehicleData vehicleData;
    public bool usePrefabAsModel;
}
