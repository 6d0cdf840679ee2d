/*
 * Plays the engine and starter sounds from the engine's state each frame. The prefabs chosen by
 * the EngineSound name are instantiated as children, one exterior and one interior copy, and start
 * inactive. While the engine runs, UpdateEngineSound activates the copy that matches whether the
 * main camera is inside the vehicle collider's bounds, and feeds it RPM, throttle and shifting.
 * When the engine stops, both copies are deactivated. The starter sound is a child object swapped
 * whenever the starter state changes.
 */
using UnityEngine;

/// <summary>
/// Manages all vehicle sounds.
/// </summary>
public class VehicleSounds : VehiclePart
{
    // engine sounds
    RealisticEngineSound res, resInt, currentRES;

    /// <summary>
    /// Setting this rebuilds the sound objects at once, so the vehicle settings asset must already
    /// be loadable. The new sounds start silent; Update turns them on while the engine runs.
    /// </summary>
    [EditableField(listId = "EngineSounds")]
    public string EngineSound
    {
        get
        {
            return engineSound;
        }
        set
        {
            engineSound = value;
            AssignSoundPrefabsFromNames();
            DisableEngineSound();
        }
    }
    string engineSound = "default";

    // starter
    GameObject starterSound;
    
    // change detector
    ChangedTriggerBool
        starterIsOnStateChanged  = new ChangedTriggerBool(false),
        engineIsOnStateChanged   = new ChangedTriggerBool(false);

    Bounds vehicleBounds;
    MeshCollider vehicleCollider;

    void Start()
    {
        vehicleBounds = new Bounds(Vector3.zero, Vector3.one);

        // A vehicle without a ColliderVehiclePart leaves vehicleCollider null, and
        // UpdateEngineSound then counts the camera as outside.
        var colliderPart = vehicle.GetComponentInChildren<ColliderVehiclePart>();
        if (colliderPart)
            vehicleCollider = colliderPart.GetComponent<MeshCollider>();

        AssignSoundPrefabsFromNames();
        DisableEngineSound();
    }

    /// <summary>
    /// Destroys earlier copies before instantiating, so each call leaves at most one exterior and
    /// one interior copy. "default" is replaced by the name of the settings' defaultEngineSound,
    /// then both lists are searched by that name, and either prefab may be missing.
    /// </summary>
    void AssignSoundPrefabsFromNames()
    {
        if (res != null) Util.DestroyIfNotNull(res.gameObject);
        if (resInt != null) Util.DestroyIfNotNull(resInt.gameObject);

        string name = engineSound;

        if (name == "default")
        {
            name = VehicleSettings.I.defaultEngineSound.name;
        }

        var prefab = VehicleSettings.I.GetEngineSoundPrefabByName(name, false);
        var interiorPrefab = VehicleSettings.I.GetEngineSoundPrefabByName(name, true);

        if (prefab)
        {
            var resGO = Instantiate(prefab, transform);
            res = resGO.GetComponent<RealisticEngineSound>();
        }

        if (interiorPrefab)
        {
            var resGO = Instantiate(interiorPrefab, transform);
            resInt = resGO.GetComponent<RealisticEngineSound>();
        }
    }

    void Update()
    {
        bool engineIsOn     = vehicle.engine.isEngineRunning;
        bool starterIsOn    = vehicle.engine.isStarterRunning;

        // starter
        if (starterIsOnStateChanged.ThisFrame(starterIsOn))
        {
            // On each starter change the old starter object is handed off first, and a new one is
            // made only when the starter turned on.
            Util.DestroyIfNotNull(starterSound);

            if (starterIsOn)
                starterSound = Instantiate(VehicleSettings.I.starterSound,
                    transform);
        }

        // engine
        if (engineIsOnStateChanged.ThisFrame(engineIsOn))
        {
            // Only the engine stopping needs a reaction here, because a running engine is handled
            // every frame below.
            if (!engineIsOn)
                DisableEngineSound();
        }

        if (engineIsOn)
            UpdateEngineSound();
    }

    void DisableEngineSound()
    {
        if (res)
            res.gameObject.SetActive(false);
        if (resInt)
            resInt.gameObject.SetActive(false);
    }

    void UpdateEngineSound()
    {
        if (res != null || resInt != null)
        {
            var  camPos     = Camera.main.transform.position;
            // Uses the collider's world-space axis-aligned bounds, a box that can be larger than
            // the body itself; Camera.main needs a camera tagged MainCamera.
            bool isInside   = vehicleCollider != null && vehicleCollider.bounds.Contains(camPos);

            if (res)
                res.gameObject.SetActive(!isInside);
            if (resInt)
                resInt.gameObject.SetActive(isInside);

            // If the chosen copy is missing, the other one plays instead, so a vehicle with only
            // an exterior prefab still has sound from inside.
            currentRES = isInside ? resInt : res;

            if (currentRES == null) currentRES = res;
            if (currentRES == null) currentRES = resInt;

            if (currentRES != null)
            {
                if (!currentRES.gameObject.activeSelf) currentRES.gameObject.SetActive(true);

                currentRES.maxRPMLimit = vehicle.engine.maxRPM;
                // RPM is floored at 300, so an engine reporting 0 still drives the sound at 300.
                currentRES.engineCurrentRPM =
                    Mathf.Max(vehicle.engine.RPM, 300f);

                // Any nonzero throttle, negative included, counts as pressing the pedal.
                currentRES.gasPedalPressing =
                    vehicle.controller.throttleInput != 0f;

                VehicleTransmission trans = (vehicle.IsManualTransmission ?
                    vehicle.manualTransmission :
                    vehicle.autoTransmission);

                currentRES.isShifting = trans.isShifting;
            }
        }
    }

    public override bool IsPredefined()
    {
        return true;
    }

}
