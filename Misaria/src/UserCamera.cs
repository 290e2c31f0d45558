/*
 * Moves the camera's transform every LateUpdate according to a behaviour mode: free flight,
 * orbiting a target, copying a target, easing toward a MoveTo pose, or walking with a
 * CharacterController. Input comes from keyboard, mouse and the MoveTrigger bitmask. Outside code
 * sets the bitmask and LateUpdate clears it after each frame, so a remote trigger must be set
 * again every frame. StandbyTimeout pauses movement while it counts down. Outside EGO, a collision
 * pass afterwards pushes the camera out of LAYER_WALK_COL colliders, measured from the position
 * saved at the start of Refresh.
 */
using UnityEngine;

public class UserCamera : MonoBehaviour
{
    public enum EnBhv
    {
        NONE,
        MANUAL, // first person navigation, adapted from UIF_Viewer1_RendInet_v19_T10100
        FOLLOW, // third person navigation adapted from UIF_Viewer1_RendInet_v19_T10200
        ATTACH, // third person locked - 1 on 1 follower on target object
        MOVETO,  // perform a lerp to a defined target (pos and rot)
        EGO     // walk on the street, keeping altitude of start point (as basic)
    };

    public Material MAT_TEST;
    public bool m_bMirrowX;

    /// <summary>
    /// Assigning the current value does nothing. A change enables the CharacterController for EGO
    /// and disables it for every other mode.
    /// </summary>
    public EnBhv Bhv { 
        get 
        {
            return m_eBhv;
        } 
        set 
        {
	        if (m_eBhv != value)
	        {
		        m_eBhv = value;
		        Debug.Log( "set bhv: "+m_eBhv );

                // ego:
                if (m_Ctrl != null)
                {
                    m_Ctrl.enabled = m_eBhv == EnBhv.EGO;
                }
	        }
        } 
    }

    public float Distance { get { return m_distance; } set { m_distance = value; } }

    /// <summary>
    /// Bitmask of MVTR_ flags. It is cleared at the end of every LateUpdate, including frames
    /// skipped by the standby timeout.
    /// </summary>
    public int MoveTrigger { get { return m_iMoveTrigger; } set { m_iMoveTrigger = value; } }

    /// <summary>
    /// Fraction of the remaining gap closed per frame in MOVETO, ATTACH and FOLLOW. At 0.05, after
    /// 20 frames about 64% is closed (1 - 0.95^20), so the goal is approached ever more slowly.
    /// </summary>
    public float Slerp { get { return m_fSlerp; } set { m_fSlerp = value; } }

    public float StandbyTimeout { get { return m_fStandbyTimeout; } set { m_fStandbyTimeout = value; } }

    public float RotY { get { return m_rotY; } set { m_rotY = value; } }

    public float RotX { get { return m_rotX; } set { m_rotX = value; } }

    public bool EnableInput { get { return m_bEnableInput; } set { m_bEnableInput = value; } }

    public bool EnableCollision { get { return m_bEnableCollision; } set { m_bEnableCollision = value; } }

    public bool AllowMouseWheel { get { return m_bAllowMouseWheel; } set { m_bAllowMouseWheel = value; } }

    public float Sensibility { get { return m_fSensibility; } set { m_fSensibility = value; } }

    public float SensibilityMin { get { return m_fSensibilityMin; } set { m_fSensibilityMin = value; } }

    public float SensibilityMax { get { return m_fSensibilityMax; } set { m_fSensibilityMax = value; } }

    public float EgoGroundHeight { get { return m_fEgoGroundHeight; } set { m_fEgoGroundHeight = value; } }

    // Setable Values
    public static float EYE_HEIGHT = 1.6f;

    // control trigger; used for external remote controll
    public static int MVTR_FORWARD    = 1;
    /// <summary>
    /// Each flag is a separate bit, so several can be combined: FORWARD | YAW_LEFT = 65. The
    /// keyboard chains still act on only one of them per frame.
    /// </summary>
    public static int MVTR_BACKWARD   = 2;
    public static int MVTR_LEFT       = 4;
    public static int MVTR_RIGHT      = 8;
    public static int MVTR_PITCH_UP   = 16;  // keys: UP        // BF7 joypad: joy2Axis8
    public static int MVTR_PITCH_DOWN = 32;  // keys: DOWN      //             joy2Axis10
    public static int MVTR_YAW_LEFT   = 64;  // keys: LEFT      //             joy2Axis9
    public static int MVTR_YAW_RIGHT  = 128; // keys: RIGHT     //             joy2Axis11
    public static int MVTR_UP         = 256; // keys: PAGE_UP   //             joy2Button5
    public static int MVTR_DOWN       = 512; // keys: PAGE_DOWN //             joy2Button4

    private GameObject m_target;

    private float m_horizontalSpeed = 200f;
    private float m_verticalSpeed = 100f;
    private float m_zoomFactor = 2f;
    private float m_rotY;
    private float m_rotX;
    private float m_distance;
    private float m_minDistance = 1f;
    private float m_maxDistance = 10f;
    private Vector3 m_RelativePositionLookAt = Vector3.zero;
    /// <summary>
    /// Passed to Mathf.Clamp as the minimum and maximum of m_rotX, giving a FOLLOW pitch range of
    /// -85 to 25 degrees; negative values raise the camera above the target.
    /// </summary>
    private float m_maxIncl = -85f;
    private float m_minIncl = 25f;
    private float m_fSlerp = 0.05f;
    private float m_fStandbyTimeout = 0.0f;
    private bool m_bEnableInput = true;
    private	float m_fSensibility = 0.7f;
    private float m_fSensibilityMin = 0.1f;
    private float m_fSensibilityMax = 1.5f;
    private bool m_bEnableCollision = false;
    private bool m_bAllowMouseWheel = true;
    private bool m_bFlipLR = false;
    private float m_MouseSpeedIncl = 200.0f;
    private float m_MouseSpeedRot = 250.0f;
    private EnBhv m_eBhv = EnBhv.MANUAL;
    private int m_iMoveTrigger = 0;
    private Vector3 m_vcMoveToPos = Vector3.zero;
    private Quaternion m_qMoveToRot = Quaternion.identity;
    private Vector3 m_vcLastPos = Vector3.zero; // store last camera pos for collision check
    private CharacterController m_Ctrl;
    /// <summary>
    /// Floor for the EGO position y. At -9999999 the downward drift is stopped only by what the
    /// CharacterController collides with.
    /// </summary>
    private float m_fEgoGroundHeight = -9999999f;

    /// <summary>
    /// The controller is looked up on this object, then on the parent. In the parent case the
    /// camera is its child, which PlaceCamera relies on for the eye-height local offset. The
    /// default mode is MANUAL, so a found controller starts disabled.
    /// </summary>
    void Awake ()
    {
        LoadDefValues();

        // try to locate charCtrl
        m_Ctrl = GetComponent<CharacterController>();
        if (m_Ctrl == null && transform.parent != null)
        {
            m_Ctrl = transform.parent.gameObject.GetComponent<CharacterController>();
        }

        if (m_Ctrl != null)
	    {
		    m_Ctrl.enabled = m_eBhv == EnBhv.EGO;
	    }
    }

    /// <summary>
    /// FOLLOW defaults: behind the target (yaw 180), 25 degrees above it, 3 units away.
    /// </summary>
    public void LoadDefValues()
    {
        m_rotY = 180.0f;
        m_rotX = -25.0f;
        m_distance = 3.0f;
    }

    public void SetTransform (GameObject go)
    {
        gameObject.transform.position = go.transform.position;
        gameObject.transform.rotation = go.transform.rotation;
    }

    public void SetTarget(GameObject go)
	{
		m_target = go;
	}	
  
  	void Start()
   	{

		if (m_bMirrowX)
		{
			if (camera != null)
			{
				Matrix4x4 mx = camera.projectionMatrix;
				// Right-multiplying by a negative x scale mirrors the image horizontally.
				// m_bFlipLR then inverts sideways movement and horizontal mouse turning, so the
				// controls match what is shown.
				mx *= Matrix4x4.Scale( new Vector3(-1, 1, 1) );
				camera.projectionMatrix = mx;
				m_bFlipLR = true;
			}
		}
	}

    void LateUpdate()
    {
        // apply standby timeout
        if (m_fStandbyTimeout > 0.0f)
        {
            m_fStandbyTimeout -= Time.deltaTime;
        }

        // Not an else: the frame in which the countdown reaches zero already refreshes. Timeout
        // 0.05 with delta 0.02 skips two frames, and the third (about -0.01) moves.
        if (m_fStandbyTimeout <= 0.0f)
        {
            Refresh(Time.deltaTime);
        }

        m_iMoveTrigger = 0; // reset last trigger cycle
    }

    /// <summary>
    /// In EGO the pose is split: the controller object takes the position with no rotation, and the
    /// camera takes the rotation locally at EYE_HEIGHT above it. This requires m_Ctrl to be set in
    /// EGO. Other modes move a found controller to the origin and set the camera's world pose
    /// directly.
    /// </summary>
    public void PlaceCamera( Vector3 pos, Quaternion rot )
    {
        if (m_eBhv == EnBhv.EGO)
	    {
            Debug.Log("set ego cam to: " + pos);

		    m_Ctrl.gameObject.transform.position = pos;
		    m_Ctrl.gameObject.transform.rotation = Quaternion.identity;

		    transform.localPosition = new Vector3(0.0f, EYE_HEIGHT, 0.0f);
		    transform.localRotation = rot;
	    }
	    else
	    {
            Debug.Log("place cam to: " + pos);

		    if (m_Ctrl != null)
		    {
			    m_Ctrl.gameObject.transform.position = Vector3.zero;
			    m_Ctrl.gameObject.transform.rotation = Quaternion.identity;
		    }
		    transform.rotation = rot;
		    transform.position = pos;
	    }
    }

    public void Refresh( float fTimeDelta )
    {
	    // Saved before any movement, so CheckCollision can cast along this frame's step.
	    m_vcLastPos = transform.position;

        if (m_eBhv == EnBhv.MANUAL)
        {
            if (m_bEnableInput)
            {
	            BhvManualUse(fTimeDelta);
            }
        }
        else if (m_eBhv == EnBhv.ATTACH)
        {
            BhvAttach(fTimeDelta);
        }
        else if (m_eBhv == EnBhv.FOLLOW)
        {
            BhvFollow(fTimeDelta);
        }
        else if (m_eBhv == EnBhv.MOVETO)
        {
            // Eases toward the pose from MoveTo; until MoveTo is called, the goal is the origin
            // with identity rotation.
            transform.rotation = Quaternion.Slerp(transform.rotation, m_qMoveToRot, m_fSlerp);
            transform.position = Vector3.Lerp(transform.position, m_vcMoveToPos, m_fSlerp);
        }
	    else if (m_eBhv == EnBhv.EGO)
	    {
		    BhvEgo(fTimeDelta);
	    }

	    // collision check
	    if (m_bEnableCollision && m_eBhv != EnBhv.EGO)
	    {
		    // EGO movement goes through CharacterController.Move instead, which does its own
		    // collision.
		    CheckCollision();	
	    }
    }

    /// <summary>
    /// Works on a copy of the controller position. Keys add a horizontal step, then a downward
    /// drift and the floor are applied, and only the final difference goes to
    /// CharacterController.Move. Rotation changes this transform directly.
    /// </summary>
    void BhvEgo(float fTimeDelta)
    {
	    Vector3 charPos = m_Ctrl.gameObject.transform.position;

	    // rotate
		if (Input.GetKey(KeyCode.UpArrow) || (m_iMoveTrigger & MVTR_PITCH_UP) != 0)
		{
			// Only one key or trigger acts per frame, in this else-if order from pitch up to
			// strafe left, so holding W with an arrow key only turns. Turning runs at 90 degrees
			// per second times sensitivity, which is 63 at the default 0.7.
			transform.rotation = Quaternion.AngleAxis(-90.0f*(m_fSensibility) * fTimeDelta, transform.right) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.DownArrow) || (m_iMoveTrigger & MVTR_PITCH_DOWN) != 0)
		{
			transform.rotation =  Quaternion.AngleAxis(90.0f*(m_fSensibility)* fTimeDelta, transform.right) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.LeftArrow) || (m_iMoveTrigger & MVTR_YAW_LEFT) != 0)
		{
			transform.rotation = Quaternion.AngleAxis(-90.0f*(m_fSensibility) * fTimeDelta, Vector3.up) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.RightArrow) || (m_iMoveTrigger & MVTR_YAW_RIGHT) != 0)
		{
			transform.rotation =  Quaternion.AngleAxis(90.0f*(m_fSensibility)* fTimeDelta, Vector3.up) * transform.rotation;
		}

	    // keys
	    else if (Input.GetKey("w") || (m_iMoveTrigger & MVTR_FORWARD) != 0)
	    {
		    // Forward is flattened and renormalised, so looking up or down neither slows walking
		    // nor pushes into the ground. At sensitivity 0.7 the step is 4.2 units per second.
		    Vector3 npos = transform.forward;
		    npos.y = 0;
		    npos.Normalize();
		    
		    charPos += npos * 6.0f * fTimeDelta * m_fSensibility;
	    }
	    else if (Input.GetKey("s") || (m_iMoveTrigger & MVTR_BACKWARD) != 0)
	    {
		    Vector3 npos = transform.forward;
		    npos.y = 0;
		    npos.Normalize();

		    charPos -= npos * 6.0f * fTimeDelta * m_fSensibility;
	    }
	    else if (Input.GetKey("d") || (m_iMoveTrigger & MVTR_RIGHT) != 0)
	    {
		    Vector3 npos = transform.right * (m_bFlipLR ? -1 : 1);
		    npos.y = 0;
		    npos.Normalize();

		    charPos +=  npos * 6.0f * fTimeDelta * m_fSensibility;
	    }
	    else if (Input.GetKey("a") || (m_iMoveTrigger & MVTR_LEFT) != 0)
	    {
		    Vector3 npos = transform.right * (m_bFlipLR ? -1 : 1);
		    npos.y = 0;
		    npos.Normalize();

		    charPos -=  npos * 6.0f * fTimeDelta * m_fSensibility;
	    }

	    // rotation
	    float vertical = Input.GetAxis("Mouse Y");
	    float horizontal = Input.GetAxis("Mouse X");
	
	    // The right button always rotates; the left button rotates only when the pointer is not
	    // over the GUI.
	    if (Input.GetMouseButton(1) || ( Input.GetMouseButton(0) && ! MonoSingleton<RyGUImanager>.Instance.MouseOverGUI))
	    {
		    float ver_change =  vertical * m_MouseSpeedIncl * -1 * m_fSensibility;
		    float hor_change =  horizontal * m_MouseSpeedRot * -1 * m_fSensibility * (m_bFlipLR ? -1 : 1);
		    transform.rotation = Quaternion.AngleAxis(-hor_change*fTimeDelta, Vector3.up) * transform.rotation;
		    transform.rotation = Quaternion.AngleAxis(ver_change*fTimeDelta, transform.right) * transform.rotation;
	    
		    // limit up/ down view
		    float fUpAngle = Vector3.Angle (transform.up, Vector3.up);
		    // More than 80 degrees between camera up and world up means pitch is beyond 80. Only
		    // mouse rotation reaches this check, not the arrow keys above.
		    if (fUpAngle > 80)
		    {
			    float d = Vector3.Dot (transform.forward, Vector3.up);
	    		
			    float turnArround = 80.0f; // lift angle +(-80 till +80)
			    // A positive dot means looking upward, which needs a negative angle about the
			    // right axis, since a positive angle tilts down.
			    if (d > 0)
			    {
				    turnArround *= -1;
			    }
	    		
			    // pitch is vertical turn arround the right of camera
	    		
			    // 1st, force yaw to back to top:
			    Vector3 zeroY = transform.forward;
			    zeroY.y = 0; // only pitch is allowed
			    zeroY.Normalize();
			    // The heading is rebuilt with zero pitch and then pitched by exactly 80 degrees,
			    // so the view lands on the limit instead of being reduced by the overshoot.
			    transform.rotation = Quaternion.LookRotation(zeroY, Vector3.up);
	    		
			    // 2nd, turn camera 80 deg up abvent right vector
			    transform.rotation = Quaternion.AngleAxis(turnArround, transform.right) * transform.rotation;
		    }
		}
        

        
        // ground clamp check
        charPos -= Vector3.up * fTimeDelta * 1.0f;

        // lower bound is base height
		if (charPos.y < m_fEgoGroundHeight)
		{
			// The drift above is 1 unit per second whatever the sensitivity; this floor stops it
			// at m_fEgoGroundHeight.
			charPos.y = m_fEgoGroundHeight;
		}


	    Vector3 mvMovement = charPos - m_Ctrl.gameObject.transform.position;

	    // The whole frame's displacement is passed at once, so the controller slides along or
	    // stops at colliders.
	    m_Ctrl.Move( mvMovement );

        if (App.DEV_BUILD)
        {
            App.Instance.SetLog( 2, string.Format( "{0:0.00} / {1:0.00} / {2:0.00}", m_Ctrl.gameObject.transform.position.x, m_Ctrl.gameObject.transform.position.y, m_Ctrl.gameObject.transform.position.z ) );
        }
    }

    /// <summary>
    /// Free flight that moves this transform along its own axes, so forward also follows pitch. As
    /// in BhvEgo, one keyboard action runs per frame; mouse rotate, middle-button pan, MVTR_UP/DOWN
    /// and the wheel add on top in the same frame.
    /// </summary>
    void BhvManualUse(float fTimeDelta)
    {
		// Without a target set, follow and attach use the camera itself.
		if (m_target == null)
			m_target = gameObject;

	    // rotate
		if (Input.GetKey(KeyCode.UpArrow) || (m_iMoveTrigger & MVTR_PITCH_UP) != 0)
		{
			transform.rotation = Quaternion.AngleAxis(-90.0f*(m_fSensibility) * fTimeDelta, transform.right) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.DownArrow) || (m_iMoveTrigger & MVTR_PITCH_DOWN) != 0)
		{
			transform.rotation =  Quaternion.AngleAxis(90.0f*(m_fSensibility)* fTimeDelta, transform.right) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.LeftArrow) || (m_iMoveTrigger & MVTR_YAW_LEFT) != 0)
		{
			transform.rotation = Quaternion.AngleAxis(-90.0f*(m_fSensibility) * fTimeDelta, Vector3.up) * transform.rotation;
		}
		else if (Input.GetKey(KeyCode.RightArrow) || (m_iMoveTrigger & MVTR_YAW_RIGHT) != 0)
		{
			transform.rotation =  Quaternion.AngleAxis(90.0f*(m_fSensibility)* fTimeDelta, Vector3.up) * transform.rotation;
		}

	
	    // move
	    else if (Input.GetKey("w") || (m_iMoveTrigger & MVTR_FORWARD) != 0)
	    {
		    transform.position += transform.forward * 6.0f * fTimeDelta * m_fSensibility;
	    }
	    else if (Input.GetKey("s") || (m_iMoveTrigger & MVTR_BACKWARD) != 0)
	    {
		    transform.position -= transform.forward * 6.0f * fTimeDelta * m_fSensibility;
	    }
	    else if (Input.GetKey("d") || (m_iMoveTrigger & MVTR_RIGHT) != 0)
	    {
		    transform.position += transform.right * 6.0f * fTimeDelta * m_fSensibility * (m_bFlipLR ? -1 : 1);
	    }
	    else if (Input.GetKey("a") || (m_iMoveTrigger & MVTR_LEFT) != 0)
	    {
		    transform.position -= transform.right * 6.0f * fTimeDelta * m_fSensibility * (m_bFlipLR ? -1 : 1);
	    }

	    // always perform rotation tasks
	    // mouse rotation
	    float vertical = Input.GetAxis("Mouse Y");
	    float horizontal = Input.GetAxis("Mouse X");

	    if (Input.GetMouseButton(1) || (Input.GetMouseButton(0) &&
		    !MonoSingleton<RyGUImanager>.Instance.MouseOverGUI))
	    {
		    float ver_change = vertical * m_MouseSpeedIncl * -1 * m_fSensibility;
		    float hor_change = horizontal * m_MouseSpeedRot * -1 * m_fSensibility * (m_bFlipLR ? -1 : 1);
		    transform.rotation = Quaternion.AngleAxis(ver_change * fTimeDelta, transform.right) * transform.rotation;
		    transform.rotation = Quaternion.AngleAxis(-hor_change * fTimeDelta, Vector3.up) * transform.rotation;
	    }

	    // mouse shift (translation)
	    if (Input.GetMouseButton(2))
	    {
		    // Pans at 7 units per second per unit of mouse axis, scaled by sensitivity. The minus
		    // sign makes the scene follow the drag.
		    float ver_change = -vertical * fTimeDelta * 7.0f;
		    float hor_change = -horizontal * fTimeDelta * 7.0f * (m_bFlipLR ? -1 : 1);

            transform.position += transform.right * hor_change * m_fSensibility;
            transform.position += transform.up * ver_change * m_fSensibility;
	    }
            

        // vertical move
	    if ((m_iMoveTrigger & MVTR_UP) != 0)
	    {
		    // 0.5 * 7 = 3.5 units per second along camera up, which is 2.45 at the default
		    // sensitivity.
		    float ver_change =  0.5f * fTimeDelta * 7.0f;
		    transform.position += transform.up * ver_change * m_fSensibility;
	    }

	    if ((m_iMoveTrigger & MVTR_DOWN) != 0)
	    {
		    float ver_change =  -0.5f * fTimeDelta * 7.0f;
		    transform.position += transform.up * ver_change * m_fSensibility;
	    }

        if (m_bAllowMouseWheel)
        {
            // The wheel moves along the view direction at 50 units per second per wheel unit,
            // scaled by sensitivity.
            transform.position += transform.forward * Input.GetAxis("Mouse ScrollWheel") * fTimeDelta * 50.0f * m_fSensibility;
        }
    }

    /// <summary>
    /// Eases rotation and position toward the target's until the camera sits on it; without a
    /// target nothing happens.
    /// </summary>
    void BhvAttach(float fTimeDelta)
    {
	    if (m_target == null) return;

	    transform.rotation = Quaternion.Slerp(transform.rotation, m_target.transform.rotation, m_fSlerp);
	    transform.position = Vector3.Lerp(transform.position, m_target.transform.position, m_fSlerp);
    }

    void BhvFollow (float fTimeDelta)
    {
        if (m_target == null) return;

        bool bAllowInput = m_bEnableInput;

        if (bAllowInput)
        {
            // A positive wheel value shortens the distance, and the result is kept between 1 and
            // 10.
            m_distance += Input.GetAxis("Mouse ScrollWheel") * fTimeDelta * m_zoomFactor * -100.0f;
            m_distance = Mathf.Clamp(m_distance, m_minDistance, m_maxDistance);

        }
        if (bAllowInput && Input.GetMouseButton(1))
        {
            float fVertical = Input.GetAxis("Mouse Y");
            float fHorizontal = Input.GetAxis("Mouse X");
            m_rotX += fVertical * m_verticalSpeed * fTimeDelta;
            m_rotY += fHorizontal * m_horizontalSpeed * fTimeDelta;
            m_rotX = Mathf.Clamp(m_rotX, m_maxIncl, m_minIncl);
        }

        // Offset from the target: (0,0,distance) pitched about x, then yawed about y. With
        // distance 3, pitch -25 and yaw 180, it is about (0, 1.27, -2.72), which puts the camera
        // behind and above.
        Vector3 vcDir = Quaternion.AngleAxis(m_rotY, Vector3.up) * Quaternion.AngleAxis(m_rotX, Vector3.right) * new Vector3(0.0f, 0.0f, m_distance);

        Vector3 vcDesiredPos = Vector3.zero;
        Quaternion qDesiredRot = Quaternion.identity;

        vcDesiredPos = m_target.transform.position;
        // The target's height is dropped, so the orbit centre lies on y = 0 plus the look-at
        // offset.
        vcDesiredPos.y = 0.0f;
        vcDesiredPos += vcDir;

        // Its y is forced to 1 on every call, which raises both the camera and its look point by
        // one unit; x and z stay at their zero start.
        m_RelativePositionLookAt.y = 1.0f;
        vcDesiredPos += m_RelativePositionLookAt;

        Vector3 vcDesiredTarget = new Vector3(m_target.transform.position.x, 0.0f, m_target.transform.position.z) + m_RelativePositionLookAt;
        qDesiredRot = Quaternion.LookRotation(vcDesiredTarget - vcDesiredPos);

        // Applied after the look rotation is computed, so a raised camera keeps the direction
        // taken from the unclamped position.
        if (vcDesiredPos.y < 0.0f)
        {
            vcDesiredPos.y = 0.1f;
        }

        transform.rotation = Quaternion.Slerp(transform.rotation, qDesiredRot, m_fSlerp);
        transform.position = Vector3.Lerp(transform.position, vcDesiredPos, m_fSlerp);
    }

    /// <summary>
    /// Sets only the goal; the camera moves toward it gradually, and only while Bhv is MOVETO.
    /// </summary>
    public void MoveTo( Vector3 newPos, Quaternion newRot )
    {
	    m_vcMoveToPos = newPos;
	    m_qMoveToRot = newRot;
    }

    /// <summary>
    /// Works in two steps. First, a ray from last frame's position along the step, 0.2 longer than
    /// the step, puts the camera 0.2 off any wall it crossed. Then up to 20 sphere casts of radius
    /// 0.2 each nudge it 0.01 along the hit normal. If the 20th cast still hits, the camera returns
    /// to last frame's position after at most 0.19 of pushing.
    /// </summary>
    void CheckCollision()
    {        
	    Vector3 nMv = transform.position - m_vcLastPos;
	
	    RaycastHit hit;
        float dist = 0.2f;
	    // 1 << LAYER_WALK_COL turns the layer index into a mask, so only colliders on that layer
	    // count.
	    if (Physics.Raycast(m_vcLastPos, nMv.normalized, out  hit, nMv.magnitude + dist, 1 << Defs.LAYER_WALK_COL))
	    {
		    transform.position = hit.point + (hit.normal * dist);
	    }
	
	    nMv = nMv.normalized;
	    for (int i = 0; i < 20; ++i) // -> allow different orientations along the curve
	    {
		    // REMARK: must be there two times (once at 'new' and once at 'old' direction of movement),
		    //         since sphere cast only work as expected, when the walls are on the direction of nMv
		    //         example: they are not when direction runs parallel throuh a corner
		    if (Physics.SphereCast(transform.position, dist, nMv, out  hit, dist, 1 << Defs.LAYER_WALK_COL))
		    {
                if (i == 19)
                {
                    transform.position = m_vcLastPos;
                }
                else
                {
                    // collision detected: stretch distance and continue
                    transform.position = transform.position + (hit.normal * 0.01f);
                }
		    }
		    else
            {
                break;
            }
	    }
    }
}
