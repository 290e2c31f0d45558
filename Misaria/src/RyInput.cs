using UnityEngine;

/// <summary>
/// One pointer view of mouse and touches. Positions and deltas are in GUI space (pixels, y down
/// from the top of the screen). While any touch is down the first touch is the pointer; without
/// touches the mouse stands in for it where the caller allows (bIncludeMouse), mouse button iIdx
/// for touch iIdx. Tick, once per frame, keeps what needs the previous frame: touch counts, mouse
/// movement, zoom step and whether touch is the input in use.
/// </summary>
public class RyInput : MonoSingleton<RyInput>
{
	[SerializeField] private float	m_fDoubleClickIntervall		= 0.3f;		// seconds
	[SerializeField] private float	m_fScrollStartDistanceSqr	= 15f * 15f;	// pixels², before GUI scale
	[SerializeField] private float	m_fScrollBrakeForce			= 40f;		// pixels/frame lost per second
	[SerializeField] private float	m_fWheelStepsPerAxis		= 10f;		// the wheel axis gives 0.1 per notch
	[SerializeField] private float	m_fPinchStepsPerPixel		= 0.1f;		// 10 px of pinch make one step

	private int			m_iTouchCount;
	private int			m_iLastTouchCount;
	private Vector2		m_vcMousePos;
	private Vector2		m_vcMouseDelta;
	private float		m_fPinchDistance;
	private float		m_fZoomStep;
	private bool		m_bTouchInput;

	public float	DoubleClickIntervall	{ get { return m_fDoubleClickIntervall; } }
	public float	ScrollStartDistanceSqr	{ get { return m_fScrollStartDistanceSqr; } }
	public float	ScrollBrakeForce		{ get { return m_fScrollBrakeForce; } }
	public int		TouchCount				{ get { return m_iTouchCount; } }
	public int		LastTouchCount			{ get { return m_iLastTouchCount; } }

	/// <summary>
	/// True from the first touch on, and it stays true after the fingers lift (so touch scrolling
	/// can coast), until the mouse moves or a mouse button is pressed without touches.
	/// </summary>
	public bool		IsUsingTouchInputNow	{ get { return m_bTouchInput; } }

	public void		Init()
	{
		m_iTouchCount		= Input.touchCount;
		m_iLastTouchCount	= m_iTouchCount;
		m_vcMousePos		= ToGUI( Input.mousePosition );
		m_vcMouseDelta		= Vector2.zero;
		m_fPinchDistance	= PinchDistance();
		m_fZoomStep			= 0f;
		m_bTouchInput		= m_iTouchCount > 0;
	}

	public void		Tick()
	{
		m_iLastTouchCount	= m_iTouchCount;
		m_iTouchCount		= Input.touchCount;

		Vector2		vcMousePos = ToGUI( Input.mousePosition );
		m_vcMouseDelta	= vcMousePos - m_vcMousePos;
		m_vcMousePos	= vcMousePos;

		if( m_iTouchCount > 0 )
			m_bTouchInput = true;
		else if( m_iLastTouchCount == 0 && ( m_vcMouseDelta.sqrMagnitude > 0f || Input.GetMouseButtonDown( 0 ) || Input.GetMouseButtonDown( 1 ) || Input.GetMouseButtonDown( 2 ) ) )
			m_bTouchInput = false;

		// Pinch: the change of the distance between the first two fingers since the last frame,
		// counted from the frame both are down.
		float		fPinch = PinchDistance();
		float		fPinchStep = ( fPinch > 0f && m_fPinchDistance > 0f ) ? ( fPinch - m_fPinchDistance ) * m_fPinchStepsPerPixel : 0f;
		m_fPinchDistance = fPinch;

		m_fZoomStep = Input.GetAxis( "Mouse ScrollWheel" ) * m_fWheelStepsPerAxis + fPinchStep;
	}

	/// <summary>
	/// First touch, else the mouse, in GUI space.
	/// </summary>
	public Vector2	GetPointerPos()
	{
		if( Input.touchCount > 0 )
			return ToGUI( Input.GetTouch( 0 ).position );
		return ToGUI( Input.mousePosition );
	}

	/// <summary>
	/// Movement of the pointer since the last frame in GUI pixels (y down): the first touch's
	/// delta, else, with bIncludeMouse, the mouse's movement between the last two Ticks.
	/// </summary>
	public Vector2	GetPointerDelta( bool bIncludeMouse )
	{
		if( Input.touchCount > 0 )
		{
			Vector2		vcDelta = Input.GetTouch( 0 ).deltaPosition;
			vcDelta.y = -vcDelta.y;
			return vcDelta;
		}
		return bIncludeMouse ? m_vcMouseDelta : Vector2.zero;
	}

	/// <summary>
	/// Zoom this frame in steps: mouse wheel notches (positive away from the user) plus the pinch
	/// change (positive when the fingers spread).
	/// </summary>
	public float	GetZoomStep()
	{
		return m_fZoomStep;
	}

	/// <summary>
	/// Touch iIdx is down (began, moved or stationary), or, without touches and with
	/// bIncludeMouse, mouse button iIdx is held.
	/// </summary>
	public bool		IsPointerTouching( int iIdx, bool bIncludeMouse )
	{
		if( Input.touchCount > 0 )
		{
			if( iIdx >= Input.touchCount )
				return false;
			TouchPhase	ePhase = Input.GetTouch( iIdx ).phase;
			return ePhase != TouchPhase.Ended && ePhase != TouchPhase.Canceled;
		}
		return bIncludeMouse && Input.GetMouseButton( iIdx );
	}

	/// <summary>
	/// Touch iIdx began this frame, or, without touches and with bIncludeMouse, mouse button iIdx
	/// went down this frame.
	/// </summary>
	public bool		IsPointerDown( int iIdx, bool bIncludeMouse )
	{
		if( Input.touchCount > 0 )
			return iIdx < Input.touchCount && Input.GetTouch( iIdx ).phase == TouchPhase.Began;
		return bIncludeMouse && Input.GetMouseButtonDown( iIdx );
	}

	// screen pixels (y up from the bottom) to GUI space (y down from the top)
	static Vector2	ToGUI( Vector2 vcScreen )
	{
		return new Vector2( vcScreen.x, Screen.height - vcScreen.y );
	}

	// distance between the first two touches, 0 with fewer than two
	static float	PinchDistance()
	{
		if( Input.touchCount < 2 )
			return 0f;
		return ( Input.GetTouch( 0 ).position - Input.GetTouch( 1 ).position ).magnitude;
	}
}
