/*
 * Draws localised text with a GUIStyle, optionally through a RyGUIthemeStyle. The style is
 * resolved lazily from CustomStyleName by RyGUIhelper.GetGuiStyle and resolved again when the name
 * changes. Setting LocaKey looks the text up through RyLocaManager, and the LocaText setter raises
 * LocaTextChanged only when the text really differs. Drawing happens only on Repaint events, and
 * the size helpers measure against the resolved style.
 */
using UnityEngine;

// #######################################################################
// #######################################################################
[System.Serializable, ExecuteInEditMode]
public class RyGUIstyledElement : RyGUIelement, IRyGUIlocalised, IRyGUIstyled {
	
	public delegate void LocaTextChangedDelegate(RyGUIstyledElement element);
	public event LocaTextChangedDelegate LocaTextChanged;
	
	[SerializeField] protected string m_customStyleName = string.Empty;
	[SerializeField] protected string m_locaKey = "TXT_NONE";
	[SerializeField] protected string m_locaText = string.Empty;
	
	protected GUIStyle m_Style;
	protected bool m_Themed;
	protected RyGUIthemeStyle m_ThemeStyle;
	
	// ///////////////////////////////////////////////////////
	public virtual GUIStyle Style {
		get {
			// Resolved on first use, so a style exists even if SetGuiStyle was never called.
			if(m_Style == null)
				SetGuiStyle();
			
			return m_Style;
		}
	}
	
	public virtual string CustomStyleName {
		get { return m_customStyleName; }
		set {
			if(m_customStyleName!=value) {
				m_customStyleName = value;
				SetGuiStyle();
			}
		}
	}
	
	public virtual bool Themed {
		get { return m_Themed; }
		set {
			m_Themed = value;
		}
	}
	
	public RyGUIthemeStyle ThemeStyle {
		get { return m_ThemeStyle; }
		set { m_ThemeStyle = value; }
	}
	
	public virtual string LocaKey {
		get { return m_locaKey; }
		set {
			// Every assignment looks the text up again, even when the key is unchanged.
			m_locaKey = value;
			SetLocaText();
		}
	}
	
	public virtual string LocaText {
		get { return m_locaText; }
		set {
			if(m_locaText==value) { return; }
			m_locaText = value;
			if(LocaTextChanged!=null) { LocaTextChanged(this); }
		}
	}
	
	// ///////////////////////////////////////////////////////
	public override void OnAwake() {
		
	}
	
	public override void Initialize() {
		base.Initialize();
	}
	
	public override void LoadDefaultResources() {
		base.LoadDefaultResources();
	}
	
	// ///////////////////////////////////////////////////////
	public override void DrawGUI() {
		// Layout and input events draw nothing.
		if(e.type!=EventType.Repaint) { return; }
		
		// The theme path is used only when Themed is set and a theme style is assigned; otherwise
		// the plain style draws with no hover, active, on or focus state.
		if(m_Themed && m_ThemeStyle != null) {
			m_ThemeStyle.Draw(m_displayRect,LocaText,Style,Misaria.EnElementGUIstate.normal);
		} else {
			Style.Draw(m_displayRect,LocaText,false,false,false,false);
		}
	}
	
	// ///////////////////////////////////////////////////////
	public override void UpdateScreenPosition() {
		base.UpdateScreenPosition();
	}
	
	// //////////////////////////////////////////////////////
	public virtual void SetLocaText() {
		LocaText = RyLocaManager.Instance.GetLocaText(m_locaKey,true);
	}
	
	public virtual void SetGuiStyle() {
		// The name is passed by ref, so the helper may rewrite m_customStyleName.
		m_Style = Misaria.RyGUIhelper.GetGuiStyle(ref m_customStyleName,this);
	}
	
	public virtual void SetSizeFromBackground() {
		// Without a background texture the size is left alone.
		if(Style.normal.background==null) { return; }
		Width = Style.normal.background.width;
		Height = Style.normal.background.height;
	}
	
	public virtual void SetSizeFromGUIstyle() {
		Size = Style.CalcSize(new GUIContent(LocaText));
	}
}
