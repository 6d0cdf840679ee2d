using UnityEngine;

/** Entity that can be returned from EditableController.GetActiveEntity().
 */
public class EditableEntity : MonoBehaviour
{
	public int id;

	/// <summary>
	/// Defaults to the GameObject's name.
	/// </summary>
	public virtual string GetName()
	{
		return name;
	}

	virtual public void AfterActiveStateChanged()
	{
	}

	// When data is loaded all available entities are get.
	// This method is called after data is loaded, before they are visible.
	// Right after this method, this entity will be shown, AfterActiveStateChanged() will called and inspector created.
	virtual public void OnDataLoaded()
	{
	}
	
	virtual public void BeforeInspectorCreate()
	{
	}

	virtual public bool IsEditableTransform()
	{
		return false;
	}

	virtual public bool IsPredefined()
	{
		return false;
	}

	virtual public void OnTransformGizmoMoved()
	{
	}

	virtual public bool HideInSceneTree()
	{
		return false;
	}

	/// <summary>
	/// True only when a MeshRenderer exists on this object and its shared material is set.
	/// </summary>
	virtual public bool HaveMaterials()
	{
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (mr == null)
			return false;
		if (mr.sharedMaterial == null)
			return false;
		return true;
	}

	// Gizmo rendering needs to check 'HaveMaterials()' before calling this.
	virtual public Material[] GetMaterials()
	{
		MeshRenderer mr = GetComponent<MeshRenderer>();
		// Throws when there is no MeshRenderer; returns shared materials, so editing them affects
		// every user.
		return mr.sharedMaterials;
	}

}
