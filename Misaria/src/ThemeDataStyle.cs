/*
 * Handles GUI theming: styles parsed from XML give per-state text colours and three-colour
 * backgrounds, and a mapper ties theme style names to lists of custom style names. RyGUIthemeStyle
 * reads its name and builds a RyGUIthemeStyleDef, which turns each State child into a
 * RyGUIthemeStyleStateDef. ApplyToStyle copies the text colours into a GUIStyle, and Draw paints
 * the tinted background through a material before drawing the content. Colour strings are either
 * hex values or '~' references to the themer's colours, resolved while parsing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one theme style name and the custom style names tied to it; the name is fixed at
/// construction.
/// </summary>
[System.Serializable]
public class RyGUIstyleConnector
{
	[SerializeField]
	private string						m_ThemeStyleName;
	[SerializeField]
	private List<string>				m_CustomStyleNames;

	public RyGUIstyleConnector(string themeStyleName)
	{
		m_ThemeStyleName	= themeStyleName;
		m_CustomStyleNames	= new List<string>();
	}

	public string ThemeStyleName
	{
		get { return m_ThemeStyleName; }
	}

	public List<string> CustomStyleNames
	{
		get { return m_CustomStyleNames; }
	}

	/// <summary>
	/// Keeps the list free of duplicates; a repeat is only logged and not added.
	/// </summary>
	public void AddCustomStyle(string customStyle)
	{
		if (!m_CustomStyleNames.Contains(customStyle))
			m_CustomStyleNames.Add(customStyle);
		else
			Debug.LogWarning("Custom Style " + customStyle + " allready in list");
	}

}

[System.Serializable]
public class RyGUIstyleMapper
{
	/// <summary>
	/// The list is the persisted data. The dictionary beside it is not serialized by Unity and is
	/// rebuilt from the list.
	/// </summary>
	[SerializeField]
	private List<RyGUIstyleConnector>		m_Connectors;

	private Dictionary<string, RyGUIstyleConnector>		m_ConnectorDict = new Dictionary<string, RyGUIstyleConnector>();

	public RyGUIstyleMapper()
	{
		m_Connectors		= new List<RyGUIstyleConnector>();
	}

	public List<RyGUIstyleConnector> Connectors
	{
		get { return m_Connectors; }
	}

	public Dictionary<string, RyGUIstyleConnector> ConnectorDict
	{
		get { return m_ConnectorDict; }
	}

	/// <summary>
	/// IsThemeStyleMapped rebuilds the dictionary first, so the Add below cannot meet a stale key.
	/// New connectors go into both collections to keep them in step.
	/// </summary>
	public void AddConnector(string themeStyleName)
	{
		if (!IsThemeStyleMapped(themeStyleName))
		{
			RyGUIstyleConnector connector = new RyGUIstyleConnector(themeStyleName);
			m_Connectors.Add(connector);
			m_ConnectorDict.Add(themeStyleName, connector);
		}
	}

	/// <summary>
	/// Searches every connector linearly; a custom style listed under two theme styles still yields
	/// true.
	/// </summary>
	public bool IsCustomStyleMapped(string customStyle)
	{
		for (int i = 0; i < m_Connectors.Count; i++)
		{
			if (m_Connectors[i].CustomStyleNames.Contains(customStyle))
				return true;
		}
		return false;
	}

	public bool IsThemeStyleMapped(string themeStyleName)
	{
		UpdateConnectorDict();
		return m_ConnectorDict.ContainsKey(themeStyleName);
	}

	/// <summary>
	/// Dictionary.Add throws if two connectors in the list share a theme style name, so the list
	/// must keep names unique.
	/// </summary>
	public void UpdateConnectorDict()
	{
		m_ConnectorDict.Clear();
		for (int i = 0; i < m_Connectors.Count; i++)
		{
			m_ConnectorDict.Add(m_Connectors[i].ThemeStyleName, m_Connectors[i]);
		}
	}
}


public class RyGUIthemeStyle
{
	private string						m_Name;
	private RyGUIthemeStyleDef			m_StyleDef;

	protected Material					m_Material;

	/// <summary>
	/// Reads the name attribute, then hands the whole node to RyGUIthemeStyleDef, which parses the
	/// State children.
	/// </summary>
	public RyGUIthemeStyle(Material material, RyXmlNode styleNode)
	{
		m_Material	= material;

		RyXml.XmlGetAttr(styleNode, "name", true, ref m_Name);
		m_StyleDef = new RyGUIthemeStyleDef(styleNode);
	}

	public string Name
	{
		get { return m_Name; }
	}

	public RyGUIthemeStyleDef StyleDef
	{
		get { return m_StyleDef; }
	}

	public Material Material
	{
		get { return m_Material; }
	}

	/// <summary>
	/// Copies only text colours; backgrounds are painted in Draw instead. The toggled states go
	/// into GUIStyle's focused and onFocused slots, and states missing from the switch are ignored.
	/// </summary>
	public void ApplyToStyle(GUIStyle style)
	{
		foreach(KeyValuePair<Misaria.EnElementGUIstate, RyGUIthemeStyleStateDef> def in m_StyleDef.StateDefs)
		{
			switch (def.Key)
			{
				case Misaria.EnElementGUIstate.normal:
					ApplyStateDef(style.normal, def.Value);
					break;
				case Misaria.EnElementGUIstate.hover:
					ApplyStateDef(style.hover, def.Value);
					break;
				case Misaria.EnElementGUIstate.active:
					ApplyStateDef(style.active, def.Value);
					break;
				case Misaria.EnElementGUIstate.toggled:
					ApplyStateDef(style.focused, def.Value);
					break;
				case Misaria.EnElementGUIstate.toggled_hover:
					ApplyStateDef(style.onFocused, def.Value);
					break;
			}
		}
	}

	private void ApplyStateDef(GUIStyleState state, RyGUIthemeStyleStateDef stateDef)
	{
		state.textColor = stateDef.textColor;
	}

	/// <summary>
	/// Draws the tinted background only when the state defines one and the style has a normal
	/// background texture. In that case the texture is drawn with the three state colours and the
	/// style's borders, and the style then draws its content with no background so it does not
	/// cover the tint. The false flags make GUIStyle draw its normal look in every case.
	/// </summary>
	public void Draw(Rect displayRect, string text, GUIStyle style, Misaria.EnElementGUIstate state)
	{
		RyGUIthemeStyleStateDef stateDef = m_StyleDef.GetStateDef(state);

		Texture2D texture = style.normal.background;

		if (stateDef != null && (stateDef.background != null) && texture != null)
		{
			m_Material.SetColor("_ColorA", stateDef.background[0]);
			m_Material.SetColor("_ColorB", stateDef.background[1]);
			m_Material.SetColor("_ColorC", stateDef.background[2]);

			Graphics.DrawTexture(displayRect, texture, style.border.left, style.border.right, style.border.top, style.border.bottom, m_Material);
			// Put back two lines later, so the next Draw call still finds the texture.
			style.normal.background = null;
			style.Draw(displayRect, text, false, false, false, false);
			style.normal.background = texture;
		}
		else
		{
			style.Draw(displayRect, text, false, false, false, false);
		}
	}
}


public class RyGUIthemeStyleDef
{
	private Dictionary<Misaria.EnElementGUIstate, RyGUIthemeStyleStateDef>		m_StateDefs = new Dictionary<Misaria.EnElementGUIstate, RyGUIthemeStyleStateDef>();


	/// <summary>
	/// Only children named State are used. Each state name may appear once, because Dictionary.Add
	/// throws on a repeat.
	/// </summary>
	public RyGUIthemeStyleDef(RyXmlNode styleNode)
	{
		for (int i = 0; i < styleNode.Childs.Count; i++)
		{
			switch (styleNode.Childs[i].Name)
			{
				case "State":
					string stateName = string.Empty;
					RyXml.XmlGetAttr(styleNode.Childs[i], "name", true, ref stateName);
					Misaria.EnElementGUIstate state = Misaria.RyGUIhelper.EnElementGUIstateFromString(stateName);
					m_StateDefs.Add(state, CreateStateDef(styleNode.Childs[i]));
					break;
			}
		}
	}

	public Dictionary<Misaria.EnElementGUIstate, RyGUIthemeStyleStateDef> StateDefs
	{
		get { return m_StateDefs; }
	}

	private RyGUIthemeStyleStateDef	CreateStateDef(RyXmlNode stateNode)
	{
		RyGUIthemeStyleStateDef	stateDef = new RyGUIthemeStyleStateDef();
		for (int i = 0; i < stateNode.Childs.Count; i++)
		{
			switch (stateNode.Childs[i].Name)
			{
				case "Background":
					RyXmlNode backNode = stateNode.Childs[i];
					int backNodeCount = backNode.Childs.Count;
					if (backNodeCount > 0)
					{
						// Created whenever the Background node has any children, even if none is
						// named ColorA, ColorB or ColorC; unset slots keep the default Color.
						stateDef.background = new Color[3];
						for (int backNodeCounter = 0; backNodeCounter < backNodeCount; backNodeCounter++)
						{
							RyXmlNode colorNode = backNode.Childs[backNodeCounter];
							switch (colorNode.Name)
							{
								case "ColorA":
									stateDef.background[0] = GetColorDefinition(colorNode.InnerText);
									break;
								case "ColorB":
									stateDef.background[1] = GetColorDefinition(colorNode.InnerText);
									break;
								case "ColorC":
									stateDef.background[2] = GetColorDefinition(colorNode.InnerText);
									break;
							}
						}
					}
					break;
				case "TextColor":
					stateDef.textColor = GetColorDefinition(stateNode.Childs[i].InnerText);
					break;
			}
		}
		return stateDef;
	}

	/// <summary>
	/// Expects at least one character, and at least two when the first is '~'. '~B', '~F' and '~T'
	/// copy the themer's background, foreground and text colour as they are at parse time, so later
	/// theme changes need a reparse. Any other '~' code logs an error and yields magenta;
	/// everything else goes to Helper.HexStringToColor.
	/// </summary>
	private Color GetColorDefinition(string colorString)
	{
		if (colorString[0] == '~')
		{
			switch (colorString[1])
			{
				case 'B':
					return RyGUImanager.Instance.Themer.ThemeColor_Background;
				case 'F':
					return RyGUImanager.Instance.Themer.ThemeColor_Foreground;
				case 'T':
					return RyGUImanager.Instance.Themer.ThemeColor_Text;
				default:
					Debug.LogError("Theming Error: " + colorString + " is invalid");
					return new Color(1f, 0, 1f, 1f);
			}
		}

		return Helper.HexStringToColor(colorString);
	}

	/// <summary>
	/// Returns null for a state with no State node, and Draw then skips the background.
	/// </summary>
	public RyGUIthemeStyleStateDef GetStateDef(Misaria.EnElementGUIstate state)
	{
		if (m_StateDefs.Count > 0 && m_StateDefs.ContainsKey(state))
			return m_StateDefs[state];
		return null;
	}
}

/// <summary>
/// When present, background holds three colours in ColorA, ColorB, ColorC order, matching the
/// material's _ColorA to _ColorC.
/// </summary>
public class RyGUIthemeStyleStateDef
{
	public Color[]			background;
	public Color			textColor;
}
