/*
 * Captures the saveable values of an object's editable members into name-keyed dictionaries, one
 * per supported kind, and writes them back onto an object later. AddObjectFields fills the
 * dictionaries, recursing into a child group for each element of an object array, and
 * LoadObjectFields or LoadObjectField reads them back, again recursing for arrays. The class is
 * serializable, so a filled group can be turned into bytes with ByteSeriliazer and restored before
 * loading. Members marked dontSave are skipped both ways, and members of types with no dictionary
 * are ignored.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EditableFieldGroup
{
	/// <summary>
	/// Dictionaries are keyed by member name; the load methods check each one for null before
	/// reading, so a group missing a dictionary still loads whatever the others hold.
	/// </summary>
	public Dictionary<string, bool> bools = new Dictionary<string, bool>();

	public Dictionary<string, float> floats = new Dictionary<string, float>();

	public Dictionary<string, ByteSeriliazer.Vector> vectors = new Dictionary<string, ByteSeriliazer.Vector>();

	public Dictionary<string, string> strings = new Dictionary<string, string>();

	public Dictionary<string, string> enums = new Dictionary<string, string>();

	public Dictionary<string, EditableFieldGroup[]> objArrays = new Dictionary<string, EditableFieldGroup[]>();

	/// <summary>
	/// Uses Dictionary.Add, so calling this twice on one group, or on an owner with two saved
	/// members of the same name, throws ArgumentException for the duplicate key.
	/// </summary>
	public void AddObjectFields(object owner)
	{
		List<EditableFieldInfo> fields = EditableField.GetFields(owner);
		foreach (EditableFieldInfo item in fields)
		{
			if (item.attr.dontSave)
			{
				continue;
			}
			Type type = item.type;
			if (item.isObjectArray)
			{
				object[] elements = (object[])item.GetValue();
				// A null or empty array stores no entry, so a later load finds no key and leaves
				// the target member as it is.
				if (elements != null && elements.Length > 0)
				{
					EditableFieldGroup[] groups = new EditableFieldGroup[elements.Length];
					for (int i = 0; i < elements.Length; i++)
					{
						groups[i] = new EditableFieldGroup();
						groups[i].AddObjectFields(elements[i]);
					}
					objArrays.Add(item.GetName(), groups);
				}
			}
			else if (item.isEnum)
			{
				// Enums are stored by name rather than numeric value, so reordering an enum's
				// members keeps saved data readable.
				enums.Add(item.GetName(), item.GetValue().ToString());
			}
			else
			{
				// These are separate ifs rather than else-if, but the types are distinct, so at
				// most one branch runs; an int, double or other unlisted type matches none and is
				// not saved.
				if (type == typeof(bool))
				{
					bools.Add(item.GetName(), (bool)item.GetValue());
				}
				if (type == typeof(float))
				{
					floats.Add(item.GetName(), (float)item.GetValue());
				}
				if (type == typeof(string))
				{
					strings.Add(item.GetName(), (string)item.GetValue());
				}
				if (type == typeof(UnityEngine.Vector2))
				{
					vectors.Add(item.GetName(), new ByteSeriliazer.Vector((UnityEngine.Vector2)item.GetValue()));
				}
				if (type == typeof(UnityEngine.Vector3))
				{
					vectors.Add(item.GetName(), new ByteSeriliazer.Vector((UnityEngine.Vector3)item.GetValue()));
				}
				if (type == typeof(UnityEngine.Vector4))
				{
					vectors.Add(item.GetName(), new ByteSeriliazer.Vector((UnityEngine.Vector4)item.GetValue()));
				}
			}
		}
	}

	/// <summary>
	/// A member without a saved entry keeps its current value, so data saved before a member was
	/// added still loads.
	/// </summary>
	public void LoadObjectFields(object owner)
	{
		List<EditableFieldInfo> fields = EditableField.GetFields(owner);
		foreach (EditableFieldInfo item in fields)
		{
			if (item.attr.dontSave)
			{
				continue;
			}
			Type type = item.type;
			if (item.isObjectArray)
			{
				if (objArrays == null || !objArrays.ContainsKey(item.GetName()))
				{
					continue;
				}
				EditableFieldGroup[] groups = objArrays[item.GetName()];
				// Activator with a length argument builds a new array of the member's array type;
				// each element is then created with its parameterless constructor and filled from
				// the matching child group, so the array length comes from the saved data, e.g.
				// three saved groups give a three-element array.
				object[] value = Activator.CreateInstance(item.type, groups.Length) as object[];
				for (int i = 0; i < value.Length; i++)
				{
					object element = Activator.CreateInstance(item.type.GetElementType());
					groups[i].LoadObjectFields(element);
					value[i] = element;
				}
				item.SetValue(value);
			}
			else if (item.isEnum)
			{
				if (enums == null || !enums.ContainsKey(item.GetName()))
				{
					continue;
				}
				string enumName = enums[item.GetName()];
				// A saved name that no longer exists in the enum is skipped instead of letting
				// Enum.Parse throw; the check is case-sensitive.
				if (Enum.IsDefined(item.type, enumName))
				{
					item.SetValue(Enum.Parse(item.type, enumName));
				}
			}
			else
			{
				if (type == typeof(bool) && bools != null && bools.ContainsKey(item.GetName()))
				{
					item.SetValue(bools[item.GetName()]);
				}
				if (type == typeof(float) && floats != null && floats.ContainsKey(item.GetName()))
				{
					item.SetValue(floats[item.GetName()]);
				}
				if (type == typeof(string) && strings != null && strings.ContainsKey(item.GetName()))
				{
					item.SetValue(strings[item.GetName()]);
				}
				if (type == typeof(UnityEngine.Vector2) && vectors != null && vectors.ContainsKey(item.GetName()))
				{
					item.SetValue(vectors[item.GetName()].AsVector2());
				}
				if (type == typeof(UnityEngine.Vector3) && vectors != null && vectors.ContainsKey(item.GetName()))
				{
					item.SetValue(vectors[item.GetName()].AsVector3());
				}
				if (type == typeof(UnityEngine.Vector4) && vectors != null && vectors.ContainsKey(item.GetName()))
				{
					item.SetValue(vectors[item.GetName()].AsVector4());
				}
			}
		}
	}

	/// <summary>
	/// Same rules as LoadObjectFields applied to one member found by name; an unknown name, a
	/// member without the attribute or a dontSave member leaves the owner unchanged.
	/// </summary>
	public void LoadObjectField(object owner, string fieldName)
	{
		EditableFieldInfo field = EditableField.GetField(owner, fieldName);
		if (field != null && !field.attr.dontSave)
		{
			Type type = field.type;
			if (field.isObjectArray)
			{
				if (objArrays == null || !objArrays.ContainsKey(field.GetName()))
				{
					return;
				}
				EditableFieldGroup[] groups = objArrays[field.GetName()];
				object[] value = Activator.CreateInstance(field.type, groups.Length) as object[];
				for (int i = 0; i < value.Length; i++)
				{
					object element = Activator.CreateInstance(field.type.GetElementType());
					groups[i].LoadObjectFields(element);
					value[i] = element;
				}
				field.SetValue(value);
			}
			else if (field.isEnum)
			{
				if (enums == null || !enums.ContainsKey(field.GetName()))
				{
					return;
				}
				string enumName = enums[field.GetName()];
				if (Enum.IsDefined(field.type, enumName))
				{
					field.SetValue(Enum.Parse(field.type, enumName));
				}
			}
			else
			{
				if (type == typeof(bool) && bools != null && bools.ContainsKey(field.GetName()))
				{
					field.SetValue(bools[field.GetName()]);
				}
				if (type == typeof(float) && floats != null && floats.ContainsKey(field.GetName()))
				{
					field.SetValue(floats[field.GetName()]);
				}
				if (type == typeof(string) && strings != null && strings.ContainsKey(field.GetName()))
				{
					field.SetValue(strings[field.GetName()]);
				}
				if (type == typeof(UnityEngine.Vector2) && vectors != null && vectors.ContainsKey(field.GetName()))
				{
					field.SetValue(vectors[field.GetName()].AsVector2());
				}
				if (type == typeof(UnityEngine.Vector3) && vectors != null && vectors.ContainsKey(field.GetName()))
				{
					field.SetValue(vectors[field.GetName()].AsVector3());
				}
				if (type == typeof(UnityEngine.Vector4) && vectors != null && vectors.ContainsKey(field.GetName()))
				{
					field.SetValue(vectors[field.GetName()].AsVector4());
				}
			}
		}
	}
}
