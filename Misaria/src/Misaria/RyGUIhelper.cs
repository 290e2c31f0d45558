/*
 * Static helpers for the RyGUI elements. They convert top-left-origin GUI rectangles into
 * normalized bottom-left-origin rectangles relative to RyGUImanager's screen size, and resolve
 * custom style names against an element's skin or the manager's skin. They also map element states
 * to background textures, parse state names and turn screen points into GUI points. The name
 * lookups fall back to the skin's first custom style, so a skin needs at least one.
 */
using UnityEngine;


namespace Misaria {
public static class RyGUIhelper {



	/// <summary>
	/// Insets the rect by safeFrame on every side before normalizing. With a 1000x500 screen, rect
	/// (100,50,200,100) and safeFrame 10: x = 110/1000 = 0.11, width = 180/1000 = 0.18, y = 1 -
	/// 140/500 = 0.72, height = 80/500 = 0.16.
	/// </summary>
	public static Rect GetNormalizedRect(Rect displayRect, float safeFrame)
	{
		Rect norm = new Rect();
	
		norm.x = (displayRect.x + safeFrame) / RyGUImanager.Instance.ScreenSize.x;
		norm.width = 1 - (RyGUImanager.Instance.ScreenSize.x - (displayRect.width - safeFrame*2f))  / RyGUImanager.Instance.ScreenSize.x;

	 	// Flips y: the inset bottom edge over the screen height, subtracted from 1, gives that
	 	// edge measured up from the screen bottom.
	 	norm.y = 1 - (displayRect.y + displayRect.height - safeFrame) / RyGUImanager.Instance.ScreenSize.y;
		norm.height = (displayRect.height - safeFrame*2f) / RyGUImanager.Instance.ScreenSize.y;
		
		return norm;
	}

	public static Rect GetNormalizedRect(Rect displayRect)
	{
		Rect norm = new Rect();

		norm.x = displayRect.x / RyGUImanager.Instance.ScreenSize.x;
		norm.width = 1 - (RyGUImanager.Instance.ScreenSize.x - displayRect.width)  / RyGUImanager.Instance.ScreenSize.x;

	 	norm.y = 1 - (displayRect.y + displayRect.height) / RyGUImanager.Instance.ScreenSize.y;
		norm.height = displayRect.height / RyGUImanager.Instance.ScreenSize.y;
		
		return norm;
	}

	/// <summary>
	/// Same as the unscaled overload, but the screen is measured in scaled GUI units (screen size
	/// divided by GUIscaleFactor), so on a 1000 px wide screen with factor 2 a rect 250 wide gets
	/// width 0.5.
	/// </summary>
	public static Rect GetNormalizedRectScaled(Rect displayRect)
	{
		Rect norm = new Rect();
	
		norm.x = displayRect.x / (RyGUImanager.Instance.ScreenSize.x / RyGUImanager.Instance.GUIscaleFactor);
		norm.width = 1 - (RyGUImanager.Instance.ScreenSize.x / RyGUImanager.Instance.GUIscaleFactor - displayRect.width)  / (RyGUImanager.Instance.ScreenSize.x / RyGUImanager.Instance.GUIscaleFactor);

	 	norm.y = 1 - (displayRect.y + displayRect.height) / (RyGUImanager.Instance.ScreenSize.y / RyGUImanager.Instance.GUIscaleFactor);
		norm.height = displayRect.height / (RyGUImanager.Instance.ScreenSize.y / RyGUImanager.Instance.GUIscaleFactor);

		return norm;
	}


	// ---------------------------------------------
	// find a custom style name 
	// ---------------------------------------------
	
	public static string CheckGuiStyleName(string customStyleName, RyGUIelement element)
	{
		GUISkin guiSkin = GetSkin(element);
		
		// An empty name selects the skin's first custom style, and an unknown name logs an error
		// and falls back to that same style.
		if (customStyleName == string.Empty) {
			return guiSkin.customStyles[0].name;
		}
		
		GUIStyle guiStyle = guiSkin.FindStyle(customStyleName); 
		
		if (guiStyle == null) {
			Debug.LogError("STOP!---> " + element.gameObject.name + " custom skin " + customStyleName + " not found in Skin " + RyGUImanager.Instance.m_Skin.name);
			return guiSkin.customStyles[0].name;
		}
	
		return customStyleName;
	}

	// ---------------------------------------------
	// get a List of available  custom styles
	// ---------------------------------------------
	public static string[] GetCustomStyleNames (GUISkin skin)
	{
		// A null skin means the manager's skin.
		if (skin == null) {
			skin = RyGUImanager.Instance.m_Skin;
		}
		
		string [] names = new string [ skin.customStyles.Length ];
		
		for (int i=0; i<names.Length; i++)
		{
			names[i] = skin.customStyles[i].name;
		}
		
		return names;
	}

	// ---------------------------------------------
	// get the Index for the (List) of available  custom styles
	// ---------------------------------------------
	public static int GetCustomStyleNameIndex(string customStyleName, GUISkin skin)
	{
		string[] names = GetCustomStyleNames(skin);
		
		for (int i=0; i<names.Length; i++)
		{
			if (names[i] == customStyleName) {
				return i;
			}
		}
		
		// Unknown names map to index 0, matching the first-style fallback.
		return 0;
	}

	// -----------------------------------------------
	// find and return  custom style (or default)
	// return processed  custom style name as it's given by ref)
	// -----------------------------------------------
	public static GUIStyle GetGuiStyle(ref string customStyleName, RyGUIelement element)
	{
		// Unlike CheckGuiStyleName, an unknown name is logged and null is returned; only an empty
		// name is rewritten through the ref parameter, to the first style's name.
		GUISkin guiSkin = GetSkin(element);
		GUIStyle guiStyle = null;
		
		if (customStyleName == string.Empty) {
			guiStyle = guiSkin.customStyles[0];
			customStyleName = guiStyle.name;
		} else {
			guiStyle = guiSkin.GetStyle(customStyleName);
						
			if (guiStyle == null) {
				Debug.LogError("STOP!---> " + element.gameObject.name + " custom skin " + customStyleName + " not found in Skin " + guiSkin.name);
			}
		}
		
		return guiStyle;
	}
	
	
	
	// -----------------------------------------------
	// always return a valid skin
	// -----------------------------------------------
	public static GUISkin GetSkin(RyGUIelement element)
	{
		// The element's own skin wins over the manager's; if neither is set, the error is logged
		// and null is returned.
		GUISkin guiSkin = (element.Skin != null)? element.Skin : RyGUImanager.Instance.m_Skin;
		
		if (guiSkin == null) {
			Debug.LogError("STOP!---> GUImanager has no Skin assigned!"); 
		}
			
		return guiSkin;
	}

	// -----------------------------------------------
	// GET STATE-TEXTURE
	// -----------------------------------------------
	
	public static Texture2D GetStateTexture(GUIStyle style, EnElementGUIstate guiState)
	{
		// Toggled states live in the style's focused and onFocused backgrounds; any other state
		// gives null.
		switch (guiState) {
		case EnElementGUIstate.normal :
			return style.normal.background;
		case EnElementGUIstate.hover :
			return style.hover.background;
		case EnElementGUIstate.active :
			return style.active.background;
		case EnElementGUIstate.toggled :
			return style.focused.background;
		case EnElementGUIstate.toggled_hover :
			return style.onFocused.background;
		default: 
			return null;	
		}
	}

	// -----------------------------
	// convert string to EnElementGUIstate
	// -----------------------------
	public static EnElementGUIstate EnElementGUIstateFromString(string stateName)
	{
		EnElementGUIstate state = EnElementGUIstate.normal;
		
		try {
    		// Enum.Parse is case-sensitive. An unknown name is logged and yields normal, and so is
    		// null, because ArgumentNullException is an ArgumentException.
    		state = (EnElementGUIstate) System.Enum.Parse(typeof(EnElementGUIstate), stateName);
		}
		catch (System.ArgumentException )
		{
			Debug.LogWarning("Caught EnElementGUIstate " + stateName + " undefined");
		}
		
		 return state;
	}


	// -----------------------------
	// Convert screen-space point to gui-space point
	// -----------------------------
	public static Vector2 ScreenToGUIPoint (Vector2 screenPos, bool scaled = false)
	{
		// Screen points have a bottom-left origin and GUI points a top-left one: with
		// Screen.height 600, (300,100) becomes (300,500), or (150,250) when scaled with factor 2.
		screenPos.y = Screen.height - screenPos.y;
		return scaled ? screenPos / RyGUImanager.Instance.GUIscaleFactor : screenPos;
	}
	
	
}
}
