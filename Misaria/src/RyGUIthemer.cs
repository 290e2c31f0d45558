/*
 * Reads a theme from an XML node and applies its styles to a list of GUISkins and to the styled
 * elements registered in RyGUImanager. After SetThemeNode, ProcessTheme parses the node's Style
 * children and refreshes the mapper. It then maps each custom style name to a theme style through
 * the mapper's connectors and applies the result to skins and elements.
 */
using UnityEngine;
using System.Collections.Generic;




[System.Serializable]
[ExecuteInEditMode]
public class RyGUIthemer : MonoBehaviour {


	/// <summary>
	/// These private colors are not serialized, so they start from these defaults on each load
	/// until SetThemeColors replaces them.
	/// </summary>
	private Color m_ColGuiBg = new Color(0.4f,0.4f,0.4f,0.7f);
	private Color m_ColGuiFg = new Color(1,1,1,1f);
	private Color m_ColGuiTxt = new Color(0.6f, 0.8f, 0.8f, 1f);


	[SerializeField]
	private List<GUISkin> m_Skins = new List<GUISkin>();
	
	private RyXmlNode m_ThemeNode;
	private Material m_TextureMaterial;

	private Dictionary<string, RyGUIthemeStyle> m_ThemeStyleDict = new Dictionary<string, RyGUIthemeStyle>();
	/// <summary>
	/// Maps each custom GUI style name to the theme style it is tied to through a connector;
	/// several custom names can share one theme style.
	/// </summary>
	private Dictionary<string, RyGUIthemeStyle> m_CustomStyleDict = new Dictionary<string, RyGUIthemeStyle>();

	[SerializeField]
	private Shader m_ThemingShader;
	[SerializeField]
	private RyGUIstyleMapper m_Mapper = new RyGUIstyleMapper();



	public Color ThemeColor_Background { get { return m_ColGuiBg; } }
	public Color ThemeColor_Foreground { get { return m_ColGuiFg; } }
	public Color ThemeColor_Text { get { return m_ColGuiTxt; } }

	public List<GUISkin> Skins { get { return m_Skins; } }

	/// <summary>
	/// The material is created from ThemingShader on first access and then reused. Setting a
	/// non-null ThemingShader replaces it with a new material, while setting null is ignored.
	/// </summary>
	public Material TextureMaterial { 
		get {
			if (m_TextureMaterial == null) { 
				Debug.Log("create gui material");
				m_TextureMaterial = new Material(ThemingShader); 
			}
			if (m_TextureMaterial == null) { Debug.LogError("failed to create gui material!"); }
			return m_TextureMaterial;  
		} 
	}
	public Shader ThemingShader { 
		get { return m_ThemingShader; }
		set { 
			if (value == null) { return; }
			m_ThemingShader = value;
			m_TextureMaterial = new Material(m_ThemingShader); 
		} 
	}

	public Dictionary<string, RyGUIthemeStyle> ThemeStyleDict { get {return m_ThemeStyleDict; } }
	public Dictionary<string, RyGUIthemeStyle> CustomStyleDict { get {return m_CustomStyleDict; } }
	

	public RyGUIstyleMapper Mapper { get { return m_Mapper; } }




	/// <summary>
	/// Stale connectors are dropped first, and then every theme style that has no connector gets a
	/// new one.
	/// </summary>
	public void UpdateMapper()
	{
		// first remove missing entries
		m_Mapper.UpdateConnectorDict();
		
		
		// add new Theme-entries to mapper
		List<string> keyList = new List<string>(m_ThemeStyleDict.Keys);
		
		for (int i=0; i<keyList.Count; i++)
		{
			if (! m_Mapper.IsThemeStyleMapped(keyList[i])) {
				m_Mapper.AddConnector(keyList[i]);
			}
		}
	}


	public void SetThemeNode(RyXmlNode themeNode)
	{
		m_ThemeNode = themeNode;
		
		string name = string.Empty;
		
		RyXml.XmlGetAttr(themeNode, "name", true, ref name);
		
		Debug.Log("Set Theme: " + name);
	}

	public void SetThemeColors(Color backgroundColor,Color foregroundColor, Color textColor)
	{
		m_ColGuiBg = backgroundColor;
		m_ColGuiFg = foregroundColor;
		m_ColGuiTxt = textColor;
	}

	public void ProcessTheme()
	{
		// Cleared before the null check, so with no theme node this dictionary ends up empty while
		// the custom-style dictionary and the skins keep their previous theming.
		m_ThemeStyleDict.Clear();
		
		if (m_ThemeNode == null) { return; }
		
		for (int i=0; i<m_ThemeNode.Childs.Count; i++) {
			switch (m_ThemeNode.Childs[i].Name) {
				case "Style" :
					ProcessThemeStyle(m_ThemeNode.Childs[i]);
					break;
			}
		}
		
		m_Mapper.UpdateConnectorDict();
		
		UpdateCustomStyleDict();
		
		ApplyTheming();
	}

	void ProcessThemeStyle(RyXmlNode styleNode)
	{
		RyGUIthemeStyle ts = new RyGUIthemeStyle(TextureMaterial, styleNode);
	
		// A repeated style name replaces the earlier entry, so the last one in the node wins.
		if (m_ThemeStyleDict.ContainsKey( ts.Name)) {
			m_ThemeStyleDict[ts.Name] = ts;
		} else {
			m_ThemeStyleDict.Add(ts.Name,ts);
		}
	}

	void UpdateCustomStyleDict()
	{
		m_CustomStyleDict.Clear();
		
		for (int i=0; i<m_Mapper.Connectors.Count; i++) {
			for (int j=0; j< m_Mapper.Connectors[i].CustomStyleNames.Count; j++) {
				if (m_ThemeStyleDict.ContainsKey(m_Mapper.Connectors[i].ThemeStyleName)) {
					// Add throws if the same custom style name appears twice among connectors
					// whose theme style exists; connectors whose theme style is missing add
					// nothing.
					m_CustomStyleDict.Add(m_Mapper.Connectors[i].CustomStyleNames[j], m_ThemeStyleDict[m_Mapper.Connectors[i].ThemeStyleName]);
				}
			}
		}
	}

	public void ApplyTheming()
	{
		for (int i=0; i<m_Skins.Count; i++) {
			ApplyThemingToSkin(m_Skins[i]);
		}
		
		ApplyThemingToElements();
	}

	void ApplyThemingToSkin(GUISkin skin)
	{
		for (int i=0; i<m_Mapper.Connectors.Count; i++) {
			RyGUIstyleConnector conn = m_Mapper.Connectors[i];
			
			for (int j=0; j<conn.CustomStyleNames.Count; j++) {
				
				GUIStyle guiStyle = skin.FindStyle(conn.CustomStyleNames[j]);
				
				// GUIStyle is a reference type, so ApplyToStyle changes the style inside the skin
				// itself; names the skin lacks are skipped.
				if ( guiStyle != null && m_ThemeStyleDict.ContainsKey(conn.ThemeStyleName) ) {
					m_ThemeStyleDict[conn.ThemeStyleName].ApplyToStyle(guiStyle);
				}	
			}
		}
	}

	void ApplyThemingToElements()
	{
		List< RyGUIelement > els = RyGUImanager.Instance.Elements;
		
		int cnt = 0;
		
		for (int i=0; i<els.Count; i++) {
			// Unmapped elements are skipped and keep their current Themed flag, unlike
			// ApplyThemingToElement, which sets that flag to false.
			if (els[i] is RyGUIstyledElement && m_CustomStyleDict.ContainsKey( (els[i] as RyGUIstyledElement).CustomStyleName) ) {
				(els[i] as RyGUIstyledElement).Themed = true;
				(els[i] as RyGUIstyledElement).ThemeStyle = m_CustomStyleDict[ (els[i] as RyGUIstyledElement).CustomStyleName];
				cnt++;
			}
		}
		
		Debug.Log(cnt + " Elements Themed!");
	}

	public void ApplyThemingToElement(RyGUIstyledElement element)
	{
		element.Themed = m_CustomStyleDict.ContainsKey( element.CustomStyleName);
		
		if (element.Themed) {
			element.ThemeStyle = m_CustomStyleDict[ element.CustomStyleName];
		} else {
			Debug.LogWarning(element + " is not themeable! Theming Disabled");
		}
	}

	public void EditorLoadTheme()
	{

	}

}
