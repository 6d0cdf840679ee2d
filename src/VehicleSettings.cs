using System.Linq;
using UnityEngine;

[CreateAssetMenu(
    fileName = "VehicleSettings",
    menuName = "BUSSID/VehicleSettings")]
public class VehicleSettings : ScriptableObject
{
    private static VehicleSettings _I;
    public static VehicleSettings I
    {
        get
        {
            if (_I == null)
            {
                _I = Resources.Load("VehicleSettings") as VehicleSettings;
            }

            return _I;
        }
    }

    public GameObject vehiclePrefab;

    // vehicle parts
    [Header("Materials")]
    public Shader diffuseShader;
    public Shader glassShader;
    public Shader lampsShader;
    public Texture2D defaultGlowTexture;
    public Texture gpsTexture;

    // wiping
    [Header("Raindrops and wipers")]
    public RenderTexture rainDropsBuffer;
    public Material glassMaterial;
    public Material rainDropMaterial;
    public AnimationCurve leftCurve;
    public AnimationCurve rightCurve;
    public Texture2D[] rainDropsDensityTextures;
    public Material rainClearMaterial;

    // mirror
    [Header("Mirrors")]
    public LayerMask cameraCullingMask;
    public Shader mirrorMaterialShader;

    // sounds
    [Header("Engine sounds")]
    public GameObject defaultEngineSound;
    public GameObject[] engineSounds;
    public GameObject[] engineSoundsInterior;

    [Header("Another sounds")]
    public GameObject starterSound;

    // animations
    // time to make full animation cycle of indicators and arrows
    public float fullAnimationTime = 2.0f;

    // camera settings
    // (yes, the camera is THAT player, and there is no separate player)
    public float cameraFOV = 70f;
    public float cameraNear = 0.1f;
    public float cameraFar = 500f;

    // RenderTextures
    public int bufferSize = 128;

    // physics constants
    public float starterRunningTime = 1.0f;

  
    #region helper functions

    /// <summary>
    /// The interior list is searched with "_int" appended to the name, so "V8" matches an interior
    /// prefab named "V8_int". Null entries are skipped, the first match wins, and no match gives
    /// null.
    /// </summary>
    public GameObject GetEngineSoundPrefabByName(string _name, bool forInterior)
    {
        var list = forInterior ? engineSoundsInterior : engineSounds;

        if (forInterior)
        {
            _name += "_int";
        }

        foreach (var g in list)
        {
            if (g != null && g.name == _name)
            {
                return g;
            }
        }

        return null;
    }

    public static string[] GetEngineSoundNames()
    {
        return I.engineSounds.Where((GameObject s) => s != null).Select((GameObject s) => s.name).ToArray();
    }

    public bool IsUsedMaterial(Material mat)
    {
        return
            mat.shader == diffuseShader ||
            mat.shader == glassShader ||
            mat.shader == lampsShader;
    }

    #endregion

}
