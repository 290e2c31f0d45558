using System;
using UnityEngine;

/// <summary>
/// A tooltip that appears after hovering for m_timeUntilShow milliseconds and follows the pointer
/// within the screen margins.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class RyGUITooltip : RyGUIstyledElement 
{

	//--------------------------------------------------
	// Timer
	//--------------------------------------------------
		
	protected float m_currentTime 		= 0;
	protected bool  m_timerRunning = false;
	
	
	[SerializeField]
	protected  float m_timeUntilShow	= 300;

    [SerializeField]
    protected float m_MarginScreen = 10;
	
	[SerializeField]
	protected  Vector2 m_MouseOffset	= new Vector2(10, +10);
	//--------------------------------------------------

	public override bool DrawDiscrete 
	{
		get{return true;}
	}
	
	public override bool Visible 
	{
		get{return base.Visible;}
		set
		{
			base.Visible = value;
			// Any change of visibility stops the timer and rearms the full delay. Because of this,
			// becoming visible ends the countdown.
			TimerReset(); // when changing visibility start timer so it will be
						  // visible for a fixed time period
		}
	}
	
	public override string LocaText
	{
		get{return base.LocaText;}
		set
		{
			base.LocaText = value;
			SetSizeFromGUIstyle();
		}
	}	

    public override bool IsControl { get { return false; } }
	
	#region GET SET
	public float TimeUntilShow {get{return m_timeUntilShow;}set{m_timeUntilShow = value;}}
    public float MarginScreen {get{return m_MarginScreen;}set{m_MarginScreen = value;}}
	public Vector2 MouseOffset {get{return m_MouseOffset;}set{m_MouseOffset = value;}}
	#endregion GET SET	
	
	public override void Update()
	{
		base.Update();
		
		// if timer is started, check for timeLimit
		if (m_timerRunning) UpdateTimer();
		
		// stick to mouseposition if visible
		if (Visible) 
		{
            StickToMouse();
		}
	}
	
	public override void Start()
	{
		base.Start();
		// do not show at startup
		Visible = false;
		
		m_timerRunning = false;
		
		// let the mouse pass through to ensure a blocked element will show the tooltip as well!
		m_Focusable = false;
		m_BlocksFocus = false;
	}
	
	public override void Initialize()
	{
		base.Initialize();
		// GUI element stuff
		Visible = false;
		// to get different style then element
		CustomStyleName = "Tooltip";
		// A high depth keeps the tooltip above the other elements.
		RyGUIdepth = 10000;
		
		// let the mouse pass through to ensure a blocked element will show the tooltip as well!
		m_Focusable = false;
		m_BlocksFocus = false;
		
		

	}

	protected void UpdateTimer()
	{
		// decrease timecounter until toolip will be set to visible
        m_currentTime -= Time.deltaTime * 1000;
		
		if (m_currentTime <= 0)
		{
			// set to visible, timer will be stopped in visibility set
			Visible = true;
		}
	}
	
	public override void Reset()
    {
        base.Reset();
		this.Position = new Vector2();
		// remove text
		LocaText = string.Empty;
		// hide
		// remove 'visibility' setter to avoid Timer stop
		m_Visible= false;
    }


	protected void TimerReset()
	{
		// stop timer
		m_timerRunning = false;
		// set current time
		m_currentTime = m_timeUntilShow;
	}

	//--------------------------------------------------
	// Tooltip Logic
	//--------------------------------------------------
	
	/// <summary>
	/// shows the Tooltip with specified text
	/// </summary>
	/// <param name='toolTipText'>
	/// Tool tip text.
	/// </param>
	virtual public 
	void ShowToolTip(string toolTipText)
	{
		// set Text
		LocaText = toolTipText;
		// start Timer, when timer is runned it will be shown!
		m_timerRunning = true;
	}
	
	virtual public
	void ShowToolTipFromLoca(string locaKey)
	{
		// set LocaKey => evokes updateLocaText
		LocaKey = locaKey;
		// start Timer, when timer is runned it will be shown!
		m_timerRunning = true;
	}

	
	//--------------------------------------------------
	// Position Logic
	//--------------------------------------------------
	virtual public void StickToMouse()
	{
        Position = MonoSingleton<RyInput>.Instance.GetPointerPos() + m_MouseOffset;

		// check for screenbounds
        KeepInBounds();

        
        
    }

    protected void KeepInBounds()
    {
        // check for screenbounds
        if (X - MarginScreen < 0) X = MarginScreen;
        if (Y - MarginScreen < 0) Y = MarginScreen;
        
        // The right and bottom edges are checked after the left and top ones. If the tooltip is
        // wider than the screen minus both margins, the right-edge rule wins and X may go below
        // the margin.
        if (DisplayRect.xMax + MarginScreen > MonoSingleton<RyGUImanager>.Instance.ScreenSize.x) 
            X = MonoSingleton<RyGUImanager>.Instance.ScreenSize.x - Width - MarginScreen;
            
        if (DisplayRect.yMax + MarginScreen > MonoSingleton<RyGUImanager>.Instance.ScreenSize.y) 
            Y = MonoSingleton<RyGUImanager>.Instance.ScreenSize.y - Height - MarginScreen;
    }
	
	
}
