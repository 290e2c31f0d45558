/*
 * First-person movement and camera control. Init picks the input mode (gamepad plus keyboard off
 * mobile, touch on mobile), finds the CharacterController and the Camera, and moves the object to
 * the start marker. Each LateUpdate dispatches by mode. The walking handlers turn the camera and
 * build a displacement along its flattened view direction. MoveEgo passes that displacement to the
 * CharacterController with a downward pull and triggers footstep sounds. When PER_PEDES is false,
 * WASD_Fly moves this transform directly instead. Update only counts down the footstep timer that
 * PlayFootStep sets.
 */
using UnityEngine;

public class MoverCtrl : MonoBehaviour
{
	/// <summary>
	/// These statics are shared by every instance. SPEED_CHAR is the walking speed in units per
	/// second and also sets the footstep interval.
	/// </summary>
	public static float			SPEED_CHAR = 4.0f;
	public static float 		PAD_CAM_ROT_SPEED_MODIF = 1.0f;
	public static float 		PAD_CAM_UP_MODIF = 1.0f;
	public static bool			PAD_CAM_UP_AUTORETURN = false;
	/// <summary>
	/// Slerp fraction applied each frame while the pad's auto-return levels the camera pitch.
	/// </summary>
	public static float			PAD_CAM_UP_AUTORETURN_SMOOTHVAL = 0.025f;
	
	public bool					PER_PEDES = true;
	public bool					FOOTSTEPSND = true;
	public GameObject			GBJ_START = null;
	public AudioClip[]			CLIPLIST_FOOT_NR = null;
	/// <summary>
	/// Scales keyboard, mouse, pad and fly rates. With the default 0.7, the arrow keys turn 90*0.7
	/// = 63 degrees per second.
	/// </summary>
	float						m_fSensibility = 0.7f;
	/// <summary>
	/// Degrees per mouse axis unit per second before sensibility. For example, 1 unit of Mouse Y at
	/// dt 0.02 gives 200*0.7*0.02 = 2.8 degrees.
	/// </summary>
	float						m_MouseSpeedIncl = 200.0f;
	float						m_MouseSpeedRot = 250.0f;
	/// <summary>
	/// Set to 5 s whenever the right stick pitches, and counted down every pad frame.
	/// </summary>
	float 						m_fPadAutoReturnTmo = -1.0f;
	bool						m_bHot = true;
	bool						m_bAllowMove = true;
	/// <summary>
	/// When true, it negates the sideways direction and the yaw in all handlers.
	/// </summary>
	bool						m_bFlipLR = false;
	float						m_fFootStepBlock = -1.0f;
	
	CharacterController 		m_Ctrl = null;
	Camera 						m_Cam = null;
	
	public enum EnMode
	{
		NONE, WASD, TOUCH, JPAD, JPAD_WASD
	}
	
	/// <summary>
	/// While NONE, LateUpdate does nothing, so nothing moves until Init or SetMode has run.
	/// </summary>
	EnMode						m_eMode = EnMode.NONE;
	
	// -- touch control vars
	public float 	TOUCH_START_MOVE_DELAY = 0.35f;
	bool			m_bTouchActRotating = false;
	/// <summary>
	/// Touch walking timer. It starts at -TOUCH_START_MOVE_DELAY, grows while a finger is held, and
	/// walking begins once it is positive.
	/// </summary>
	float			m_fTouchActMoving = -1.0f;
	Vector2			m_vcTouchDown = Vector2.zero;
	/// <summary>
	/// Countdown that blocks single-finger look and walk after a multi-finger touch.
	/// </summary>
	float			m_fBlockSingleFingerMoveAction = -1.0f;
	// ------------------
	
	// ------------------------------------
	// properties
	// ------------------------------------
	
	public EnMode 	Mode{ get{ return m_eMode; } }
	public bool 	IsHot{ 
		get{ return m_bHot; } 
		set
		{
			if( m_bHot != value )
				m_bHot = value;
			
			// The controller's enabled flag is synced on every set, even when the value is
			// unchanged.
			if( m_Ctrl != null )
				m_Ctrl.enabled = m_bHot;		
		} 
	}
	public bool 	AllowMove{ get{ return m_bAllowMove; } set{ m_bAllowMove = value; } }
	
	// ------------------------------------
	// implamentation
	// ------------------------------------
	void	Start()
	{
		// When an App instance exists, Start leaves Init to be called from elsewhere.
		if( App.Instance == null )
			Init();
	}

	public void	Init()
	{
		Debug.Log( "init MoverCtrl" );
		if( Misaria.MobileHelper.IsMobileDevice == false )
			SetMode( EnMode.JPAD_WASD );
		else
			SetMode( EnMode.TOUCH );
		
		m_Ctrl = gameObject.GetComponentInChildren<CharacterController>();
		// Falls back to searching under the parent when this object's children have no controller.
		if( m_Ctrl == null )
			m_Ctrl = gameObject.transform.parent.gameObject.GetComponentInChildren<CharacterController>();
		
		m_Cam = gameObject.GetComponentInChildren<Camera>();
		
		SetToStartPos();
	}
	
	void LateUpdate () 
	{
		if( m_eMode == EnMode.NONE || m_bHot == false )
			return;
		
		// The controller is enabled only while walking, so flying moves the transform without
		// collision.
		if( m_Ctrl != null )
			m_Ctrl.enabled = PER_PEDES;
		
		if( PER_PEDES == true )
		{
			if( m_eMode == EnMode.WASD )
				WASD_MovePerPedes( Time.deltaTime );
			else if( m_eMode == EnMode.TOUCH )
				TOUCH_MovePerPedes( Time.deltaTime );
			else if( m_eMode == EnMode.JPAD )
				JPAD_MovePerPedes( Time.deltaTime );
			else if( m_eMode == EnMode.JPAD_WASD )
			{
				// Both handlers run, and each calls MoveEgo, so the controller is moved twice per
				// frame.
				JPAD_MovePerPedes( Time.deltaTime );
				WASD_MovePerPedes( Time.deltaTime );
			}
		}
		else
		{
			if( m_eMode == EnMode.WASD || m_eMode == EnMode.JPAD_WASD )
				WASD_Fly( Time.deltaTime );
		}
	}
	
	void	WASD_MovePerPedes( float fTimeDelta )
	{
		Vector3				vcOldPos = m_Ctrl.gameObject.transform.position;
		Vector3				vcNewPos = vcOldPos;
		
		// Up and down pitch the camera around its own right axis; left and right yaw it around
		// world up.
		if( Input.GetKey( KeyCode.UpArrow ) )
			m_Cam.transform.rotation = Quaternion.AngleAxis( -90.0f * m_fSensibility * fTimeDelta, m_Cam.transform.right ) * m_Cam.transform.rotation;
		if( Input.GetKey( KeyCode.DownArrow ) )
			m_Cam.transform.rotation = Quaternion.AngleAxis( +90.0f * m_fSensibility * fTimeDelta, m_Cam.transform.right ) * m_Cam.transform.rotation; 
		if( Input.GetKey( KeyCode.LeftArrow ) )
			m_Cam.transform.rotation = Quaternion.AngleAxis( -90.0f * m_fSensibility * fTimeDelta, Vector3.up ) * m_Cam.transform.rotation;
		if( Input.GetKey( KeyCode.RightArrow ) )
			m_Cam.transform.rotation = Quaternion.AngleAxis( +90.0f * m_fSensibility * fTimeDelta, Vector3.up ) * m_Cam.transform.rotation; 
		
		float				fChrMove = fTimeDelta * SPEED_CHAR;
		if( Input.GetKey( "w" ) )
		{
			Vector3			vcForwardAdapted = m_Cam.transform.forward;
			// Flattening to horizontal keeps the walking speed and height independent of the
			// camera pitch.
			vcForwardAdapted.y = 0;
			vcForwardAdapted.Normalize();
			
			vcNewPos += vcForwardAdapted * fChrMove; 
		}
		if( Input.GetKey( "s" ) )
		{
			Vector3			vcBackwardAdapted = m_Cam.transform.forward;
			vcBackwardAdapted.y = 0;
			vcBackwardAdapted.Normalize();
			
			vcNewPos -= vcBackwardAdapted * fChrMove; 
		}
		if( Input.GetKey( "d" ) )
		{
			Vector3			vcRightAdapted = m_Cam. transform.right * ( m_bFlipLR ? -1 : 1 );
			vcRightAdapted.y = 0;
			vcRightAdapted.Normalize();
			
			vcNewPos += vcRightAdapted * fChrMove; 
		}
		if( Input.GetKey( "a" ) )
		{
			Vector3			vcLeftAdapted = m_Cam. transform.right * ( m_bFlipLR ? -1 : 1 );
			vcLeftAdapted.y = 0;
			vcLeftAdapted.Normalize();
			
			vcNewPos -= vcLeftAdapted * fChrMove; 
		}
		
		if( RyInput.Instance != null )
		{
			float		fZoomStep = RyInput.Instance.GetZoomStep();
			// Only the sign of the zoom step matters. Past the 0.1 threshold it moves five normal
			// steps: with dt 0.02 and SPEED_CHAR 4, that is 0.4 units.
			if( Mathf.Abs( fZoomStep ) > 0.1f )
			{
				Vector3		vcForwardAdapted = m_Cam.transform.forward;
				vcForwardAdapted.y = 0;
				vcForwardAdapted.Normalize();
		
				vcNewPos += vcForwardAdapted * ( fZoomStep > 0.0f ? fChrMove * 5.0f : -fChrMove * 5.0f ); 
			}
		}
		
		float 		fMouseMoveV = Input.GetAxis("Mouse Y");
		float 		fMouseMoveH = Input.GetAxis("Mouse X");
		
		if( Input.GetMouseButton(1) )
		{
			float		fRotV = ( fMouseMoveV * m_MouseSpeedIncl  * -1.0f ) * m_fSensibility;
			float		fRotH = ( fMouseMoveH * m_MouseSpeedRot  * -1.0f ) * m_fSensibility * ( m_bFlipLR ? -1 : 1 );
			
			m_Cam.transform.rotation = Quaternion.AngleAxis( -fRotH * fTimeDelta, Vector3.up ) * m_Cam.transform.rotation;			
			m_Cam.transform.rotation = Quaternion.AngleAxis( fRotV * fTimeDelta, m_Cam.transform.right ) * m_Cam.transform.rotation;
			
			// Pitch clamp: when the camera's up leans more than 80 degrees from world up, the
			// rotation is rebuilt from the flattened forward. Exactly 80 degrees of pitch is then
			// reapplied, with the sign chosen by whether forward points up. This also removes any
			// roll.
			float		fUpAngle = Vector3.Angle( m_Cam.transform.up, Vector3.up );
			if( fUpAngle > 80.0f )
			{
				float		fUpDir = Vector3.Dot( m_Cam.transform.forward, Vector3.up );
				float		fCurUpAngle = 80.0f * ( fUpDir > 0.0f ? -1 : 1 );
				Vector3		vcForwardAdapted = m_Cam.transform.forward;
				vcForwardAdapted.y = 0;
				vcForwardAdapted.Normalize();
				m_Cam.transform.rotation = Quaternion.LookRotation( vcForwardAdapted, Vector3.up );
				m_Cam.transform.rotation = Quaternion.AngleAxis( fCurUpAngle, m_Cam.transform.right ) * m_Cam.transform.rotation;
			}
		}

		Vector3			vcMove = vcNewPos - vcOldPos;
		MoveEgo( vcMove, fTimeDelta );
	}
	
	void		MoveEgo( Vector3 vcDir, float fTimeDelta )
	{
		if( m_bAllowMove == false )
			return;
		
		// Constant downward pull of 10*dt (0.2 units at dt 0.02). It keeps the controller pressed
		// to the ground even with no input.
		vcDir -= Vector3.up * fTimeDelta * 10.0f;
		Vector3			vcPosBeforeMove = m_Ctrl.gameObject.transform.position;
		m_Ctrl.Move( vcDir );
		// Move resolves collisions, so the measured difference can be shorter than vcDir;
		// footsteps use this real movement.
		Vector3			vcPosAfterMove = m_Ctrl.gameObject.transform.position;
		
		PlayFootStep( vcPosAfterMove - vcPosBeforeMove );
	}
	
	void	WASD_Fly( float fTimeDelta )
	{
		if( Input.GetKey( "w" ) )
		{
			// Flying ignores the controller. The speed is SPEED_CHAR*sensibility, which is 2.8
			// units per second with the defaults.
			transform.localPosition += transform.forward * SPEED_CHAR * fTimeDelta * m_fSensibility;
		}
		if( Input.GetKey( "s" ) )
		{
			transform.localPosition -= transform.forward * SPEED_CHAR * fTimeDelta * m_fSensibility;
		}
		if( Input.GetKey( "d" ) )
		{
			transform.localPosition += transform.right * SPEED_CHAR * fTimeDelta * m_fSensibility * ( m_bFlipLR ? -1 : 1 );
		}
		if( Input.GetKey( "a" ) )
		{
			transform.localPosition -= transform.right * SPEED_CHAR * fTimeDelta * m_fSensibility * ( m_bFlipLR ? -1 : 1 );
		}

		float 		fMouseMoveV = Input.GetAxis("Mouse Y");
		float 		fMouseMoveH = Input.GetAxis("Mouse X");
		
		// A right drag without q pitches the camera but yaws this whole object.
		if( Input.GetMouseButton(1) && Input.GetKey("q") == false )
		{
			float		fRotV = ( fMouseMoveV * m_MouseSpeedIncl  * -1.0f ) * m_fSensibility;
			float		fRotH = ( fMouseMoveH * m_MouseSpeedRot  * -1.0f ) * m_fSensibility * ( m_bFlipLR ? -1 : 1 );
		
		
			m_Cam.transform.rotation = Quaternion.AngleAxis( fRotV * fTimeDelta, m_Cam.transform.right ) * m_Cam.transform.rotation;
			transform.localRotation = Quaternion.AngleAxis( -fRotH * fTimeDelta, Vector3.up ) * transform.localRotation;
			
		}
		// A middle drag, or q with a right drag, pans sideways and vertically at 10*dt per mouse
		// unit.
		if( Input.GetMouseButton(2) || ( Input.GetKey("q") && Input.GetMouseButton(1) ) )
		{
			float		fMoveV = ( fMouseMoveV * fTimeDelta * 10.0f ) * -1.0f;
			float		fMoveH = ( fMouseMoveH * fTimeDelta * 10.0f ) * -1.0f * ( m_bFlipLR ? -1 : 1 );
		

			transform.localPosition = transform.localPosition + transform.right * fMoveH * m_fSensibility;
			transform.localPosition = transform.localPosition + transform.up * fMoveV * m_fSensibility;
		}
	}
	
	
	public void		SetMode( EnMode eMode )
	{
		if( m_eMode == eMode )
			return;
		
		Debug.Log( "set mover mode " + eMode );
		m_eMode = eMode;
	}

	void 	Update()
	{
		m_fFootStepBlock -= Time.deltaTime;
	}



	void	PlayFootStep( Vector3 vcDiff )
	{
		if( CLIPLIST_FOOT_NR.Length == 0 )
			return;
		
		// Skips when time is paused, when sound is off, while blocked, or when movement is under a
		// quarter of a normal step. With SPEED_CHAR 4 and dt 0.02, that threshold is 0.02 units.
		if( Time.deltaTime < 0.00001f || FOOTSTEPSND == false || m_fFootStepBlock > 0.0f || vcDiff.magnitude < SPEED_CHAR * 0.25f * Time.deltaTime )
			return;
		
		audio.PlayOneShot( CLIPLIST_FOOT_NR[ Helper.Random( CLIPLIST_FOOT_NR.Length ) ], 0.15f );
		
		// Blocks the next step for 2/SPEED_CHAR seconds, which is 0.5 s at the default speed.
		m_fFootStepBlock = 2.0f / SPEED_CHAR;
	}
	
	// ----------------------------------
	// misc
	// ----------------------------------
	public void	SetToStartPos()
	{
		if( GBJ_START != null )
		{
			gameObject.transform.position = GBJ_START.transform.position;
			gameObject.transform.rotation = GBJ_START.transform.rotation;
			if( m_Ctrl != null )
			{
				Debug.Log( "place charcontroller" );
				// With a controller, only the marker's yaw is kept, so the body stays upright.
				gameObject.transform.rotation = Quaternion.Euler( 0, GBJ_START.transform.rotation.eulerAngles.y, 0 );
			}
		}
	}

	// -------------------------------
	// TOUCH dependent move functions
	// -------------------------------
	void	TOUCH_MovePerPedes( float fTimeDelta )
	{
		Vector3		vcMove = Vector3.zero;
		
		// Lifting the finger resets the gesture; a new press records where the touch began.
		if( RyInput.Instance.IsPointerTouching( 0, true ) == false )
		{
			m_bTouchActRotating = false;
			m_fTouchActMoving = -TOUCH_START_MOVE_DELAY;
		}
		else if( RyInput.Instance.IsPointerDown( 0, true ) == true )
		{
			m_vcTouchDown = RyInput.Instance.GetPointerPos();
		}
		
		if( m_fBlockSingleFingerMoveAction >= 0.0f )
			m_fBlockSingleFingerMoveAction -= fTimeDelta;
		
		if( m_fBlockSingleFingerMoveAction < 0.0f && RyInput.Instance.IsPointerTouching( 0, true ) == true )
		{
			Vector2			vcPointerDelta = RyInput.Instance.GetPointerDelta( true );
		
			// check, if it is a rotation
			if( ( m_bTouchActRotating == false && ( RyInput.Instance.GetPointerPos() - m_vcTouchDown ).magnitude > 25.0f ) || 
				( m_bTouchActRotating == true && vcPointerDelta.magnitude > 1.0f ) )
			{
				GameObject		gbjCam = m_Cam.gameObject;
				float			fRotV = ( vcPointerDelta.y * 5.0f );
				float			fRotH = ( vcPointerDelta.x * 5.0f );
			
				gbjCam.transform.rotation = Quaternion.AngleAxis( fRotV * fTimeDelta, gbjCam.transform.right ) * gbjCam.transform.rotation;
				gbjCam.transform.rotation = Quaternion.AngleAxis( fRotH * fTimeDelta, Vector3.up ) * gbjCam.transform.rotation;
				
				m_bTouchActRotating = true;
				
				// Once a drag turns into looking, the walk timer drops to -1000. The gesture then
				// stays look-only until the finger lifts and the timer resets.
				if( m_fTouchActMoving < 0.0f )
					m_fTouchActMoving = -1000.0f;
			}
			
			// check, if it is a move
			if( RyInput.Instance.IsPointerTouching( 0, true ) == true )
			{
				// For example, with the 0.35 s delay, a still finger starts walking after 0.35 s
				// of holding.
				m_fTouchActMoving += fTimeDelta;
				
				if( m_fTouchActMoving > 0.0f )
				{
					Vector2			vcPointerPos = RyInput.Instance.GetPointerPos();
					// The y coordinate is mirrored against the screen height before the ray is
					// cast.
					vcPointerPos.y = Screen.height - vcPointerPos.y;
					Ray				ray = m_Cam.ScreenPointToRay( (Vector3)vcPointerPos );
					Vector3			vcForward = ray.direction;
									// The walking direction is the ray through the finger, taken
									// through Helper.ClearedY and normalized.
									vcForward = Helper.ClearedY( vcForward ).normalized;
			
					vcMove += vcForward * fTimeDelta * SPEED_CHAR;
				}
			}
		}
		
		float			fZoomStep = RyInput.Instance.GetZoomStep();
		if( Mathf.Abs( fZoomStep ) > 0.001f )
		{
			Vector3		vcForward = m_Cam.transform.forward;
			vcForward.y = 0;
			vcForward.Normalize();

			// The zoom step is scaled by 0.1 and not by frame time.
			vcMove += vcForward * fZoomStep * 0.1f;
		}
		
		if( RyInput.Instance.TouchCount >= 2 )
		{	
			// Two or more touches block single-finger actions for 0.25 s.
			m_fBlockSingleFingerMoveAction = 0.25f;
		}
		
		MoveEgo( vcMove, fTimeDelta );
	}
	
	void	JPAD_MovePerPedes( float fTimeDelta )
	{
		Vector3	vcOldPos = m_Ctrl.gameObject.transform.position;
		Vector3	vcNewPos = vcOldPos;

		float	fMoveV = Input.GetAxis( "Vertical" );
		float	fMoveH = Input.GetAxis( "Horizontal" );
		// Dead zone: stick values under 0.35 count as zero.
		if( Mathf.Abs(fMoveV) < 0.35f )
			fMoveV = 0;
		if( Mathf.Abs(fMoveH) < 0.35f )
			 fMoveH = 0;
		
		GameObject		gbjCam = m_Cam.gameObject;
		
		Vector3		vcForwardAdapted = gbjCam.transform.forward;
		vcForwardAdapted.y = 0;
		vcForwardAdapted.Normalize();
		// Vertical is subtracted, so a positive Vertical axis walks away from the camera's view.
		vcNewPos -= vcForwardAdapted * fMoveV;
		
		Vector3		vcRightAdapted = gbjCam.transform.right * ( m_bFlipLR ? -1 : 1 );
		vcRightAdapted.y = 0;
		vcRightAdapted.Normalize();
		vcNewPos += vcRightAdapted * fMoveH;
		
		float	fRotV = Input.GetAxis( "Vertical2" );
		float	fRotH = Input.GetAxis( "Horizontal2" );

		if( Mathf.Abs(fRotV) < 0.35f )
			fRotV = 0;
		if( Mathf.Abs(fRotH) < 0.35f )
			 fRotH = 0;
		
		if( Mathf.Abs( fRotV ) > 0.01f )
			m_fPadAutoReturnTmo = 5.0f;
		m_fPadAutoReturnTmo -= Time.deltaTime;
		
		
		// Auto-return levels the pitch only while walking and not pitching, and only within 5 s of
		// the last pitch input.
		if( PAD_CAM_UP_AUTORETURN == true && Mathf.Abs( fRotV ) < 0.01f && m_fPadAutoReturnTmo > 0.0f && ( Mathf.Abs( fMoveV ) + Mathf.Abs( fMoveH ) > 0.01f ) )
		{
			Vector3		vcCamRot = m_Cam.transform.rotation.eulerAngles;
		
			// Levels pitch while keeping yaw and roll, covering 2.5 percent of the rest each frame
			// with the default value.
			m_Cam.transform.rotation = Quaternion.Slerp( m_Cam.transform.rotation, Quaternion.Euler( 0, vcCamRot.y, vcCamRot.z ), PAD_CAM_UP_AUTORETURN_SMOOTHVAL );
		}
		
		// Full deflection gives 200*0.7 = 140 degrees per second with the default modifiers.
		float	fIncll = ( fRotV * m_MouseSpeedIncl ) * m_fSensibility * PAD_CAM_ROT_SPEED_MODIF * PAD_CAM_UP_MODIF;
		float	fRot = ( fRotH * m_MouseSpeedRot  * -1.0f ) * m_fSensibility * ( m_bFlipLR ? -1 : 1 ) * PAD_CAM_ROT_SPEED_MODIF;
		
		m_Cam.transform.rotation = Quaternion.AngleAxis( -fRot * fTimeDelta, Vector3.up ) * m_Cam.transform.rotation;			
		m_Cam.transform.rotation = Quaternion.AngleAxis( fIncll * fTimeDelta, m_Cam.transform.right ) * m_Cam.transform.rotation;
		
		float		fUpAngle = Vector3.Angle( m_Cam.transform.up, Vector3.up );
		if( fUpAngle > 80.0f )
		{
			float		fUpDir = Vector3.Dot( m_Cam.transform.forward, Vector3.up );
			float		fCurUpAngle = 80.0f * ( fUpDir > 0.0f ? -1 : 1 );
			Vector3		vcForwardAdapted2 = m_Cam.transform.forward;
			vcForwardAdapted2.y = 0;
			vcForwardAdapted2.Normalize();
			m_Cam.transform.rotation = Quaternion.LookRotation( vcForwardAdapted2, Vector3.up );
			m_Cam.transform.rotation = Quaternion.AngleAxis( fCurUpAngle, m_Cam.transform.right ) * m_Cam.transform.rotation;
		}

		float		fChrMove = fTimeDelta * SPEED_CHAR;
		Vector3		vcDiff = vcNewPos - vcOldPos;
		// Normalizing makes any stick input past the dead zone walk at full SPEED_CHAR, diagonals
		// included. With no input the vector stays zero.
		Vector3		vcMove = vcDiff.normalized * fChrMove;
		
		MoveEgo( vcMove, fTimeDelta );
	}
}
