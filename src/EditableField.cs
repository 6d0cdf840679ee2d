/*
 * Marks fields and properties as editable and finds them on an object through reflection, wrapping
 * each match in an EditableFieldInfo that pairs the member with its owner and attribute settings.
 * GetFields collects every marked instance member, public or not, and GetField looks up one member
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class EditableField : Attribute
{
	public string listId;

	public bool isObjectArray;

	public bool dontSave;

	public bool multiline;

	/// <summary>
	/// Defaults for the editing range when the attribute does not set min and max.
	/// </summary>
	public float min = -100000f;

	public float max = 100000f;

	/// <summary>
	/// Returns all marked fields first, then all marked properties, in reflection order; only the
	/// first EditableField attribute on a member is used, and inherited attributes are not
	/// considered.
	/// </summary>
	public static List<EditableFieldInfo> GetFields(object owner)
	{
		List<EditableFieldInfo> infos = new List<EditableFieldInfo>();
		FieldInfo[] fields = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		foreach (FieldInfo fieldInfo in fields)
		{
			object[] customAttributes = fieldInfo.GetCustomAttributes(typeof(EditableField), inherit: false);
			if (customAttributes.Length > 0)
			{
				infos.Add(new EditableFieldInfo(owner, fieldInfo, customAttributes[0] as EditableField));
			}
		}
		PropertyInfo[] properties = owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		foreach (PropertyInfo propertyInfo in properties)
		{
			object[] customAttributes = propertyInfo.GetCustomAttributes(typeof(EditableField), inherit: false);
			if (customAttributes.Length > 0)
			{
				infos.Add(new EditableFieldInfo(owner, propertyInfo, customAttributes[0] as EditableField));
			}
		}
		return infos;
	}

	/// <summary>
	/// A field with the given name wins over a property of that name; a field without the attribute
	/// does not stop the search, so a marked property with the same name can still match. Returns
	/// null when nothing marked matches.
	/// </summary>
	public static EditableFieldInfo GetField(object owner, string fieldName)
	{
		FieldInfo fieldInfo = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault((FieldInfo sf) => sf.Name == fieldName);
		if (fieldInfo != null)
		{
			object[] customAttributes = fieldInfo.GetCustomAttributes(typeof(EditableField), inherit: false);
			if (customAttributes.Length > 0)
			{
				return new EditableFieldInfo(owner, fieldInfo, customAttributes[0] as EditableField);
			}
		}
		PropertyInfo propertyInfo = owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault((PropertyInfo sf) => sf.Name == fieldName);
		if (propertyInfo != null)
		{
			object[] customAttributes = propertyInfo.GetCustomAttributes(typeof(EditableField), inherit: false);
			if (customAttributes.Length > 0)
			{
				return new EditableFieldInfo(owner, propertyInfo, customAttributes[0] as EditableField);
			}
		}
		return null;
	}
}
