using UnityEngine;

/// <summary>
/// Triggers only if argument is different to previously specified to it.
/// </summary>
public struct ChangedTrigger
{
	private object _value;

	public ChangedTrigger(object any)
	{
		_value = any;
	}
	/// <summary>
	/// Compares references, so boxed values that are equal but separate objects count as changed.
	/// </summary>
	public bool ThisFrame(object any)
	{
		if (_value != any)
		{
			_value = any;
			return true;
		}
		return false;
	}
}

/// <summary>
/// Triggers only if boolean argument is different to previously specified to it.
/// </summary>
public struct ChangedTriggerBool
{
	private bool _value;

	public ChangedTriggerBool(bool any)
	{
		_value = any;
	}
	/// <summary>
	/// Returns true only on the first call after the value flips, and then stores the new value.
	/// </summary>
	public bool ThisFrame(bool any)
	{
		if (_value != any)
		{
			_value = any;
			return true;
		}
		return false;
	}
}
