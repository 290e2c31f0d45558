/*
 * Slides GUI popups between a hidden and a shown position and ties each slide to a toggle button.
 * Popup_Logic is the base for concrete popups: toggling its controlling button starts a slide, and
 * SetupTweening fills in the tween's positions, time and ease. Popup_TweenInOut runs the slide in
 * Update, then settles the popup through OpenPopup or ClosePopup and raises PopupMoved. Its
 * direction flag also governs GUI depth, which is raised by 100 while a popup is in or sliding in
 * and lowered again on the way out or on close.
 */
using UnityEngine;

using Misaria;

[ExecuteInEditMode]
public abstract class Popup_Logic : MonoBehaviour
{
	public RyGUIpopup				m_Popup				= null;
	public RyGUIbutton				m_ControlingButton	= null;
	public Popup_TweenInOut			m_Popup_TweenInOut	= null;

	protected bool					m_IsInitialized		= false;

	public virtual void Awake()
	{
		if(null == m_Popup)
		{
			m_Popup	= gameObject.GetComponent<RyGUIpopup>();
		}
		if(null == m_Popup_TweenInOut)
		{
			m_Popup_TweenInOut	= gameObject.GetComponent<Popup_TweenInOut>();
		}
		// m_ControlingButton is dereferenced without a check, so it must be assigned before Awake
		// runs.
		m_ControlingButton.ButtonToggleChanged	+= OnControlingButton_ToggleChanged;
	}

	private void OnControlingButton_ToggleChanged(RyGUIbutton button)
	{
		// Goes to the tween directly, since MovePopup would also override the toggle state the
		// button has just set.
		m_Popup_TweenInOut.MovePopup(button.ToggleState);
	}

	public virtual void Init()
	{
	}
	public virtual void MovePopup_Hidden()
	{
		MovePopup(false);
	}
	public virtual void MovePopup_Shown()
	{
		MovePopup(true);
	}
	public virtual void ClosePopup()
	{
		m_Popup_TweenInOut.ClosePopup();
	}
	public virtual void OpenPopup()
	{
		m_Popup_TweenInOut.OpenPopup();
	}
	public virtual void MovePopup(bool visible)
	{
		m_Popup_TweenInOut.MovePopup(visible);
		m_ControlingButton.OverrideToggleState(visible);
	}
	public virtual void SetupTweening(Vector2 posShown, float timeToMove, RyTweening.Ease tweenInOutEaseType)
	{
		m_Popup_TweenInOut.m_Position_Shown 	= posShown;
		// The hidden position sits just past the left edge at the shown height: a popup 300 wide
		// gets x = -304.
		m_Popup_TweenInOut.m_Position_Hidden	= new Vector2(-m_Popup.Width - 4.0f, posShown.y);
		m_Popup_TweenInOut.m_TotalTime 			= timeToMove;
		m_Popup_TweenInOut.m_EaseTypeMoveOut	= tweenInOutEaseType;
	}
}
[ExecuteInEditMode]
public class Popup_TweenInOut : MonoBehaviour
{
	public RyGUIpopup	m_Popup						= null;

	private bool		m_isMoving					= false;

	private float		m_StartTime					= 0.0f;
	private float		m_CurrentTime				= 0.0f;

	public Vector2		m_Position_Hidden			= new Vector2();
	public Vector2		m_Position_Shown			= new Vector2();

	public float		m_TotalTime					= 0.75f;

	public RyTweening.Ease m_EaseTypeMoveOut		= RyTweening.Ease.EaseInOutQuad;

	private bool		m_isMovingIntoScreen		= false;

	private float		m_Duration					= 0.75f;
	private Vector2		m_Position_Start			= new Vector2();
	private Vector2		m_Position_End				= new Vector2();


	public delegate void PopupMovedHandle(Popup_TweenInOut tween);
	public event PopupMovedHandle	PopupMoved;

	private void Awake()
	{
		if(null == m_Popup)
		{
			m_Popup	= gameObject.GetComponent<RyGUIpopup>();
		}
	}
	void Start()
	{
		m_Popup.Position			= m_Position_Hidden;
	}

	void Update()
	{
		if(m_isMoving)
		{
			m_CurrentTime	= Time.time - m_StartTime;

			// Once past the duration, OpenPopup or ClosePopup puts the popup exactly on its end
			// position, because the last tweened frame usually stops short of it.
			if(m_CurrentTime <= m_Duration)
			{
				m_Popup.Position	= RyTweening.TweenVector2(m_CurrentTime, m_Position_Start, m_Position_End, m_Duration, m_EaseTypeMoveOut);
			}
			else
			{
				m_isMoving	= false;

				if(m_isMovingIntoScreen)
					OpenPopup();
				else
					ClosePopup();

				if(null != PopupMoved)
				{
					PopupMoved(this);
				}
			}
		}
	}

	public void MovePopup()
	{
		MovePopup(!m_isMovingIntoScreen);
	}
	public void MovePopup(bool moveIntoScreen)
	{
		bool		bDirChanged				= m_isMovingIntoScreen != moveIntoScreen;
		m_isMovingIntoScreen		= moveIntoScreen;

		m_Position_Start			= m_Popup.Position;
		m_Position_End				= moveIntoScreen ? m_Position_Shown : m_Position_Hidden;
		// Reversing mid-slide reuses the elapsed time as the new duration: reversed 0.3 s into a
		// 0.75 s slide, the popup returns over 0.3 s, covering the shorter distance back.
		m_Duration					= m_isMoving ? m_CurrentTime : m_TotalTime;
		m_StartTime					= Time.time;
		m_CurrentTime				= 0.0f;

		// Open runs for both directions so the popup stays visible while sliding out; Close
		// happens only when the slide finishes.
		m_Popup.Open();
		// Raises depth by 100 when starting to slide in and lowers it when starting to slide out,
		// so the incoming popup draws above the others; a repeated request keeps the depth.
		if(bDirChanged)
			m_Popup.SetGUIdepthIncrementallyRecursively(m_isMovingIntoScreen?100:-100);

		m_isMoving					= true;
	}

	public void ClosePopup()
	{
		m_Popup.Position			= m_Position_Hidden;
		// Closing a popup that was in or sliding in takes back its raised depth.
		if(m_isMovingIntoScreen)
			m_Popup.SetGUIdepthIncrementallyRecursively(-100);

		m_isMoving					= false;
		m_isMovingIntoScreen		= false;

		m_Popup.Close();
	}
	public void OpenPopup()
	{
		m_Popup.Position			= m_Position_Shown;

		m_isMoving					= false;
		m_isMovingIntoScreen		= true;
	
		m_Popup.Open();
	}
}
