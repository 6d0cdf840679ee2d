/*
 * Swaps the main texture on the shared materials in the vehicle's hierarchy whose texture name
 * matches liveryTextureName, and can restore the original. The matching materials are found lazily
 * on the first set, clear or revert call and cached. The first matching texture is kept as
 * initialTexture. currentTexture tracks the texture in use so that replaced runtime textures can
 * be destroyed, while initialTexture is never destroyed. With an empty name, the set, clear and
 * revert calls return at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BusTextureModVehicle : BusTexture
{
    [EditableField]
    public string liveryTextureName;

    public Texture initialTexture;
    public Texture currentTexture;

    /// <summary>
    /// Null until Initialize runs. Once it is non-null the scan counts as done, so even an empty
    /// set stops a rescan.
    /// </summary>
    private HashSet<Material> usedOnMaterials;

    public bool changeableLivery
    {
        get
        {
            return !string.IsNullOrEmpty(liveryTextureName);
        }
    }

    public void CopyTextureNameFromVehicleLiveryData()
    {
        liveryTextureName = GetComponent<VehicleLiveryTexture>().liveryTextureName;
    }

    private void Initialize()
    {
        if (!changeableLivery)
        {
            return;
        }

        if (usedOnMaterials != null)
        {
            return;
        }

        usedOnMaterials = new HashSet<Material>();

        // Names are compared exactly against the lowercased name. For example, "Livery01" matches
        // only a texture named "livery01".
        string targetTextureName = liveryTextureName.ToLower();

        // The search starts at transform.root, so renderers anywhere in the vehicle are included,
        // not just this object's children.
        MeshRenderer[] renderers = transform.root.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer meshRenderer in renderers)
        {
            // sharedMaterials are edited directly, so the new texture shows on every renderer that
            // shares a material.
            foreach (Material material in meshRenderer.sharedMaterials)
            {
                if (material.mainTexture != null && material.mainTexture.name == targetTextureName && !usedOnMaterials.Contains(material))
                {
                    if (initialTexture == null)
                    {
                        initialTexture = material.mainTexture;
                    }
                    usedOnMaterials.Add(material);
                }
            }
        }
        currentTexture = initialTexture;
    }

    public override void SetLiveryTexture(Texture2D texture)
    {
        print("::: SetLiveryTexture: " + texture);
        if (!changeableLivery)
        {
            return;
        }

        Initialize();

        // Frees the previous runtime texture, but never the original one or a texture that is
        // being applied again.
        if (currentTexture && currentTexture != initialTexture && currentTexture != texture)
        {
            Destroy(currentTexture);
        }

        currentTexture = texture;
        // A null texture falls back to the original.
        if (currentTexture == null)
        {
            currentTexture = initialTexture;
        }
        SetTextureToMaterials(currentTexture);
    }

    private void SetTextureToMaterials(Texture tex)
    {
        print("::: SetTextureToMaterials");
        if (!changeableLivery)
        {
            return;
        }

        foreach (Material material in usedOnMaterials)
        {
            print("::: material: " + material.name);
            material.mainTexture = tex;
        }
    }

    public override IEnumerator ClearLiveryTexture()
    {
        print("::: ClearLiveryTexture");
        if (!changeableLivery)
        {
            yield break;
        }

        Initialize();

        if (currentTexture && currentTexture != initialTexture)
        {
            Destroy(currentTexture);
        }
        // The materials are not changed here. RevertTexture puts initialTexture back on them.
        currentTexture = null;

        // Waits one frame before the coroutine ends.
        yield return null;
    }

    public override void RevertTexture()
    {
        print("::: RevertTexture");
        if (!changeableLivery)
        {
            return;
        }

        Initialize();
        SetTextureToMaterials(initialTexture);
    }

    /// <summary>
    /// These overrides only log, and GetLiveryTexture always returns null.
    /// </summary>
    public override void CloneMaterials()
    {
        print("::: empty call: CloneMaterials");
    }

    protected override void DeleteClonedMaterials()
    {
        print("::: empty call: DeleteClonedMaterials");
    }

    public override Texture GetLiveryTexture()
    {
        print("::: empty call: GetLiveryTexture");
        return null;
    }

    public override void SetDefaultTexture(Texture2D texture)
    {
        print("::: empty call: SetDefaultTexture");
    }
}
