/*
 * Asset that stores the render texture, materials, left and right curves, density textures and
 * animation time used for rain drops on glass.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RainDropsData", menuName = "BUSSID/RainDropsData")]
public class RainDropsData : ScriptableObject
{
    public RenderTexture rainDropsBuffer;

    public Material glassMaterial;
    public Material rainDropMaterial;

    public AnimationCurve leftCurve;
    public AnimationCurve rightCurve;

    public Texture2D[] rainDropsDensityTextures;

    public float fullAnimationTime = 2f;

    public Material rainClearMaterial;
}
