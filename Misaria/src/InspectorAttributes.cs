/*
 * Reads the text of an InspectorName or InspectorTooltip attribute from a type by reflection, and
 * declares InspectorTooltip.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class InspectorAttributes
{
	
	public static string GetInspectorName(Type t)
	{
		Attribute[] attrs = Attribute.GetCustomAttributes(t);  // Reflection.
		
		// The first matching attribute wins.
		foreach (Attribute attr in attrs)
		{
		    if (attr is InspectorName)
		    {
		        return ((InspectorName)attr).Name;
		    }
		}
		
		// The empty string stands for a type that carries no such attribute.
		return string.Empty;
		
	}
	
	public static string GetInspectorTooltip(Type t)
	{
		Attribute[] attrs = Attribute.GetCustomAttributes(t);  // Reflection.
		
		foreach (Attribute attr in attrs)
		{
		    if (attr is InspectorTooltip)
		    {
		        return ((InspectorTooltip)attr).Tooltip;
		    }
		}
		
		return string.Empty;
		
	}	
}


/// <summary>
/// One per target, and while fields and properties may carry it, the getter above reads it only
/// from types.
/// </summary>
[AttributeUsage(AttributeTargets.Class | 
                AttributeTargets.Field |
                AttributeTargets.Property, 
                AllowMultiple = false )]
public class InspectorTooltip : System.Attribute
{
	public InspectorTooltip(string tooltip)
	{
		this.Tooltip = tooltip;
	}
	
    public string Tooltip 
    {
        get;
        set;
    }	
}
