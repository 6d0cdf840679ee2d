/*
 * Base for every vehicle part: it carries the owning vehicle, the part's role and its LOD class,
 * and turns LOD settings into mesh visibility. A part is created through
 * AddPartComponentMatchedType, which picks the subclass for a role. PrepareVehicleConstruction is
 * then the hook where each subclass registers itself with the vehicle, so vehicle must be set by
 * then. UpdateLodVisibility feeds meshVisible, which finds the MeshRenderer on first use.
 */
using UnityEngine;

public class VehiclePart : EditableEntity
{
    #region part types and lod

    /// <summary>
    /// Values are grouped by hundreds per LOD level, but UpdateLodVisibility switches on the
    /// members, not the numbers.
    /// </summary>
    public enum LODType
    {
        // LOD_0
        AlwaysVisible = 0,
        // never shows on model
        AlwaysHidden = 1,

        // LOD_1
        ExteriorHiRes = 100,
        ExteriorLowRes = 150,

        // LOD_2
        InteriorHiRes = 200,
        InteriorLowRes = 250,
        DriverHumanModel = 300,
    }

    /// <summary>
    /// partType is a public serialized field and Unity stores enums by integer value, so
    /// renumbering members changes what existing data maps to.
    /// </summary>
    public enum PartType
    {
        NotUsed = 0,
        Wheel = 1,
        Collider = 2,

        Door_Front = 3,
        Door_Rear = 4,

        Mirror_Left = 5,
        Mirror_Right = 6,
        Mirror_Center = 7,

        Wiper_Left = 8,
        Wiper_Right = 9,

        RainGlass = 10,
        SteeringWheel = 11,
        GPS = 12,

        Lamp_CityLight      = 13,
        Lamp_Brake          = 14,
        Lamp_Reverse_Front  = 15,
        Lamp_Reverse_Back   = 16,
        Lamp_Hazard_Front   = 17,
        Lamp_Hazard_Rear    = 18,
        Lamp_Turn_Left      = 19,
        Lamp_Turn_Right     = 20,
        Indicator_Fuel          = 21,
        Indicator_Alarm         = 22,
        Indicator_Parking       = 23,
        Indicator_Doors         = 24,
        Indicator_Light_Near    = 25,
        Indicator_Light_Far     = 26,
        Indicator_Turn_Left     = 27,
        Indicator_Turn_Right    = 28,
        Arrow_Speed = 29,
        Arrow_RPM   = 30,
        Arrow_Fuel  = 31,

        Glass               = 32,
    }
    #endregion

    /// <summary>
    /// Subclasses dereference this in PrepareVehicleConstruction and in per-frame updates without
    /// null checks, so it must be assigned first.
    /// </summary>
    public NORLANIAVehicle vehicle;


    [EditableField]
    public PartType partType = PartType.NotUsed;
    [EditableField]
    public LODType lodType;


    private MeshRenderer meshRenderer;
    /// <summary>
    /// Latches true the first time no MeshRenderer is found; from then on every meshVisible set is
    /// ignored, even if a renderer is added later.
    /// </summary>
    private bool rendererEmpty;
    // hides or shows mesh
    protected bool meshVisible
    {
        // This property is write-only, so callers cannot read the current visibility back.
        set
        {
            if (!rendererEmpty)
            {
                // lazy getting of renderer
                if (meshRenderer == null)
                {
                    meshRenderer = gameObject.GetComponent<MeshRenderer>();

                    if (meshRenderer == null)
                    {
                        rendererEmpty = true;
                        return;
                    }
                }
                meshRenderer.enabled = value;
            }
        }
    }


    public virtual void PrepareVehicleConstruction()
    {
        // Override this method if you need any specific routine AFTER vehicle
        // is constructed. In this method you have reference to the
        // [vehicle] object.
    }

    public virtual void AfterAnyFieldEdited()
    {
    }


    #region helper functions

    /// <summary>
    /// qualityLevel selects the resolution set: 1 shows HiRes meshes and 0 shows LowRes ones,
    /// interior and exterior alike, so a value such as 2 hides both. isExteriorCamera only affects
    /// DriverHumanModel, which is hidden from the interior view. A lodType outside these cases
    /// leaves visibility unchanged.
    /// </summary>
    public void UpdateLodVisibility(bool isExteriorCamera, int qualityLevel, bool isNetworkOpponent = false)
    {
        switch (lodType)
        {
            case LODType.AlwaysVisible:
                meshVisible = true;
                break;
            case LODType.AlwaysHidden:
                meshVisible = false;
                break;

            case LODType.DriverHumanModel:
                meshVisible = isExteriorCamera;
                break;

            case LODType.ExteriorHiRes:
                meshVisible = qualityLevel == 1;
                break;
            case LODType.ExteriorLowRes:
                meshVisible = qualityLevel == 0;
                break;

            case LODType.InteriorHiRes:
                meshVisible = qualityLevel == 1;
                break;
            case LODType.InteriorLowRes:
                meshVisible = qualityLevel == 0;
              break;
        }
    }


    /// <summary>
    /// Returns the part's own transform; subclasses may return another one.
    /// </summary>
    public virtual Transform GetEditableTransform()
    {
        return this.transform;
    }


    #endregion

    /// <summary>
    /// Adds the component class for a role to go and returns it, and the caller still has to set
    /// vehicle, partType and lodType on it. Several roles share one class: all Lamp_ and Indicator_
    /// types go to LampVehiclePart. NotUsed, or any undefined value, falls back to a plain
    /// VehiclePart.
    /// </summary>
    public static VehiclePart AddPartComponentMatchedType(GameObject go, PartType type)
    {
        switch (type)
        {
            // physics
            case PartType.Wheel:
                return go.AddComponent<WheelVehiclePart>();
            case PartType.Collider:
                return go.AddComponent<ColliderVehiclePart>();

            // controls
            case PartType.Wiper_Left:
            case PartType.Wiper_Right:
                return go.AddComponent<WiperVehiclePart>();

            case PartType.Door_Front:
            case PartType.Door_Rear:
                return go.AddComponent<DoorVehiclePart>();

            case PartType.Arrow_Speed:
            case PartType.Arrow_RPM:
            case PartType.Arrow_Fuel:
                return go.AddComponent<IndicatorArrowVehiclePart>();

            case PartType.Lamp_CityLight:
            case PartType.Lamp_Brake:
            case PartType.Lamp_Reverse_Front:
            case PartType.Lamp_Reverse_Back:
            case PartType.Lamp_Hazard_Front:
            case PartType.Lamp_Hazard_Rear:
            case PartType.Lamp_Turn_Left:
            case PartType.Lamp_Turn_Right:
            case PartType.Indicator_Fuel:
            case PartType.Indicator_Alarm:
            case PartType.Indicator_Parking:
            case PartType.Indicator_Doors:
            case PartType.Indicator_Light_Near:
            case PartType.Indicator_Light_Far:
            case PartType.Indicator_Turn_Left:
            case PartType.Indicator_Turn_Right:
                return go.AddComponent<LampVehiclePart>();

            // unique
            case PartType.RainGlass:
                return go.AddComponent<RainGlassVehiclePart>();
            case PartType.Mirror_Left:
            case PartType.Mirror_Right:
            case PartType.Mirror_Center:
                return go.AddComponent<MirrorVehiclePart>();
            case PartType.SteeringWheel:
                return go.AddComponent<VehicleSteeringWheel>();
            case PartType.GPS:
                return go.AddComponent<GPSVehiclePart>();
            case PartType.Glass:
                return go.AddComponent<GlassVehiclePart>();
            default:
                return go.AddComponent<VehiclePart>();
        }
    }
}
