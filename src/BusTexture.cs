using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BusTexture : MonoBehaviour
{
	public Material liveryMaterial;
	public Material glassMaterial;
	private Material liveryMaterialCopy;
	private Material glassMaterialCopy;
	public Texture2D ShownTexture;
	public Color plainGlassColor; //dark-colored, no decals
	public Color decalGlassColor; //white with a transparent texture
	private TextureHelper texHelper = new TextureHelper();
	private List<Material> clonedMaterials = new List<Material>();
	private bool cloned = false;
	public Texture2D CurrentTexture { get; set; }

	private void OnDestroy()
	{
		// Destroy is not allowed in edit mode, so clones are only released during play.
		if (Application.isPlaying)
			DeleteClonedMaterials();
	}

	/// <summary>
	/// Deletes all material clones created by this component.
	/// </summary>
	protected virtual void DeleteClonedMaterials()
	{
		for (int i = 0; i < clonedMaterials.Count; i++)
		{
			if (clonedMaterials[i])
				Destroy(clonedMaterials[i]);
		}
		clonedMaterials.Clear();
	}

	/// <summary>
	/// Creates copies of shared materials, so that we don't change textures for other busses.
	/// </summary>
	public virtual void CloneMaterials()
	{
		// Cloning happens once per component, and later calls keep the existing copies.
		if (cloned)
		{
			return;
		}

		cloned = true;
		DeleteClonedMaterials();
		liveryMaterialCopy = null;
		glassMaterialCopy = null;
		liveryMaterialCopy = liveryMaterial ? new Material(liveryMaterial) : null;
		glassMaterialCopy = glassMaterial ? new Material(glassMaterial) : null;
		if (liveryMaterialCopy)
		{
			clonedMaterials.Add(liveryMaterialCopy);
		}
		if (glassMaterialCopy)
		{
			clonedMaterials.Add(glassMaterialCopy);
		}
		
		//replace original materials with cloned materials
		var allChildRenderers = GetComponentsInChildren<MeshRenderer>(true);
		
		foreach (var rend in allChildRenderers)
		{
			if (rend != null)
			{
				var mats = rend.sharedMaterials;
				
				for (int i = 0; i < mats.Length; i++)
				{
					if (liveryMaterialCopy && mats[i] == liveryMaterial)
					{
						mats[i] = liveryMaterialCopy;
					}
					if (glassMaterialCopy && mats[i] == glassMaterial)
					{
						mats[i] = glassMaterialCopy;
					}
				}

				// sharedMaterials returns a copy of the array, so the edited array must be
				// assigned back.
				rend.sharedMaterials = mats;
			}
		}
	}

	/// <summary>
	/// Applies livery texture to the cloned materials.
	/// </summary>
	public virtual void SetLiveryTexture(Texture2D texture)
	{
		CloneMaterials();

		if (texture != null)
		{
			// The old shown texture is destroyed unless it is CurrentTexture, which RevertTexture
			// still needs, or the texture being applied.
			if(ShownTexture != null && ShownTexture != CurrentTexture && ShownTexture != texture) Destroy(ShownTexture);
			
			ShownTexture = texture;
			bool hasAlpha = texHelper.CheckHasAlphaByFormat(texture.format);

			if (glassMaterialCopy)
			{
				glassMaterialCopy.mainTexture = hasAlpha ? texture : null;
				glassMaterialCopy.color = hasAlpha ? decalGlassColor : plainGlassColor;//if texture does not have alpha, set glass to plainglass, set glass alpha to 0, hide window decals
			}

			if (liveryMaterialCopy)
			{
				liveryMaterialCopy.mainTexture = texture;
			}
		}
		else
		{
			Debug.Log("livery texture null");
		}
	}

	public virtual IEnumerator ClearLiveryTexture()
	{
		
		if (glassMaterialCopy)
		{
			glassMaterialCopy.mainTexture = null;
		}

		if (liveryMaterialCopy)
		{
			liveryMaterialCopy.mainTexture = null;
		}

		// Destroy takes effect at the end of the frame. Unity's null check turns true once it has,
		// which ends the wait. The default texture (CurrentTexture) is kept for RevertTexture.
		if (ShownTexture != CurrentTexture) Destroy(ShownTexture);
		else ShownTexture = null;

		yield return new WaitWhile(() => ShownTexture != null);
		ShownTexture = null;
		
	}

	public virtual Texture GetLiveryTexture()
	{
		if (liveryMaterialCopy)
		{
			return liveryMaterialCopy.mainTexture;
		}
		return null;
	}

	/// <summary>
	/// Applies current texture.
	/// </summary>
	public virtual void RevertTexture()
	{
		SetLiveryTexture(CurrentTexture);
	}

	/// <summary>
	/// Sets default texture, and applies it.
	/// </summary>
	public virtual void SetDefaultTexture(Texture2D texture)
	{
		if (texture != null)
		{
			if (CurrentTexture != texture && CurrentTexture != ShownTexture)
			{
				// The previous default is destroyed when replaced, unless it is still shown (then
				// SetLiveryTexture destroys it once another texture is shown), and a null texture
				// leaves it unchanged.
				Destroy(CurrentTexture);
			}
			CurrentTexture = texture;
		}
	}
}
