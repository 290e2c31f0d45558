using UnityEngine;

public static class ExtensionMethods
{
	/// <summary>
	/// Clone of original (Object.Instantiate), typed as the original.
	/// </summary>
	public static T Instantiate<T>(this Component comp, T original) where T : Object
	{
		return Object.Instantiate(original) as T;
	}

	/// <summary>
	/// Whether rc lies wholly inside rcOuter; shared edges count as inside.
	/// </summary>
	public static bool IsWithin(this Rect rc, Rect rcOuter)
	{
		return rc.xMin >= rcOuter.xMin && rc.yMin >= rcOuter.yMin && rc.xMax <= rcOuter.xMax && rc.yMax <= rcOuter.yMax;
	}

	/// <summary>
	/// The top-left corner (x, y).
	/// </summary>
	public static Vector2 GetPosition(this Rect rc)
	{
		return new Vector2(rc.x, rc.y);
	}
}
