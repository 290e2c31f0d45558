/*
 * Implements a dropdown selection box with Unity's immediate-mode GUILayout, reachable through a
 * static Instance assigned in Awake. Each GUI pass the caller invokes DrawDropDownBox, which draws
 * the label and toggle button, stores the list rectangle and returns the selection. With
 * bBoxOverlay the list is drawn later by DrawGui so it overlays other controls; otherwise it is
 * drawn inline. Update runs down a shared timer that drives the list's slide animation.
 */
using UnityEngine;

public class GuiHelper : MonoBehaviour
{
  public static	GuiHelper 	Instance = null;
  
  public		Texture		ICON_DROPDWON;
  private 		bool		m_DropDownListOpened = false;
  	
  private 		int		m_iPanelState = 0;		// 0 no animation; -1 down; +1 up
  /// <summary>
  /// Counts from 1 to 0 in about a third of a second, because Update subtracts three times
  /// deltaTime.
  /// </summary>
  private 		float 		m_fPanelTimer = 0.0f;

  private 		Rect		m_rcDropDownList;
  private		Vector2		m_DropDownListScrollPos = Vector2.zero;
  
  
  private		int		m_iSel = 0;

  private		string[]	m_listEntries;

  private		bool		m_bBoxOverlay;
  
  /// <summary>
  /// Set when a pick happens inside the list; while set, the next DrawDropDownBox call keeps m_iSel
  /// instead of taking the caller's stale iSel.
  /// </summary>
  private		bool		m_bNewSel = false;
  
  
  public		bool		IsDropDownBoxOpened 	{ get { return m_DropDownListOpened; } }
  
  public		delegate	void		Delegate_CheckGuiMouseOver();
  /// <summary>
  /// Called after each background box is laid out, so the caller can test mouse-over against the
  /// last GUILayout rect.
  /// </summary>
  public	Delegate_CheckGuiMouseOver	fncCheckMouseOver;


  void Awake()
  {
    Instance = this;
  }

		void		Update()
  {

		  // When a slide finishes while closing, the state becomes 0, so the list is no longer
		  // drawn.
		  if( m_iPanelState != 0 )
		  {
		      m_fPanelTimer -= (Time.deltaTime * 3);
		      if( m_fPanelTimer < 0.0f )
			  m_iPanelState = 0;
		  
		  }

  }
  
  public	void		DrawGui()
  {
      if( m_bBoxOverlay )
      {
	    if( m_DropDownListOpened || m_iPanelState < 0)
	    {
		  
		  DrawDropDownList();
	    }
      }
  }
  
  public	void		ResetDropDownBox()
  {
    m_DropDownListScrollPos = Vector2.zero;
    m_DropDownListOpened = false;
    m_iPanelState = 0;
    m_fPanelTimer = 0.0f;
    m_bNewSel = false;
  }
  
  public	int		DrawDropDownBox( int iSel, string[] listEntries,
					 float ox, float oy, float fWidth,
					 GUIStyle styleTxt, bool bBoxOverlay )
  {	
    if( listEntries.Length == 0 )
	return -1;
    
    float	h;
    // Thirty pixels per entry, capped at 150: three entries give 90, eight give 150, and the rest
    // scroll.
    h = Mathf.Min(listEntries.Length * 30, 150);
    
    if( !m_bNewSel )
	m_iSel = iSel;
    
    m_listEntries = listEntries;
    m_bBoxOverlay = bBoxOverlay;
    
    
    GUILayout.BeginVertical();
	
    // Box for Label and dropdown button
    GUILayout.Box(string.Empty, GUILayout.Width(fWidth-40), GUILayout.Height(25) );
    
    fncCheckMouseOver();
    
    // deactivate layouting so that we can overlay
    GUILayout.Space(-25);
    
    GUILayout.BeginHorizontal();
    
    if( styleTxt != null )
    {
	GUILayout.Label(listEntries[m_iSel], styleTxt, GUILayout.Width(fWidth-40), GUILayout.Height(25) );
    }
    else
    {
	// The skin's first custom style is shared, so its alignment is changed only for this label and
	// restored afterwards.
	TextAnchor	defA = GUI.skin.customStyles[0].alignment;
	GUI.skin.customStyles[0].alignment = TextAnchor.UpperCenter;
	
	GUILayout.Label(listEntries[m_iSel], GUI.skin.customStyles[0], GUILayout.Width(fWidth-40), GUILayout.Height(25) );
		    
	GUI.skin.customStyles[0].alignment = defA;
    }
    
    
    GUILayout.Space(5);
    GUILayout.BeginVertical();
    GUILayout.Space(-4);
	if( GUILayout.Button(ICON_DROPDWON, GUILayout.Width(25), GUILayout.Height(23) ) )
	{
	    m_DropDownListOpened = !m_DropDownListOpened;
	    m_iPanelState = m_DropDownListOpened ? 1 : -1;
	    m_fPanelTimer = 1.0f;
	}
    GUILayout.EndVertical();
    
    GUILayout.EndHorizontal();
    
    GUILayout.EndVertical();
    
    
    
    // A closing list is still drawn until its slide-out ends, because state -1 keeps this true.
    if( m_DropDownListOpened || m_iPanelState < 0 )
    {
	m_rcDropDownList	= new Rect( ox, oy, fWidth, h);

	if( !m_bBoxOverlay )
	  DrawDropDownList();
    }
    
    // In inline mode a pick made just above is already held in m_iSel, so the flag can be cleared
    // before returning.
    m_bNewSel = false;
    
    return m_iSel;
  }
  
  
  public	static	void		SetTextColor( GUIStyle styl, Color col )
  {
	styl.normal.textColor 	= col;
	styl.active.textColor 	= col;
	styl.hover.textColor 	= col;
	styl.focused.textColor 	= col;
	styl.onNormal.textColor 	= col;
	styl.onHover.textColor 	= col;
	styl.onActive.textColor 	= col;
	styl.onFocused.textColor 	= col;
  }
  
  // INTERN	
	private		void		DrawDropDownList()
	{
	  
	  float	w = m_rcDropDownList.width;
	  float	h = m_rcDropDownList.height;
	  
	  GUILayout.BeginArea(m_rcDropDownList);
	  
	    float    py;
	    if( m_iPanelState < 0 )
	    {
		  // Here t = 1 - timer runs from 0 to 1. Closing gives py = -h·sin(t·90°), so the list
		  // slides up out of view; with h = 150 and timer 0.5, py ≈ -106.
		  py = Mathf.Sin((1.0f - Mathf.Clamp(m_fPanelTimer, 0.0f, 1.0f))*90*Mathf.Deg2Rad) * -h;
	    }
	    else
	    {
		  // Opening mirrors closing: py runs from -h up to 0, so with h = 150 and timer 0.5, py ≈
		  // -44.
		  py = (1 - Mathf.Sin((1.0f - Mathf.Clamp(m_fPanelTimer, 0.0f, 1.0f))*90*Mathf.Deg2Rad)) * -h;
	    }
	    
	    GUILayout.Space(py);
	    // background box: width - somehow space for the scrollbar / height space to bottom
	    GUILayout.Box(string.Empty, GUILayout.Width(w-10), GUILayout.Height(h) );
	    
	    fncCheckMouseOver();
	    
	    // Steps back by the box height so the scroll view is laid over the background box.
	    GUILayout.Space(-h);
      
	    m_DropDownListScrollPos = GUILayout.BeginScrollView(m_DropDownListScrollPos, false, true,
					GUILayout.Width(w-10), GUILayout.Height(h-10) );
					
	    GUILayout.Space(5);
	    GUILayout.BeginHorizontal();
	    GUILayout.Space(10);
	    
	    int iOldSel = m_iSel;
	    m_iSel = GUILayout.SelectionGrid(m_iSel, m_listEntries, 1, GUILayout.Width(w-45) );
	    
	    // selected det. so close box immediately
	    if( m_iSel != iOldSel )
	    {
	      m_DropDownListOpened = false;
	      m_iPanelState = -1;
	      m_fPanelTimer = 1.0f;
	      m_bNewSel = true;
	    }
	    
	    GUILayout.EndHorizontal();
	    
	    GUILayout.EndScrollView();
	    
	    GUILayout.EndArea();	
	    
	    if( !m_bBoxOverlay )
		GUILayout.Space(h + py);
	}
}
