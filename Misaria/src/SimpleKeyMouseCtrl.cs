/*
 * Moves and turns this object's transform each LateUpdate from the keyboard and the mouse.
 * KEYMODE_POSONLY picks MovePO, and otherwise Move runs. Move uses the object's own axes, lets
 * only the first held key in a fixed order act each frame, and adds right-drag turning and
 * middle-drag panning. MovePO lets keys combine and moves along horizontal directions taken from
 * REF, or from the object itself when REF is null.
 */
using System;
using UnityEngine;

public class SimpleKeyMouseCtrl:MonoBehaviour
{
	/// <summary>
	/// Scales every rate, so arrow keys turn 90*0.7 = 63 degrees a second and WASD moves 6*0.7 =
	/// 4.2 units a second.
	/// </summary>
	private float 		m_fSensibility	= 0.7f;
	private float 		m_MouseSpeedIncl= 200;
	private float 		m_MouseSpeedRot	= 250;
	/// <summary>
	/// When true, sideways keys, horizontal mouse turning and horizontal panning are mirrored.
	/// </summary>
	private	bool		m_bFlipLR = false;
	
	public bool KEYMODE_POSONLY = false;
	/// <summary>
	/// Supplies the walking directions for MovePO, and only its rotation is used.
	/// </summary>
	public Transform REF;	
	//--------------------------------------------------
	// Use this for initialization
	//--------------------------------------------------
	void Start () 
	{

	}

	
	//--------------------------------------------------
	// Update is called once per frame
	//--------------------------------------------------
	void LateUpdate () 
	{
		if (KEYMODE_POSONLY)
			MovePO(Time.deltaTime);
		else
			Move(Time.deltaTime);
	}
	
	void Move(float fTimeDelta)
	{
		// The else-if chain lets arrows take priority over WASD, and only one key acts per frame.
		if (Input.GetKey(KeyCode.UpArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(-90*m_fSensibility*fTimeDelta, transform.right) * transform.localRotation;
		}
		else if (Input.GetKey(KeyCode.DownArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(90*m_fSensibility*fTimeDelta, transform.right) * transform.localRotation;
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			// Yaw turns about world up, so it never adds roll.
			transform.localRotation = Quaternion.AngleAxis(-90*m_fSensibility*fTimeDelta, Vector3.up) * transform.localRotation;
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(90*m_fSensibility*fTimeDelta, Vector3.up) * transform.localRotation;
		}
		else if (Input.GetKey("w"))
		{
			transform.localPosition += transform.forward*6*fTimeDelta*m_fSensibility;
		}
		else if (Input.GetKey("s"))
		{
			transform.localPosition -= transform.forward*6*fTimeDelta*m_fSensibility;
		}
		else if (Input.GetKey("d"))
		{
			transform.localPosition += transform.right*6*fTimeDelta*m_fSensibility*(m_bFlipLR ? -1 : 1);
		}
		else if (Input.GetKey("a"))
		{
			transform.localPosition -= transform.right*6*fTimeDelta*m_fSensibility*(m_bFlipLR ? -1 : 1);
		}
		
		// The names are crossed: moX holds the vertical mouse axis and drives pitch, and moY holds
		// the horizontal axis and drives yaw.
		var moX = Input.GetAxis("Mouse Y");
		var moY = Input.GetAxis("Mouse X");
		if (Input.GetMouseButton(1))
		{
			// A Mouse Y of 0.1 gives 0.1*200*-1*0.7 = -14 before scaling by frame time.
			var fInclX = moX*m_MouseSpeedIncl*(-1.0f)*m_fSensibility;
			var fRotY = moY*m_MouseSpeedRot*(-1.0f)*m_fSensibility*(m_bFlipLR ? -1 : 1);
			
			transform.localRotation = Quaternion.AngleAxis(fInclX*fTimeDelta, transform.right) * transform.localRotation;
			transform.localRotation = Quaternion.AngleAxis(-fRotY*fTimeDelta, Vector3.up) * transform.localRotation;
		}
		
		
		if (Input.GetMouseButton(2))
		{
			// Panning runs at 7 units per axis unit a second, before sensibility.
			float fMoveV = -moX*fTimeDelta*7;
			float fMoveH = -moY*fTimeDelta*7*(m_bFlipLR ? -1 : 1);
			
			transform.localPosition+=transform.right*fMoveH*m_fSensibility;
			transform.localPosition+=transform.up*fMoveV*m_fSensibility;
		}
	}

	void MovePO(float fTimeDelta) // prev orientation
	{
		var vf = REF!=null ? REF.rotation*Vector3.forward : transform.forward;
		var vr = REF!=null ? REF.rotation*Vector3.right : transform.right;
		// Zeroing y and normalizing keeps movement level, and a straight-up or straight-down
		// direction becomes a zero vector, which stops that motion.
		vr.y = 0;
		vf.y = 0;
		vr.Normalize();
		vf.Normalize();
		
		// Separate ifs let keys combine, so opposing keys cancel out.
		if (Input.GetKey(KeyCode.UpArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(-90*m_fSensibility*fTimeDelta, vr) * transform.localRotation;
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(90*m_fSensibility*fTimeDelta, vr) * transform.localRotation;
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(-90*m_fSensibility*fTimeDelta, Vector3.up) * transform.localRotation;
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			transform.localRotation = Quaternion.AngleAxis(90*m_fSensibility*fTimeDelta, Vector3.up) * transform.localRotation;
		}
		if (Input.GetKey("w"))
		{
			transform.localPosition += vf*6*fTimeDelta*m_fSensibility;
		}
		if (Input.GetKey("s"))
		{
			transform.localPosition -= vf*6*fTimeDelta*m_fSensibility;
		}
		if (Input.GetKey("d"))
		{
			transform.localPosition += vr*6*fTimeDelta*m_fSensibility*(m_bFlipLR ? -1 : 1);
		}
		if (Input.GetKey("a"))
		{
			transform.localPosition -= vr*6*fTimeDelta*m_fSensibility*(m_bFlipLR ? -1 : 1);
		}		
	}
}
