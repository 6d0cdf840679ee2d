/*
 * Wraps either a reflected field or a property together with its owner object and its
 * EditableField attribute, so callers can read, write and inspect the member without knowing which
 * kind it is. Each constructor sets one of field or property and nulls the other, and every
 * accessor branches on whether field is set.
 */
using System;
using System.Reflection;

public class EditableFieldInfo
{
	public object owner;

	private FieldInfo field;

	private PropertyInfo property;

	public EditableField attr;

	public Action refreshEditorCallback;

	public Type type
	{
		get
		{
			if (field != null)
			{
				return field.FieldType;
			}
			return property.PropertyType;
		}
	}

	/// <summary>
	/// True for primitives, enums, string and decimal; Unity vectors and arrays are not simple.
	/// </summary>
	public bool isSimple
	{
		get
		{
			Type type = this.type;
			return type.IsPrimitive || type.IsEnum || type.Equals(typeof(string)) || type.Equals(typeof(decimal));
		}
	}

	public bool isEnum => type.IsEnum;

	public bool isObjectArray => attr.isObjectArray;

	/// <summary>
	/// With a null FieldInfo, the accessors would fall through to the null property and throw, so
	/// one member must be given.
	/// </summary>
	public EditableFieldInfo(object _owner, FieldInfo _field, EditableField _attr)
	{
		owner = _owner;
		field = _field;
		property = null;
		attr = _attr;
	}

	public EditableFieldInfo(object _owner, PropertyInfo _property, EditableField _attr)
	{
		owner = _owner;
		field = null;
		property = _property;
		attr = _attr;
	}

	public string GetOwnerName()
	{
		return owner.ToString();
	}

	public string GetName()
	{
		if (field != null)
		{
			return field.Name;
		}
		return property.Name;
	}

	public object GetValue()
	{
		if (field != null)
		{
			return field.GetValue(owner);
		}
		return property.GetValue(owner, null);
	}

	public void SetValue(object value)
	{
		if (field != null)
		{
			field.SetValue(owner, value);
		}
		else
		{
			property.SetValue(owner, value, null);
		}
	}

	public bool IsArray()
	{
		return type.IsArray;
	}

	/// <summary>
	/// Finds a method named AfterAnyFieldEdited on the owner, public or not, and invokes it with no
	/// arguments; an owner without such a method is left alone.
	/// </summary>
	public void PostEditCallback()
	{
		MethodInfo method = owner.GetType().GetMethod("AfterAnyFieldEdited", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method != null)
		{
			method.Invoke(owner, null);
		}
	}
}
