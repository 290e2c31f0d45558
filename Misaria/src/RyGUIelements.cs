/*
 * Provides four GUI elements drawn through Unity's immediate-mode GUI. A movie element shows a
 * still picture until a delayed ready flag flips, then shows the movie. A popup opens and closes
 * once per state change, raising events, and re-places itself when the screen size changes. A
 * progress bar draws a fill strip whose width follows a clamped fraction. A scroll view lays
 * element children on a grid, scrolls them by touch with velocity and braking, and hides elements
 * outside the visible area. RyGUImanager.Instance supplies the screen rect, scale factor and
 * default skin; in the scroll view, UpdateScrollView must recompute grid, content size, positions
 * and visibility in that order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Misaria;


/// <summary>
/// Draws either the movie or the still picture, chosen by m_isMovieReady; Play, Pause and Stop
/// drive both the movie and the recorded state, and SetMovieState maps a state value onto them.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class RyGUImovie : RyGUIelement
{
    [SerializeField]
    protected MovieTexture m_Movie;
    [SerializeField]
    protected Texture2D m_Picture;
    [SerializeField]
    protected bool m_Loop = false;

    /// <summary>
    /// Not serialized, so it starts false after load; only WaitUntilReady sets it and only Stop
    /// clears it.
    /// </summary>
    protected bool m_isMovieReady = false;

    /// <summary>
    /// Records the last command issued through Play, Pause or Stop; it is never read back from the
    /// movie itself.
    /// </summary>
    [SerializeField]
	protected MovieControl m_MovieState = MovieControl.stop;

    [SerializeField]
    protected ScaleMode m_ScaleMode = ScaleMode.ScaleToFit;


	public MovieControl MovieState { get { return m_MovieState; } }


	public MovieTexture Movie
    {
        get { return m_Movie; }
        set { m_Movie = value; }
    }
    public virtual Texture2D Picture
    {
        get { return m_Picture; }
        set { m_Picture = value; }
    }
    public ScaleMode ScaleMode
    {
        get { return m_ScaleMode; }
        set { m_ScaleMode = value; }
    }
	public bool Loop
	{
		get { return m_Loop; }

		// The movie gets the flag at once if one is assigned, and Play applies it again, so a
		// movie assigned after Loop was set still loops.
		set
		{
			m_Loop = value;
			if (m_Movie != null) m_Movie.loop = m_Loop;
		}
	}

    public override void DrawGUI()
    {
        // Drawing happens only on repaint events; layout and input passes draw nothing.
        if (e.type == EventType.repaint)
        {
			if (m_Movie != null && m_isMovieReady)
			{
				GUI.DrawTexture(m_displayRect, m_Movie, m_ScaleMode);
			}
			// The two conditions exclude each other, so at most one texture is drawn per repaint;
			// if the flag is set but the movie has since been unassigned, neither is drawn.
			if (m_Picture != null && ! m_isMovieReady)
			{
				GUI.DrawTexture(m_displayRect, m_Picture, m_ScaleMode);
			}
        }
    }

    /// <summary>
    /// Sets Size to the movie's pixel width and height; without a movie the size is left unchanged.
    /// </summary>
    public virtual void SetDisplayBoxSizeFromVideo()
    {
        if (m_Movie != null)
        {
            this.Size = new Vector2(m_Movie.width, m_Movie.height);
        }
    }

	public void Play()
	{
		// Each of the three commands returns early without a movie, leaving MovieState unchanged.
		if (m_Movie == null) return;
		m_Movie.loop = m_Loop;
		m_Movie.Play();
		// The movie counts as ready only after a fixed one second delay and the end of the next
		// frame, not from any signal given by the movie; a wait still running from an earlier Play
		// is dropped.
		StopAllCoroutines();
		StartCoroutine(WaitUntilReady());
		m_MovieState = MovieControl.play;
	}

	public void Pause()
	{
		// Pause leaves a pending ready wait running, so pausing within the first second still lets
		// the movie frame replace the picture afterwards.
		if (m_Movie == null) return;
		m_Movie.Pause();
		m_MovieState = MovieControl.pause;
	}

	public void Stop()
	{
		if (m_Movie == null) return;
		m_Movie.Stop();
		// Stop clears the ready flag, and drops a pending wait that would set it again, so the still
		// picture shows again; Pause keeps the last movie frame on screen.
		StopAllCoroutines();
		m_isMovieReady = false;
		m_MovieState = MovieControl.stop;
	}

	/// <summary>
	/// Coroutine started by Play: it waits one second of scaled time, then the end of a frame, then
	/// marks the movie ready.
	/// </summary>
	IEnumerator WaitUntilReady()
	{
		yield return new WaitForSeconds(1.0f);
		yield return new WaitForEndOfFrame();
		m_isMovieReady = true;
	}


	public enum MovieControl
	{
		play = 0,
		pause = 1,
		stop = 2
	}

    public void SetMovieState(MovieControl state)
    {
        // Any value outside the three listed falls through the switch with no effect.
        switch (state)
        {
            case MovieControl.play:  Play();  break;
            case MovieControl.pause: Pause(); break;
            case MovieControl.stop:  Stop();  break;
        }
    }


}



/// <summary>
/// An open/closed element that hides and shows itself wholesale, fires Opened and Closed only on
/// real state changes, and can centre itself on screen.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class RyGUIpopup : RyGUIstyledElement
{
    /// <summary>
    /// With the default NoChange, Open leaves the popup where it is until another placement is
    /// chosen.
    /// </summary>
    [SerializeField]
    protected EnOpenPlacement m_OpenPlacement = EnOpenPlacement.NoChange;
    public enum EnOpenPlacement
    {
        NoChange = 0,
        None,
        ScreenCenter
    }

    protected bool m_IsOpen = false;

    [SerializeField]
    protected bool m_BlockFullScreen = false;


    public event OpenHandle Opened;
    public delegate void OpenHandle(RyGUIpopup popup);
    public event ClosedHandle Closed;
    public delegate void ClosedHandle(RyGUIpopup popup);


    public EnOpenPlacement OpenPlacement
    {
        get { return m_OpenPlacement; }
        // NoChange is ignored here, as in Open(placement), so once a placement is chosen it cannot
        // be reset to NoChange through this property.
        set
        {
            if (value != EnOpenPlacement.NoChange) m_OpenPlacement = value;
        }
    }

    public bool IsOpen { get { return m_IsOpen; } }

    public virtual void Open()
    {
        // A second Open while already open neither re-places the popup nor fires Opened again.
        if (m_IsOpen) return;

        // Placement runs before FullShow, so the popup is in its new position when it is first
        // shown.
        DoOpenPlacement();

        FullShow();
        m_IsOpen = true;

        if (Opened != null) Opened(this);
    }

    public virtual void Open(EnOpenPlacement openPlacement)
    {
        if (openPlacement != EnOpenPlacement.NoChange) m_OpenPlacement = openPlacement;
        Open();
    }

    public virtual void DoOpenPlacement()
    {
        switch (m_OpenPlacement)
        {
            case EnOpenPlacement.NoChange:
                break;

            case EnOpenPlacement.None:
                // do nothing :-)
                break;

            case EnOpenPlacement.ScreenCenter:
                // The screen centre is divided by the GUI scale factor to get GUI units; for
                // example, with a 1920x1080 screen and factor 2, the centre (960, 540) becomes
                // (480, 270).
                this.Center = RyGUImanager.Instance.ScreenRect.center / RyGUImanager.Instance.GUIscaleFactor;
                break;
        }
    }

    public virtual void Close()
    {
        // Hiding runs even when already closed, but Closed fires only on the open-to-closed
        // transition.
        FullHide();

        if (! m_IsOpen) return;

        m_IsOpen = false;

        if (Closed != null) Closed(this);
    }

    public bool BlockFullScreen
    {
        get { return m_BlockFullScreen; }
        set { m_BlockFullScreen = value;}
    }
    
    /// <summary>
    /// Centers at the screen when default resources are loaded by default
    /// </summary>
    ///
    /// Since we need to centralize the popup, we need to know the screen size. Now,
    /// if the popup is instantiated, for instance, at the Awake() method, it will not
    /// have set the screen rect properly, so it needs to be done in another method, and 
    /// since the LoadDefaultResources() is also called on Awake(), we cannot put our code there.
    public override void Start() {
		// Subscribes here and unsubscribes in OnDestroy, so an open popup is re-placed whenever
		// the manager reports a new screen size.
		RyGUImanager.Instance.ScreenSizeChanged += OnScreenSizeChanged;
    }

    // Method to be executed when the screen size has changed.
    private void OnScreenSizeChanged()
    {
        // Closed popups are not moved; they are placed again on their next Open.
        if(m_IsOpen) DoOpenPlacement();
    }

    void OnDestroy()
    {
        // The manager may already be gone during teardown, so the handler is removed only if the
        // instance still exists.
        if (RyGUImanager.Instance != null) RyGUImanager.Instance.ScreenSizeChanged -= OnScreenSizeChanged;
    }

    public override void Initialize() {
		base.Initialize();
    }

    public override void LoadDefaultResources() {
        base.LoadDefaultResources();
    }

	public List<RyGUIbutton> Buttons
	{
		get { return m_buttons; }
		set { m_buttons = value; }
	}
	[SerializeField]
	protected List<RyGUIbutton> m_buttons = new List<RyGUIbutton>();

	/// <summary>
	/// Returns the first button in list order with the given purpose; if none matches, it logs a
	/// warning and returns null.
	/// </summary>
	public RyGUIbutton GetButtonByPurpose(RyGUIbutton.EnButtonPurpose purpose)
	{
		for (int i = 0; i < m_buttons.Count; i++)
		{
			if (m_buttons[i].ButtonPurpose == purpose) return m_buttons[i];
		}
		Debug.LogWarning(this.gameObject.name + " has no Button with purpose: " + purpose);
		return null;
	}


	public override bool MouseOver
	{
		get
		{
			// When the popup blocks focus and is set to block the full screen, it reports the
			// pointer as over it wherever the pointer is.
			if (m_BlocksFocus && m_BlockFullScreen) return true;
			return base.MouseOver;
		}
	}

}




/// <summary>
/// Draws the main texture as the background, then the progress texture over the left part of the
/// same rect.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class RyGUIprogressBar : RyGUIcustomElement
{
    /// the 'background' texture is the assigned into RyGUIcustomElement.m_MainTexture at Unity Editor
    // m_ProgressTexture: the fill texture is the assigned into 'm_ProgressTexture' via command
    // but this ProgressTexture needs to be manually assigned as well at Editor as a workaround
    // for file identification (otherwise no RyGUIprogressBar.prefab would be written on disk)

    [SerializeField]
    protected Texture2D m_ProgressTexture;

    [SerializeField]
    protected float m_fProgress;


    public Texture2D ProgressTexture
    {
        get { return m_ProgressTexture; }
        set { m_ProgressTexture = value; }
    }


    public float Progress
    {
        get { return m_fProgress; }
        // Values are clamped to 0..1; for example, 1.3 becomes 1 and -0.2 becomes 0.
        set { m_fProgress = (value < 0.0f)? 0.0f : (value > 1.0f)? 1.0f : value; } // restrict value in range [0...1]
    }


    public override void DrawGUI()
    {
        // Without a progress texture nothing is drawn, not even the background.
        if (m_ProgressTexture != null)
        {
            GUI.DrawTexture(m_displayRect, m_MainTexture, ScaleMode.StretchToFill);

            // The fill keeps the full height and scales the width; for example, a 200-pixel-wide
            // rect at progress 0.25 gets a 50-pixel strip from the left edge, with the texture
            // stretched rather than cropped.
            GUI.DrawTexture(
                new Rect(m_displayRect.x, m_displayRect.y, m_displayRect.width * m_fProgress, m_displayRect.height),
                m_ProgressTexture,
                ScaleMode.StretchToFill
            );
        }
    }

}
		
									





/// <summary>
/// Lays out its hosted elements on a grid inside a GUI scroll group, scrolls by drag with momentum
/// on touch input, and culls elements outside the visible area.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class RyGUIscrollView : RyGUIelement
{
    // Template stuff
    [SerializeField]
    protected bool m_UseTemplate;
    [SerializeField]
    protected RyGUIscrollViewElement m_TemplateElement;

    // List of hosted ScrollView elements
    [SerializeField]
    protected List<RyGUIscrollViewElement> m_Elements = new List<RyGUIscrollViewElement>();

    // Size of an element
    [SerializeField]
    protected Vector2 m_ElementSize = new Vector2(32, 32);
    [SerializeField]
    protected bool m_ElementsFullWidth;
    [SerializeField]
    protected bool m_ElementsFullHeight;

    public enum EnArrangement
    {
        vertically = 0,
        horizontally
    }

    [SerializeField]
    protected EnArrangement m_Arrangement = EnArrangement.vertically;

    // Elements per column / row
    [SerializeField]
    protected int m_ColumnCount = 1;
    [SerializeField]
    protected int m_RowCount = 1;

    // The visible part of the ScrollView
    [SerializeField]
    protected Rect m_ScrollViewRect;

    // ScrollBar widths and visibilities
    protected float m_ScrollBarWidth;
    protected bool m_IsScrollBarVisibleHorizontal = false;
    protected float m_ScrollBarHeight;
    protected bool m_IsScrollBarVisibleVertical = false;

    // position of the scrolled view (which starts at 0, 0) in GUI
    protected Vector2 m_ScrollPosition = new Vector2();
    protected Vector2 m_ScrollPositionStart = new Vector2();
    protected Vector2 m_ScrollVelocity = new Vector2();

    protected bool m_IsTouchControled = false;
    protected bool m_IsScrolling = false;

    protected bool m_IsOptimising = true;

    // ScrollView display Rect in absolute Pixel Coordinates
    protected Rect m_TouchRect = new Rect();



    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            // A sticky view is forced visible and returns before ShowElements or HideElements
            // runs.
            if (m_sticky)
            {
                m_Visible = true;
                return;
            }
            m_Visible = value;

            if (value)
            {
                ShowElements();
            }
            else
            {
                HideElements();
            }
        }
    }

    /// <summary>
    /// Replaces the generated Content with the stored Template for a ScrollView Element
    /// </summary>
    
	public bool UseTemplate
	{
        set { m_UseTemplate = value; }
		get { return m_UseTemplate; }
    }

	public RyGUIscrollViewElement TemplateElement
	{
		set { m_TemplateElement = value; }
		get { return m_TemplateElement; }
	}

	public override bool IsControl
	{
		get { return true; }
	}

	public List<RyGUIscrollViewElement> Elements
	{
		get { return m_Elements; }
	}

    public Vector2 ElementSize
    {
        get { return m_ElementSize; }
        // Relays out only when the size actually changes.
        set { if(value == m_ElementSize) return; m_ElementSize = value; UpdateScrollView(); }
    }
   
	public float ElementWidth
	{
		get { return m_ElementSize.x; }
		set { if(Mathf.Approximately(m_ElementSize.x, value)) return; m_ElementSize.x = value; UpdateScrollView(); }
	}
	
	public virtual bool ElementsFullWidth
	{
		set
        {
            if(m_ElementsFullWidth == value) return;

            if (value && m_Arrangement == EnArrangement.horizontally)
			{ 
				Debug.LogWarning("Arrangement is horizontally -> Full Width impossible!");
			}
			
			// Full width is kept only in vertical arrangement, and any request to set it true
			// clears full height, even when the request itself is refused, so at most one of the
			// two flags is true.
			m_ElementsFullWidth = value && m_Arrangement == EnArrangement.vertically;
			if(value) m_ElementsFullHeight = false;


            // The flags are pushed to each element before relayout, so elements and grid agree on
            // full sizing.
            UpdateElementFullSize();
		    UpdateScrollView();

		}
		get { return m_ElementsFullWidth; }
	}
	
	public float ElementHeight
	{
		get { return m_ElementSize.y; }
		set { if(Mathf.Approximately(m_ElementSize.y, value)) return; m_ElementSize.y = value; UpdateScrollView(); }
	}
	
	public virtual bool ElementsFullHeight
	{
		set
		{
            if(m_ElementsFullHeight == value) return;

            if (value && m_Arrangement == EnArrangement.vertically)
			{ 
				Debug.LogWarning("Arrangement is vertically -> Full Height impossible!");
			}
			
			m_ElementsFullHeight = value && m_Arrangement == EnArrangement.horizontally;
			if(value) m_ElementsFullWidth = false;

            UpdateElementFullSize();
		    UpdateScrollView();

		}
		get { return m_ElementsFullHeight; }
	}
	
	public virtual EnArrangement Arrangement
	{
		set
		{
            if(m_Arrangement == value) return;

			m_Arrangement = value;
			
			// Switching arrangement drops whichever full-size flag the new arrangement cannot
			// hold; column and row counts are left for CalcScrollViewGrid to rederive.
			if(m_ElementsFullWidth && value == EnArrangement.horizontally) m_ElementsFullWidth = false;
			if(m_ElementsFullHeight && value == EnArrangement.vertically) m_ElementsFullHeight = false;

            UpdateScrollView();
		}
		get { return m_Arrangement; }
	}

    public int  ColumnCount { get {return m_ColumnCount;}}
    public virtual void SetColumnCount(int columnCount)
    { 
		// The column count is set here only in vertical arrangement, must be positive and must
		// differ; in horizontal arrangement CalcScrollViewGrid derives it from the row count.
		if(columnCount != m_ColumnCount && 
           columnCount > 0 && 
           m_Arrangement == EnArrangement.vertically)      
		{
			m_ColumnCount = columnCount; 
			UpdateScrollView();
		}
    }

    public int  RowCount { get {return m_RowCount;}}
    public virtual void SetRowCount(int rowCount)
    { 
		if(rowCount != m_RowCount && 
           rowCount > 0 && 
           m_Arrangement == EnArrangement.horizontally)      
		{		
			m_RowCount = rowCount; 
			UpdateScrollView();
		}
    }

    public Rect ScrollViewRect { get { return m_ScrollViewRect; } }
    public Vector2 ScrollPosition { get { return m_ScrollPosition; } set {m_ScrollPosition = value;} }
    public bool IsScrollBarVisibleHorizontal { get { return m_IsScrollBarVisibleHorizontal; } }
    public bool IsScrollBarVisibleVertical { get { return m_IsScrollBarVisibleVertical; } }
    public Vector2 ScrollVelocity { get { return m_ScrollVelocity; } }
    
    public bool IsScrolling 
    {
        get { return m_IsScrolling; } 
        protected set { m_IsScrolling = value;  }
    }

    public bool IsOptimising 
    {
        get { return m_IsOptimising; }
        set 
        { 
            if (m_IsOptimising == value) return;
            m_IsOptimising = value;
            // Turning culling on applies it at once; turning it off shows every element.
            if(value) ScrollViewOptimizations();
            else ShowElements();
        }
    }



    public override void Start()
    {
        base.Start();
        // Scroll bar sizes are read before the first layout because CalcScrollView subtracts them
        // from the display rect.
        SetScrollBarSizes();
        UpdateScrollView();
    }


    public override void Update()
    {
        base.Update();

        // Touch scrolling runs only while RyInput reports touch input; otherwise the GUI scroll
        // bars alone move the view.
        if (RyInput.Instance.IsUsingTouchInputNow)
        {
            TouchScroll();
        }

    }
    
    public override void DrawGUI()
    {
        base.DrawGUI();

        DrawScrollView();
    }

    protected virtual void DrawScrollView()
    {
        // Depending on the EventType we need to handle the scrollposition
        Vector2 lastScrollPosition = e.type == EventType.Layout ? m_ScrollPosition + m_ScrollVelocity : m_ScrollPosition;

        // Draw ScrollView and store the new scrollContent
        lastScrollPosition = GUI.BeginScrollView(m_displayRect, lastScrollPosition, m_ScrollViewRect);
        
        // A blocked view discards the position returned by the GUI; culling reruns only when the
        // position actually moved.
        if(!m_Blocked && m_ScrollPosition != lastScrollPosition)
        {
	        m_ScrollPosition = lastScrollPosition;
            ScrollViewOptimizations();
        }
        
	    // Draw the Elements
	    for (int i = 0; i < m_Elements.Count; i++)
	    {
	        m_Elements[i].ExecGUIdraw();
		}

        GUI.EndScrollView();

	}
	
	
    
    protected virtual void TouchScroll() 
    {
		// Start wait Touch from scrollView and calc the relative start position
        if (! m_IsTouchControled && m_MouseOver)
        {
            if (m_IsScrollBarVisibleHorizontal || m_IsScrollBarVisibleVertical)
            {
                if (Input.touchCount > 0)
                {
                    Touch otouch = Input.GetTouch(0);
                    if(otouch.phase == TouchPhase.Began)
                    {
						// A new touch zeroes the velocity, so touching the view stops any
						// momentum.
						m_ScrollVelocity.Set(0f, 0f);

                        m_ScrollPositionStart = RyGUIhelper.ScreenToGUIPoint(otouch.position, true);
                        m_IsTouchControled = m_TouchRect.Contains(m_ScrollPositionStart );   
                    }
                }
            }
        }
		
		// Calc the Velocity from Touchmovement and turn on Scroll
        if (m_IsTouchControled && Input.touchCount > 0)
        {
            Touch otouch = Input.GetTouch(0);
            switch (otouch.phase)
            {
                case TouchPhase.Moved:
                    
					// Scrolling begins once the finger has moved further than the threshold, with
					// the squared distance compared against the squared start distance times the
					// scale factor; after that, every move sets the velocity. X is negated so
					// dragging right scrolls left; Y is not, because touch Y grows upward while
					// GUI Y grows downward.
					if(m_IsScrolling || (RyGUIhelper.ScreenToGUIPoint(otouch.position, true)-m_ScrollPositionStart).sqrMagnitude > RyInput.Instance.ScrollStartDistanceSqr * RyGUImanager.Instance.GUIscaleFactor )
					{
						m_ScrollVelocity = otouch.deltaPosition;
						m_ScrollVelocity.x *= -1;
                        m_IsScrolling = true;
					}
					break;
					
                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                    m_IsTouchControled = false;
                    break;
            }

        }

		// brake scrolling
        if (m_IsScrolling && !m_IsTouchControled)
        {
            // The velocity's length drops by brake force times frame time along its own direction;
            // for example, a force of 100 at 0.02 seconds removes 2 units per frame, and it stops
            // once its squared length falls under 0.25, a length below 0.5.
            float force = RyInput.Instance.ScrollBrakeForce * Time.deltaTime;
         
            float stopvelo = 0.25f;
   
            Vector2 dir = m_ScrollVelocity; dir.Normalize();
	        m_ScrollVelocity -= dir * force;
        	
			
			if (m_ScrollVelocity.sqrMagnitude < stopvelo)
			{
	            m_ScrollVelocity.Set(0f, 0f);
				m_IsScrolling = false;
			}
        }

    }
	
	/// <summary>
	/// Ends momentum and any touch drag immediately.
	/// </summary>
	public virtual void StopScrolling()
	{
        m_ScrollVelocity.Set(0f, 0f);
		m_IsScrolling = false;
		m_IsTouchControled = false;
    }
	
	protected virtual void ScrollToElement(RyGUIscrollViewElement element)
	{
		// Scrolls by the least amount that brings the element into view; for example, with a
		// visible height of 100 at scroll 0, an element at y 150 with height 32 has yMax 182, so
		// the scroll becomes 82.
		if (m_IsScrollBarVisibleVertical)
		{
			if (element.Y < m_ScrollPosition.y)
			{
				m_ScrollPosition.y = element.Y;
			}
			else if (element.DisplayRect.yMax > m_ScrollPosition.y  + m_displayRect.height)
			{
				// Element positions are in content space, so the element's bottom edge goes to the
				// bottom of the visible height.
				m_ScrollPosition.y = element.DisplayRect.yMax - m_displayRect.height;
			}        	
		}	
			
		if (m_IsScrollBarVisibleHorizontal)
		{
			if (element.X < m_ScrollPosition.x)
			{
				m_ScrollPosition.x = element.X;
			}
			else if (element.DisplayRect.xMax > m_ScrollPosition.x + m_displayRect.width)
			{
				m_ScrollPosition.x = element.DisplayRect.xMax - m_displayRect.width;
			}        	
		}	
	}

    /// <summary>
    /// An element stays visible when its rect overlaps the span from the scroll position out to the
    /// view's own width and height; for example, at scroll y 100, an element at y 50 with height 32
    /// ends at 82 and is hidden. Hidden elements are also Reset.
    /// </summary>
    protected void ScrollViewOptimizations()
    {
        if (!m_IsOptimising) return;
        	
		for (int i=0;i<m_Elements.Count;i++)
		{
	        bool visi = m_Elements[i].DisplayRect.yMax > m_ScrollPosition.y && 
	                    m_Elements[i].Y < m_ScrollPosition.y + Height &&
	                    m_Elements[i].DisplayRect.xMax > m_ScrollPosition.x && 
	                    m_Elements[i].X < m_ScrollPosition.x + Width;
	                    
	        m_Elements[i].Visible = visi;
	        if(!visi) m_Elements[i].Reset();
		}      	
    }
    
    protected void SetScrollBarSizes()
    {
		// ScrollBars Height and Width
        GUISkin skin = m_Skin != null ? m_Skin : RyGUImanager.Instance.m_Skin;
        m_ScrollBarWidth = skin.verticalScrollbar.fixedWidth;
        m_ScrollBarHeight = skin.horizontalScrollbar.fixedHeight;
    }

	
    public virtual void UpdateScrollView()
    {
        // The order matters: counts feed the content size, CalcScrollView may resize elements in
        // full-size modes, positions use those sizes, and culling uses the positions.
        CalcScrollViewGrid();
        CalcScrollView();

        UpdateElementsPositions();
        ScrollViewOptimizations();
      }

    protected virtual void CalcScrollViewGrid()
    {	
		int derivedCount = 0;
		// With no elements, both counts keep their previous values; a derived count of zero is
		// raised to 1.
		if (m_Elements.Count > 0)
        {	
			switch (m_Arrangement)
			{
	            case EnArrangement.vertically:
					derivedCount = Algebra.Misc.IntegerDivisionRoundUp (m_Elements.Count, m_ColumnCount);
	                m_RowCount =  derivedCount > 0 ? derivedCount  : 1;
	                break;
	            case EnArrangement.horizontally:
	                derivedCount = Algebra.Misc.IntegerDivisionRoundUp(m_Elements.Count, m_RowCount);
	                m_ColumnCount = derivedCount > 0 ? derivedCount  : 1;            
					break;
			}
        }

	}
    
    protected virtual	void CalcScrollView()
    {
		// The content size is the element size times the grid counts, before any full-size
		// adjustment.
		float scrollViewWidth  = m_ElementSize.x * m_ColumnCount;
		float scrollViewHeight = m_ElementSize.y * m_RowCount;
        	
		m_TouchRect = m_displayRect;
		if(m_ElementsFullWidth)
		{
			m_IsScrollBarVisibleVertical   = scrollViewHeight > m_displayRect.height;
			m_IsScrollBarVisibleHorizontal = false;
			
			// In full-width mode the content width is the display width, minus the bar if the
			// vertical bar is shown, minus 1, and it is shared across columns; for example, 300 -
			// 16 - 1 = 283, giving 141.5 per column with 2 columns.
			scrollViewWidth = (m_IsScrollBarVisibleVertical ? m_displayRect.width - m_ScrollBarWidth : m_displayRect.width) - 1;
			
			m_ElementSize.x = scrollViewWidth / m_ColumnCount;
			
			m_ScrollViewRect = new Rect(0, 0, scrollViewWidth, scrollViewHeight);
		}
		else if(m_ElementsFullHeight)
		{
			m_IsScrollBarVisibleVertical = false;
			m_IsScrollBarVisibleHorizontal = scrollViewWidth > m_displayRect.width;
				
			scrollViewHeight = (m_IsScrollBarVisibleHorizontal ? m_displayRect.height - m_ScrollBarHeight : m_displayRect.height) - 1;
				
			// This mirrors full width on the other axis: the shared height, less the horizontal
			// bar if shown and 1 pixel, is divided by the row count.
			m_ElementSize.y = scrollViewHeight / m_RowCount;
				
			m_ScrollViewRect = new Rect(0, 0, scrollViewWidth, scrollViewHeight);
		}
		else
		{
	        m_ScrollViewRect = new Rect(0, 0, scrollViewWidth, scrollViewHeight);

        	m_IsScrollBarVisibleHorizontal = scrollViewWidth > m_displayRect.width;
        	m_IsScrollBarVisibleVertical =	scrollViewHeight > m_displayRect.height;
		}

		// Touches over the scroll bar strips are excluded, so dragging a bar does not also start
		// touch scrolling.
		if (m_IsScrollBarVisibleHorizontal) m_TouchRect.height -= m_ScrollBarHeight;
		if (m_IsScrollBarVisibleVertical) m_TouchRect.width -= m_ScrollBarWidth;
    }

	protected void UpdateElementFullSize()
	{
        for (int i = m_Elements.Count-1; i >= 0; i--)
        {
	        m_Elements[i].FullHeight = m_ElementsFullHeight;
	        m_Elements[i].FullWidth = m_ElementsFullWidth;
        }    
	}


	/// <summary>
	/// Scroll view elements are skipped because UpdateElementsPositions places them in content
	/// space; other children update normally, and a null child list is replaced by an empty one.
	/// </summary>
	public override void UpdateChildPositions()
	{
	    if (m_childRyGUIelements != null)
	    {
	        for (int i = 0; i < m_childRyGUIelements.Count;i++)
	        {   		
                if (m_childRyGUIelements[i] != null && 
                   !(m_childRyGUIelements[i] is RyGUIscrollViewElement))
                {
    	            m_childRyGUIelements[i].UpdateScreenPosition();
                }
	        }
	    }
	    else m_childRyGUIelements = new List<RyGUIelement>();
	}

    public virtual void UpdateElementsPositions()
    {
		for (int i = 0; i < m_Elements.Count; i++)
        {
            // Both arrangements fill row by row using m_ColumnCount: index i goes to column i %
            // columns and row i / columns; for example, with 3 columns, i = 4 lands at (width,
            // height).
            m_Elements[i].DisplayRect = new Rect(m_ElementSize.x * ( i % m_ColumnCount ), m_ElementSize.y * ( i / m_ColumnCount ), m_ElementSize.x, m_ElementSize.y);
        }
    }


    public override void FullShow()
    {
        base.FullShow();
        ShowElements();
    }
    
    protected virtual void ShowElements()
    {
        for(int i = 0; i < m_Elements.Count; i++)
        {
            // Null entries, including destroyed objects, are removed in place, and the index steps
            // back so the next entry is not skipped.
            if (m_Elements[i] == null) 
            { 
                m_Elements.RemoveAt(i); 
                i--;
                continue;
            }   
            
            m_Elements[i].FullShow();
        }
   }

    public override void FullHide()
    {
        base.FullHide();
        HideElements();
    }
    
    protected virtual void HideElements()
    {
        for(int i = 0; i < m_Elements.Count; i++)
        {
            // Null entries are dropped as in ShowElements, and the index steps back.
            if (m_Elements[i] == null) { m_Elements.RemoveAt(i); i--; continue; }
			m_Elements[i].FullHide();
        }
    }


    /// <summary>
    /// Removes the element and destroys its GameObject without relayout; call UpdateScrollView
    /// afterwards.
    /// </summary>
    protected virtual void DeleteScrollViewElement(RyGUIscrollViewElement element)
    {
        if(! m_Elements.Contains(element)) return;

        m_Elements.Remove(element);
        Destroy(element.gameObject);
    }

    protected virtual void DeleteScrollViewElementAt(int index)
    {
        if(index < 0 || index >= m_Elements.Count) return;

        RyGUIelement removedElement = m_Elements[index];
        m_Elements.RemoveAt(index);
        Destroy(removedElement.gameObject);
    }
    
    protected virtual void FlushScrollView()
    {
        // Deleting from the end keeps the remaining indices valid during removal.
        for (int i = m_Elements.Count-1; i >= 0; i--)
        {
            DeleteScrollViewElementAt(i);
        }
    }
    
    public virtual void Clear()
    {  
        FlushScrollView();
        m_Elements.Clear();
    }


    // create and add elements

	public virtual RyGUIscrollViewElement CreateElement(string eName, bool doUpdateScrollView = true)
    {
		// These factory variants do not add the new element to m_Elements themselves; it is bound
		// through SetScrollView before the optional relayout. Pass false when adding many, then
		// call UpdateScrollView once.
		RyGUIscrollViewElement element   = RyGUImanager.Create<RyGUIscrollViewElement>(eName, this);
        element.SetScrollView(this);
        if (doUpdateScrollView) UpdateScrollView();
        return element;
    }
	
	public virtual T CreateElement<T>(string eName, bool doUpdateScrollView = true) where T : RyGUIscrollViewElement
	{
		T element  = RyGUImanager.Create<T>(eName, this);
        element.SetScrollView(this);
        if (doUpdateScrollView) UpdateScrollView();
        return element;
	}

	public virtual RyGUIscrollViewElement CreateElementFor(string eName, RyGUIelement element, bool doUpdateScrollView = true)
	{
		RyGUIscrollViewElement scElement   = RyGUImanager.Create<RyGUIscrollViewElement>(eName, this);
        scElement.SetScrollView(this);
        scElement.AddChildRyGUIelement(element);
        if (doUpdateScrollView) UpdateScrollView();
        return scElement;
	}

	public virtual T CreateElementFor<T>(string eName, RyGUIelement element, bool doUpdateScrollView = true) where T : RyGUIscrollViewElement
	{
		T scElement   = RyGUImanager.Create<T>(eName, this);
        scElement.SetScrollView(this);
        scElement.AddChildRyGUIelement(element);
        if (doUpdateScrollView) UpdateScrollView();
        return scElement;
	}

	public virtual RyGUIscrollViewElement CreateElementFor(RyGUIelement element, bool doUpdateScrollView = true)
	{
        return CreateElementFor(element.name, element, doUpdateScrollView);
	}

	public virtual T CreateElementFor<T>(RyGUIelement element, bool doUpdateScrollView = true) where T : RyGUIscrollViewElement
	{
        return CreateElementFor<T>(element.name, element, doUpdateScrollView);
	}
    	
	
	public virtual RyGUIscrollViewElement CreateElementFromTemplate(string eName, bool doUpdateScrollView = true)
    {
        // The clone is parented here and named with a three-digit index prefix, for example
        // "007_XXX_row", so creation order survives in the hierarchy.
        RyGUIscrollViewElement newElement = ExtensionMethods.Instantiate<RyGUIscrollViewElement>(this, m_TemplateElement);
        newElement.transform.parent = this.transform; // necessary for finding in builded UI by name
	    newElement.name = m_Elements.Count.ToString("D3") + "_XXX_" + eName; // keep original order in GUI (-> not relevant for Template)
        m_Elements.Add(newElement);
        if (doUpdateScrollView) UpdateScrollView();
        return newElement;
    }

    public virtual T CreateElementFromTemplate<T>(string eName, bool doUpdateScrollView = true) where T : RyGUIscrollViewElement
    {
        // Unlike the non-generic form, this clone is not parented to the view and is named with a
        // plain underscore separator.
        T newElement = Instantiate(m_TemplateElement) as T;
	    newElement.name = m_Elements.Count.ToString("D3") + "_" + eName; // keep original order in GUI
        m_Elements.Add(newElement);
        if (doUpdateScrollView) UpdateScrollView();
        return newElement;
    }
    

    
	/// <summary>
	/// Asks each hosted element to set up its own children, in list order.
	/// </summary>
	public virtual void SetupElementChildren()
    {
		for (int i = 0; i < m_Elements.Count; i++)
		{
			m_Elements[i].SetupChildren();
		}
    }
    
	public override void SetGUIdepthAboveParentRecursively() 
	{
		base.SetGUIdepthAboveParentRecursively();
		// Hosted elements get their depth raised after the view's own recursion, so they draw
		// above it.
		for (int i = 0; i < m_Elements.Count; i++)
		{
			m_Elements[i].SetGUIdepthAboveParentRecursively();
		}
	}

}
