/*
 * Keeps the scene's GUI elements in one list sorted by depth, draws them each OnGUI pass and works
 * out which element the pointer is over. Each OnGUI pass refreshes the screen size and sets
 * GUI.matrix to offset by ScreenPosition and scale by GUIscaleFactor. It then clears keyboard
 * focus if UnFocus asked for it, draws the elements from first to last, and walks the list
 * backwards to pick the focused element and control. The tooltip is drawn last. A screen size
 * change recomputes the largest allowed scale, which can lower the current scale, and repositions
 * root elements. The scale only moves away from 1 on mobile targets.
 */
using UnityEngine;
using System.Collections.Generic;
using Misaria;

[System.Serializable]
[ExecuteInEditMode]
public class RyGUImanager : MonoSingleton<RyGUImanager>
{
	public int IDD;
	/// <summary>
	/// Set by UnFocus and consumed at the start of the next OnGUI pass, before any element is
	/// drawn.
	/// </summary>
	private bool m_UnsetKeyboardFocus;
	public delegate void FocusedElementChangeHandle (RyGUIelement element);
	public delegate void FocusedControlChangeHandle (RyGUIelement element);
	public delegate void ScreenSizeChangedHandle ();
	public delegate void GUIscaleChangedHandle ();

	public event FocusedElementChangeHandle OnFocusedElementChanged;
	public event FocusedControlChangeHandle OnFocusedControlChanged;
	public event ScreenSizeChangedHandle ScreenSizeChanged;
	public event GUIscaleChangedHandle GUIscaleChanged;

	public Texture2D m_txLoadIndicatorBg;

	[SerializeField]
	private AudioSource m_GUIAudioSource;
	public AudioSource GUIAudioSource
	{
		get { return m_GUIAudioSource; }
	}

	private RyGUIdoubleClickDispatcher m_DoubleClick;
	public RyGUIdoubleClickDispatcher DoubleClick
	{
		get { return m_DoubleClick; }
	}

	private GUIStyle m_StyleOutline;
	public GUIStyle StyleOutline
	{
		get { return m_StyleOutline; }
	}

	[SerializeField]
	protected RyGUIthemer m_Theme;
	public RyGUIthemer Themer
	{
		get { return m_Theme; }
	}

	private Vector2 m_ScreenPosition = Vector2.zero;
	public Vector2 ScreenPosition
	{
		get { return m_ScreenPosition; }
		set
		{
			if (value == m_ScreenPosition)
				return;
			m_ScreenPosition = value;
		}
	}

	private Vector2 m_ScreenSize = Vector2.zero;
	public Vector2 ScreenSize
	{
		get { return m_ScreenSize; }
	}

	public Rect ScreenRect
	{
		// Built from the unscaled screen size, so it covers the whole main screen whatever
		// GUIscaleFactor is.
		get { return new Rect(m_ScreenPosition.x, m_ScreenPosition.y, m_ScreenSize.x, m_ScreenSize.y); }
	}
	public bool MouseOverScreen
	{
		get { return ScreenRect.Contains(RyInput.Instance.GetPointerPos()); }
	}
	public bool MouseOverGUI
	{
		// True when the last focus search found a focusable element under the pointer; it is
		// updated once per OnGUI pass.
		get { return m_FocusedElement != null; }
	}
	
	private bool m_drawGUI = true;
	public Color m_DisableColor = new Color (1, 1, 1, 0.5f+1.5f);
	private Color m_EnableColor = Color.white;

	public GUISkin m_Skin;
	public Event e;

	private Matrix4x4 m_GUIscaleMatrix = Matrix4x4.identity;
	public Matrix4x4 GUIscaleMatrix
	{
		get { return m_GUIscaleMatrix; }
	}

	private float m_GUIscaleFactor = 1.0f;
	public float GUIscaleFactor
	{
		get { return m_GUIscaleFactor; }
	}

	
	private float m_GUIscaleFactorMin = 1.0f;
	public float GUIscaleFactorMin
	{
		// Values below 1 are ignored, so the lower scale bound never drops under 1.
		get{ return m_GUIscaleFactorMin; }
		set{
			if(value < 1.0f)
				return;
			m_GUIscaleFactorMin = value;
		}
	}

    private float m_GUIscaleFactorMax = 1.0f;
    public float GUIscaleFactorMax
    {
        // Only CalcMaxGUIscaleFactor writes the backing field; it is 1 on non-mobile targets.
        get { return m_GUIscaleFactorMax; }
    }

	private float m_GUIscaleFactorStepwidth = 0.25f;
	public float GUIscaleFactorStepwidth
	{
		// Negative widths are ignored; the width is the step that CalcMaxGUIscaleFactor rounds the
		// maximum scale down to.
		get{ return m_GUIscaleFactorStepwidth; }
		set{
			if(value<0.0f){
				return;
			}
			m_GUIscaleFactorStepwidth = value;
		}
	}

	private List<RyTimer> m_Timers = new List<RyTimer>();
	/// <summary>
	/// Each Update advances every timer in this list by the frame's delta time; null entries are
	/// removed.
	/// </summary>
	public List<RyTimer> Timers
	{
		get { return m_Timers; }
	}

	/// <summary>
	/// The topmost visible, enabled, focusable element under the pointer, as chosen by
	/// DescryFocusedElement.
	/// </summary>
	RyGUIelement m_FocusedElement;
	public RyGUIelement FocusedElement
	{
		get { return m_FocusedElement; }
	}
	/// <summary>
	/// Like the focused element, but limited to elements whose IsControl is set; the two can
	/// differ.
	/// </summary>
	RyGUIelement m_FocusedControl;
	public RyGUIelement FocusedControl
	{
		get { return m_FocusedControl; }
	}

	[SerializeField]
	private List<RyGUIelement> m_Elements = new List<RyGUIelement>();
	public List<RyGUIelement> Elements
	{ get{ return m_Elements; } }
	
	
	/// <summary>
	/// InitStyles reads m_Skin, so a skin has to be assigned before this runs from AwakeSingleton.
	/// </summary>
	public void Initialize()
	{
		InitStyles();
		InitTheme();
		InitAudioSource();
		
		
	}

	private void InitTheme ()
	{
		// Uses the serialized themer first, then one already on this GameObject, and adds a new
		// one only if neither exists.
		if (m_Theme == null)
		{
			m_Theme = GetComponent<RyGUIthemer> ();
			if (m_Theme == null)
			{
				m_Theme = gameObject.AddComponent <RyGUIthemer> ();
			}
		}
	}

    
    
	private void InitStyles()
	{
		m_StyleOutline = m_Skin.GetStyle ("WND_Outline");
	}

	private void OnStartup()
	{
		UpdateScreenSize ();
	}

    /// <summary>
    /// IDD is a random value from 0 to 100, written to the log to tell manager instances apart.
    /// </summary>
    protected override void AwakeSingleton ()
    {
		IDD =(int) (Random.value*100);
		Debug.Log("RyGUImanager IDD: "+IDD);
        Initialize ();
		m_DoubleClick = new RyGUIdoubleClickDispatcher ();
		m_DisableColor.a = 2.0f;

	}

	void Start()
	{
		// Measures the screen once before the first OnGUI pass, which also sets the scale limits.
		OnStartup ();
	}

	protected override void OnApplicationQuit ()
	{
		base.OnApplicationQuit ();
	}

	void Update()
	{
		UpdateTimers (Time.deltaTime);
	}


	void DrawGUIelements()
	{
		// The skin is assigned even when drawing is switched off.
		GUI.skin = m_Skin;

		if (m_drawGUI)
		{
			for ( int i = 0; i < m_Elements.Count; i++ )
			{
				if (m_Elements[i] != null)
				{
					// Inactive elements and those flagged DrawDiscrete are skipped by this loop.
					if (m_Elements[i].gameObject.activeInHierarchy && !m_Elements[i].DrawDiscrete)
					{
						bool isEnabled = m_Elements[i].Enabled;
                        Color color = isEnabled ? m_EnableColor : m_DisableColor;
						// The alpha of both colours is replaced by the element's inherited
						// opacity, so only the RGB of m_DisableColor has an effect here.
						color.a = m_Elements[i].OpacityInHierarchy;
						GUI.color = color;
						GUI.enabled = isEnabled;
						m_Elements[i].ExecGUIdraw ();
						// GUI.enabled and GUI.color are global IMGUI state, so they are restored
						// after each element to keep them from leaking into the next one.
						GUI.enabled = true;
						GUI.color = m_EnableColor;
					}
				}
				else
				{
					m_Elements.RemoveAt (i);

				}
			}
		}
		GUI.color = m_EnableColor;
	}
	
 
	void OnGUI()
	{
		// Times the whole pass; development builds log any pass that takes more than 1000 ms.
		int startTicks = System.Environment.TickCount;
		e = Event.current;
		
		GUI.depth = 11;
		UpdateScreenSize ();
		// Translates by ScreenPosition and scales x and y uniformly; with a factor of 1.5, an
		// element at (100, 40) is drawn at ScreenPosition plus (150, 60).
		GUI.matrix = Matrix4x4.TRS(new Vector3(m_ScreenPosition.x ,m_ScreenPosition.y , 0),Quaternion.identity, new Vector3(m_GUIscaleFactor,m_GUIscaleFactor,1));
		
		if(m_UnsetKeyboardFocus){
			// Clearing both the keyboard and hot control drops focus from text fields and releases
			// any control that is being pressed.
			GUIUtility.keyboardControl = 0;
			GUIUtility.hotControl = 0;
			m_UnsetKeyboardFocus = false;
		}
		DrawGUIelements ();
		// The focus search runs after drawing, and the tooltip is drawn after both so that it
		// appears over every element.
		DescryFocusedElement ();
		RyDialogManager.Instance.ToolTip.ExecGUIdraw ();
		
		// GUI.matrix is shared IMGUI state, so it is reset so that other GUI code later in the
		// frame draws unscaled.
		GUI.matrix = Matrix4x4.identity;
		
		int endTicks = System.Environment.TickCount;
		if (App.DEV_BUILD && endTicks - startTicks > 1000) {
			Debug.Log ("---- RyGuiManager.OnGUI - took: " + (endTicks - startTicks) + "ms");
		}
	}


	#region RyGUIelements
	/////////////////////////////////////////////////////////////////////////////////////
	// MANAGING RyGUIelements
	/////////////////////////////////////////////////////////////////////////////////////

	public void AddElement(RyGUIelement ryGUIelement)
	{
		// Duplicate adds are ignored; every add or remove re-sorts the whole list.
		if (m_Elements.Contains (ryGUIelement)) {
			return;
		}

		m_Elements.Add (ryGUIelement);
		SortRyGUIelementsByDepth ();
	}

	public void RemoveElement(RyGUIelement ryGUIelement)
	{
		if (!m_Elements.Contains (ryGUIelement)) {
			return;
		}

		m_Elements.Remove (ryGUIelement);
		SortRyGUIelementsByDepth ();
	}

	// sorts in ascending order of depth with lowest depth elements being first
	// this is required by OnMouseWheel's return false to work accurately should elements overlap
	public void SortRyGUIelementsByDepth()
	{
		// List.Sort is not stable, so elements with equal depth can swap places on any re-sort.
		m_Elements.Sort (delegate(RyGUIelement ryGUIe1, RyGUIelement ryGUIe2) { return  ryGUIe1.RyGUIdepth .CompareTo(ryGUIe2.RyGUIdepth); } );
	}

	public static void SortRyGUIelementsByDepth(List<RyGUIelement> elements)
	{
		elements.Sort (delegate(RyGUIelement ryGUIe1, RyGUIelement ryGUIe2) { return  ryGUIe1.RyGUIdepth .CompareTo(ryGUIe2.RyGUIdepth); } );
	}

	/// <summary>
	/// Only root elements, those without a parent, are repositioned here. Null entries are removed.
	/// </summary>
	public void UpdateGUIelementPlacement()
	{

		Debug.Log("---------- Global Placement Update --------------");

		for (int i = 0; i < m_Elements.Count; i++)
		{
			if (m_Elements[i] != null)
			{
				if (!m_Elements[i].HasParent) {
					m_Elements[i].UpdateScreenPosition ();
				}
			}
			else
			{
				m_Elements.RemoveAt (i);
			}
		}
	}

	/// <summary>
	/// The child lists are rebuilt from scratch. Every list is cleared first, then each element
	/// signs on with its parent, which fills the parent's list.
	/// </summary>
	public void SetRyGUIelementChildren()
	{
		for ( int i = 0; i < m_Elements.Count; i++ )
		{
			m_Elements[i].ChildRyGUIelements.Clear();
		}

		for ( int i = 0; i < Elements.Count; i++ )
		{
			m_Elements[i].SignOnParentRyGUIelement();
		} 
	}

	#endregion


	#region Managing Screensize and GUI Scale
	/////////////////////////////////////////////////////////////////////////////////////
	// MANAGING Screensize and GUI Scale
	/////////////////////////////////////////////////////////////////////////////////////


	public void UpdateScreenSize( bool bForce = false )
	{
		// Prefers the App's main screen size and falls back to the raw Screen dimensions when no
		// App instance exists.
		Vector2 screenSize = (App.Instance != null ) ?
				App.Instance.MainScreenSize
			:
				new Vector2(Screen.width, Screen.height);

		// recalculate if screen resolution has changed and update gui placement
		if ( (m_ScreenSize != screenSize) | bForce)
		{
			m_ScreenSize = screenSize;
			Debug.Log("GUI Screensize Changed: "+m_ScreenSize);
            // The maximum scale is recomputed before elements are placed, because it can lower the
            // current scale.
            this.CalcMaxGUIscaleFactor();
			this.UpdateGUIelementPlacement();
            if (ScreenSizeChanged!=null) ScreenSizeChanged();
		}
	}

	public void SetFullScreen(bool bFullScreen)
	{
		if( bFullScreen )
		{
			Debug.Log( string.Format("set fullscreen ({0}/{1})", Screen.currentResolution.width, Screen.currentResolution.height) );
			
			// Fullscreen takes the monitor's current resolution; windowed mode only clears the
			// fullscreen flag and does not change the resolution.
			Screen.SetResolution( Screen.currentResolution.width,
                				  Screen.currentResolution.height,
                				  true);
		}
		else
		{
			Debug.Log( "set windowed" );
			Screen.fullScreen = false;
		}
	}

	/// <summary>
	/// On mobile the request is clamped to [Min, Max]. For example, with Min 1 and Max 1.5 a
	/// request of 2 becomes 1.5. A value approximately equal to the current scale returns with no
	/// event, no placement update and no save. Otherwise the scale is stored, GUIscaleChanged is
	/// raised, elements are re-placed and the value is persisted. On other platforms the scale is
	/// forced to 1 without any event.
	/// </summary>
	public void SetGUIscaleFactor( float guiScaleFactor)
	{


		if(Misaria.MobileHelper.IsMobileTargetPlatform)
		{

			// constrain to boundaries
			if (guiScaleFactor < m_GUIscaleFactorMin) {
				guiScaleFactor = m_GUIscaleFactorMin;
			}
			if (guiScaleFactor > m_GUIscaleFactorMax) {
				guiScaleFactor = m_GUIscaleFactorMax;
			}
			
			if(Mathf.Approximately( guiScaleFactor, m_GUIscaleFactor) ){
				return;
			}
			
			m_GUIscaleFactor = guiScaleFactor;
			if(GUIscaleChanged!=null)GUIscaleChanged();
			Debug.Log( "GUIscaleFactor Set: "+ guiScaleFactor);
			
			this.UpdateGUIelementPlacement();
			
			
			// store in user settings since it does not depend on screen parameters and will be equal for all devices
			App.Instance.AppUserSettings.GUISCALE_FACTOR = m_GUIscaleFactor;
			App.Instance.AppUserSettings.Save ();
		}
		else
		{
			m_GUIscaleFactor = 1.0f;
		}
	}

	/// <summary>
	/// On mobile, the screen is divided by a 1024x600 reference size and the smaller ratio is kept.
	/// The result is rounded down to a multiple of the step width and floored at Min. For example,
	/// 1366x768 gives 1.334 and 1.28, so 1.28, which rounds down to 1.25. A screen size still at
	/// zero ends up at Min. Any current scale above the new maximum is lowered through
	/// SetGUIscaleFactor.
	/// </summary>
	private void CalcMaxGUIscaleFactor()
	{

        float maxAvailable = 1.0f;
		
		if(Misaria.MobileHelper.IsMobileTargetPlatform)
		{
			float maxXfactor = (m_ScreenSize.x/1024.0f);
			float maxYfactor = (m_ScreenSize.y/600.0f);
            maxAvailable = ( maxXfactor < maxYfactor) ? maxXfactor : maxYfactor;
            maxAvailable -= maxAvailable % m_GUIscaleFactorStepwidth;
        	
            if( maxAvailable < m_GUIscaleFactorMin )
				maxAvailable = m_GUIscaleFactorMin;
		}
        m_GUIscaleFactorMax = maxAvailable;
		Debug.Log( "GUIscaleFactorMax: " + m_GUIscaleFactorMax);

        if (m_GUIscaleFactor > m_GUIscaleFactorMax)
        {
            SetGUIscaleFactor(m_GUIscaleFactorMax);
        }
	}


	/// <summary>
	/// The maximum is computed first so that the chosen value is clamped against the current
	/// screen. The thresholds are checked in order and each match overwrites the previous one, so
	/// the largest match wins: 1920x1080 gives 1.25, and 2560x1600 gives 2.0. On non-mobile targets
	/// the result is 1.
	/// </summary>
	public void SetInitialGUIScale()
	{
		float gscreenScaleFactor = 1.0f;
		this.CalcMaxGUIscaleFactor ();
		
		if(Misaria.MobileHelper.IsMobileTargetPlatform) // mobile
		{
			if( Screen.width > 1280 && Screen.height > 768 ) 
			{
				gscreenScaleFactor = 1.25f;
			}
			
			if( Screen.width > 1920 && Screen.height > 900 ) 
			{
				gscreenScaleFactor = 1.50f;
			}
			
			if( Screen.width > 2048 && Screen.height > 1200 ) 
			{
				gscreenScaleFactor = 1.75f;
			}
			
			if( Screen.width > 2304 && Screen.height > 1500 ) 
			{
				gscreenScaleFactor = 2.0f;
			}
		}
		
		this.SetGUIscaleFactor(gscreenScaleFactor);
	}

    #endregion

	#region Focus Tracking
	/////////////////////////////////////////////////////////////////////////////////////
	// Focus Tracking
	/////////////////////////////////////////////////////////////////////////////////////

	void SetFocusedElement(RyGUIelement element){
		// The change event fires only on an actual change, including a change to null.
		if (m_FocusedElement == element) {
			return;
		}
		m_FocusedElement = element;
		
		if(OnFocusedElementChanged!=null)OnFocusedElementChanged( m_FocusedElement );
	}
	public void SetFocusedControl(RyGUIelement element){
		if (m_FocusedControl == element) {
			return;
		}
		m_FocusedControl = element;
		
		if(OnFocusedControlChanged!=null)OnFocusedControlChanged( m_FocusedControl );
		
	}

	public virtual void UnFocus(){
		// The reset is deferred to the next OnGUI pass; see m_UnsetKeyboardFocus.
		m_UnsetKeyboardFocus = true;
	}


	/// <summary>
	/// Walks the list from highest depth to lowest. Each element's Blocked flag is set to whether a
	/// hovered element above it has BlocksFocus set. The element that blocks is not blocked itself,
	/// and blocking does not stop lower elements from being chosen here. The first eligible element
	/// becomes the focused element and the first eligible control becomes the focused control. The
	/// loop stops once both are found.
	/// </summary>
	private void DescryFocusedElement()
	{
		bool skipped    = false;
		bool foundWidget = false;
		bool foundControl = false;
		
		for(int i=m_Elements.Count-1;i>=0; i--)
		{
			if(m_Elements[i]!=null){
				

				m_Elements[i].Blocked = skipped;
				
				if(	m_Elements[i].Visible &&
				   	m_Elements[i].Enabled &&
				   	m_Elements[i].gameObject.activeInHierarchy &&
				   	m_Elements[i].Focusable &&
				   	m_Elements[i].MouseOver
                    ){
					
					if(!foundWidget){
						SetFocusedElement(m_Elements[i]);
						foundWidget = true;
					}
					if(!foundControl && m_Elements[i].IsControl){
						SetFocusedControl(m_Elements[i]);
						foundControl = true;
					}
					
					if(m_Elements[i].BlocksFocus){
						skipped = true;
					}
					if(foundControl && foundWidget){
						break;
					}
				}
				
			}
			else{
				m_Elements.RemoveAt( i );
			}
		}
		
		// The clears are applied after the loop, so each change event fires at most once per pass.
		if(!foundControl){
			SetFocusedControl(null);
		}
		if(!foundWidget){
			SetFocusedElement(null);
		}
		
	}

	#endregion



	#region Manage GUIelements
	/////////////////////////////////////////////////////////////////////////////////////
	// Manage ROOOTEELEMENTS
	/////////////////////////////////////////////////////////////////////////////////////

	public void ReinitializeGUIsystem()
	{
        // Drawing is switched off while the list is rebuilt from every RyGUIelement that
        // FindObjectsOfType returns, then parents are linked and the list is sorted.
        m_drawGUI = false;
		m_Elements.Clear ();
		m_Elements = new List<RyGUIelement> (FindObjectsOfType (typeof(RyGUIelement)) as RyGUIelement[]);
		SetRyGUIelementChildren ();
		SortRyGUIelementsByDepth ();
        m_drawGUI = true;
	}
    #endregion


#region Create Elements

	/// <summary>
	/// Creates a new root GameObject, adds and initializes the element, and registers it with the
	/// singleton.
	/// </summary>
	public static T Create<T>( string eName ) where T : RyGUIelement
	{
		GameObject go = new GameObject(eName);
		T element = go.AddComponent<T>();
		element.Initialize();
		RyGUImanager.Instance.AddElement (element);
		return element;
	}

	/// <summary>
	/// A null parent falls back to the root overload. Otherwise the transform is parented before
	/// AddComponent, so the component is created under the parent. The logical parent link and a
	/// depth above the parent are set after registering.
	/// </summary>
	public static T Create<T>( string eName, RyGUIelement parentRyGuiElement) where T : RyGUIelement
	{
		if (parentRyGuiElement == null) {
			return	Create<T>( eName );
		}

		GameObject go = new GameObject(eName);
		go.transform.parent = parentRyGuiElement.transform;
		T element = go.AddComponent<T>();
		element.Initialize();
		RyGUImanager.Instance.AddElement (element);
        element.SetParentRyGUIelement(parentRyGuiElement);
        element.SetGUIdepthAboveParent();
		return element;
	}
	
    #endregion

    #region Audio
    /////////////////////////////////////////////////////////////////////////////////////
	// audio
	/////////////////////////////////////////////////////////////////////////////////////

	void InitAudioSource()
	{
		// Reuses the serialized source, then one already on this GameObject, and adds a new one
		// only as a last resort; in every case it is set to play on demand without looping.
		if (m_GUIAudioSource == null) {
			m_GUIAudioSource = gameObject.GetComponent<AudioSource>();
		}

		if (m_GUIAudioSource == null) {
			m_GUIAudioSource = gameObject.AddComponent<AudioSource>();
		}
	
		m_GUIAudioSource.playOnAwake = false;
		m_GUIAudioSource.loop        = false;
	}
    #endregion

    #region Misc
    private void UpdateTimers(float deltaTime)
	{
		// Null timers are removed from the list; the rest are advanced by the frame's delta time.
		for (int i = 0; i < m_Timers.Count; i++)
		{
			if (m_Timers[i] == null)
			{
				m_Timers.RemoveAt(i);
			}
			else
			{
				m_Timers[i].Update(deltaTime);
			}
		}
	}
    #endregion
}
