/*
 * Attribute that attaches a text label, given at construction, to whatever it marks.
 */
using System;

public class MODButtonMethod : System.Attribute
{
	public string label;
	public MODButtonMethod(string _label)
	{
		this.label = _label;
	}

}
