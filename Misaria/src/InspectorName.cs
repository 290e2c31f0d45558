/*
 * Attribute for classes, fields and properties, holding one settable name string.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
public class InspectorName : Attribute
{
	public InspectorName(string name)
	{
		Name = name;
	}

	public string Name { get; set; }
}
