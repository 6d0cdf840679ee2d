/*
 * Builds a drivable vehicle, or a preview-only copy, from a model prefab and the per-name part
 * data in VehicleData. Create clones the base vehicle prefab and puts the model under it. It then
 * tags every model child with a VehiclePart component, links each part back to this vehicle and
 * loads the stored fields onto parts whose names match. ConstructVehicle runs later to set layers
 * and prepare parts. It wires the wheel parts into the controller and enables physics only when a
 * body collider and wheels exist.
 */
using System.Collections.Generic;
using System.Linq;
using EVP;
using UnityEngine;

public class NORLANIAVehicle : EditableEntity
{
	public GameObject prefab;
	public VehicleController controller;

	public VehicleLamps lamps;
	public VehicleLights lights;
	public VehicleDoors doors;
	public VehicleWipers wipers;
	public VehicleMirrors mirrors;

	public VehicleSounds sounds;

	public VehicleTransmission autoTransmission;
	public VehicleTransmission manualTransmission;
	private bool isManualTransmission = false;
	/// <summary>
	/// The setter keeps exactly one of the two transmission components enabled, so switching never
	/// leaves both or neither running.
	/// </summary>
	public bool IsManualTransmission
	{
		get {return isManualTransmission;}
		set
		{
			isManualTransmission = value;
			autoTransmission.enabled = !isManualTransmission;
			manualTransmission.enabled = isManualTransmission;
		}
	}
	public VehicleEngine engine;

	public List<VehiclePart> parts = new List<VehiclePart>();

	public Rigidbody rigidBody;
	public GameObject wheelSource;
	public Transform driverViewPoint;

	public GameObject model;

	public static NORLANIAVehicle Create(VehicleCreationContent vcc)
	{
		var cloneGO = Util.Clone(VehicleSettings.I.vehiclePrefab, true);
		cloneGO.name = vcc.name;

		GameObject modelGO = null;
		if (vcc.usePrefabAsModel)
			modelGO = vcc.prefab;
		else
			modelGO = Util.Clone(vcc.prefab, true);
		modelGO.name = "Model";

		var norlaniaVehicle = cloneGO.GetComponent<NORLANIAVehicle>();
		norlaniaVehicle.model = modelGO;
		modelGO.transform.SetParent(cloneGO.transform);

		FillVehicleParts(modelGO, vcc.vehicleData);
		norlaniaVehicle.AssignThisVehicleToItParts();
		LoadPartsFields(cloneGO, vcc.vehicleData);
		return norlaniaVehicle;
	}

	/// <summary>
	/// The preview has no vehicle root, controller or back-references. Only part and LOD types are
	/// loaded, and the exterior LOD is shown at quality level 1.
	/// </summary>
	public static GameObject CreatePreview(VehicleCreationContent vcc)
	{
		GameObject pivot = null;
		if (vcc.usePrefabAsModel)
			pivot = vcc.prefab;
		else
			pivot = Util.Clone(vcc.prefab, true);
		pivot.name = vcc.name;

		LoadPartsLOD(pivot, vcc.vehicleData);
		return pivot;
	}

	private static void FillVehicleParts(GameObject go, VehicleData vehicleData)
	{
		var children = go.GetComponentsInChildren<Transform>(true);
		foreach (var child in children)
			AssignPartType(child.gameObject, vehicleData);
	}

	// we'll fill fields in other moment
	// now we need to assign them some types because other parts rely on it
	private static VehiclePart AssignPartType(GameObject go, VehicleData vehicleData)
	{
		VehiclePart vehiclePart = null;
		var partType = VehiclePart.PartType.NotUsed;

		// On a miss, TryGetValue resets partType to the enum's default value, and that value is
		// written to the plain VehiclePart added here.
		if (vehicleData.partTypes.TryGetValue(go.name, out partType))
			vehiclePart = VehiclePart.AddPartComponentMatchedType(go, partType);
		else
			vehiclePart = go.AddComponent<VehiclePart>();

		vehiclePart.partType = partType;
		return vehiclePart;
	}

	private void AssignThisVehicleToItParts()
	{
		var parts = GetComponentsInChildren<VehiclePart>(true);
		foreach (var part in parts)
			part.vehicle = this;
	}

	/// <summary>
	/// Parts whose name has no entry, or whose entry is null, keep their component defaults.
	/// </summary>
	private static void LoadPartsFields(GameObject go, VehicleData vehicleData)
	{
		var parts = go.GetComponentsInChildren<VehiclePart>(true);
		foreach (var part in parts)
		{
			if (vehicleData.parts.ContainsKey(part.name))
			{
				var fieldGroup = vehicleData.parts[part.name];
				if (fieldGroup != null)
					fieldGroup.LoadObjectFields(part);
			}
		}
	}

	private static void LoadPartsLOD(GameObject go, VehicleData vehicleData)
	{
		var parts = new List<VehiclePart>();

		var children = go.GetComponentsInChildren<Transform>();
		foreach (var child in children)
			parts.Add(child.gameObject.AddComponent<VehiclePart>());

		foreach (var part in parts)
		{
			if (vehicleData.parts.ContainsKey(part.name))
			{
				var fieldGroup = vehicleData.parts[part.name];
				if (fieldGroup != null)
				{
					fieldGroup.LoadObjectField(part, "partType");
					fieldGroup.LoadObjectField(part, "lodType");
					part.UpdateLodVisibility(true, 1, false);

					// Rain glass is hidden in previews.
					if (part.partType == VehiclePart.PartType.RainGlass)
						part.gameObject.SetActive(false);
				}
			}
		}
	}
	public void ConstructVehicle()
	{
		var top = transform.root;
		// Every object under the root, inactive ones included, takes the root's layer.
		var allTransforms = top.GetComponentsInChildren<Transform>(true);
		foreach (var child in allTransforms)
			child.gameObject.layer = top.gameObject.layer;

		var allParts = GetComponentsInChildren<VehiclePart>(true).ToList();
		foreach (var vp in allParts)
			vp.PrepareVehicleConstruction();

		// Without includeInactive, inactive collider or wheel parts are not found here. With no
		// collider part or no wheel, the controller stays disabled and the rigidbody kinematic, so
		// the vehicle does not move under physics.
		var collider = GetComponentInChildren<ColliderVehiclePart>();
		var wheels = GetComponentsInChildren<WheelVehiclePart>();
		var hasBodyAndWheels = collider != null && wheels.Length > 0;

		if (hasBodyAndWheels)
		{
			// Wheel order in the controller follows hierarchy order.
			controller.wheels = new Wheel[wheels.Length];
			for (int i = 0; i < wheels.Length; i++)
				controller.wheels[i] = wheels[i].evpWheel;
		}
		controller.enabled = hasBodyAndWheels;

		rigidBody.isKinematic = !hasBodyAndWheels;

		// Each construction starts in automatic mode.
		IsManualTransmission = false;
	}

	public void ResetPosition()
	{
		// The vehicle is placed at the world origin with no rotation, not at any spawn point.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		controller.ResetVehicle();
		// Turning the controller off and on runs its disable and enable handlers after the reset.
		controller.enabled = false;
		controller.enabled = true;
	}

	public void UpdateLodVisibility(bool isExteriorCamera, int qualityLevel, bool isNetworkOpponent = false)
	{
	    // Only active parts are updated here, since inactive ones are not collected.
	    var thisParts = GetComponentsInChildren<VehiclePart>();
	    foreach (var part in thisParts)
	        part.UpdateLodVisibility(isExteriorCamera, qualityLevel, isNetworkOpponent);
	}
}
