/*
 * Connects a panel of on-screen camera buttons to the UserCamera on the first main camera, and
 * slides that panel on and off screen. Init must run first: it caches the camera component,
 * subscribes every button's ButtonPressed event to its handler, and sets the tween's two end
 * positions from the panel's offset and width. Each handler sets one bit in the camera's
 * MoveTrigger flags, while Hide, Show and MoveMenu act only on the panel.
 */
using UnityEngine;

public class UserCameraCtrl_Logic : MonoBehaviour
{
  public RyGUIelement 			m_UserCameraControl_Group;
  public RyGUItween_BackAndForth 	m_Tween_BackAndForth;



  public RyGUIbutton		m_BtnCamMoveLeft;
  public RyGUIbutton		m_BtnCamMoveForward;
  public RyGUIbutton		m_BtnCamMoveRight;
  public RyGUIbutton		m_BtnCamMoveBackward;
  public RyGUIbutton		m_BtnCamRotateUp;
  public RyGUIbutton		m_BtnCamRotateRight;
  public RyGUIbutton		m_BtnCamRotateLeft;
  public RyGUIbutton		m_BtnCamRotateDown;
  public RyGUIbutton		m_BtnCamMoveUp;
  public RyGUIbutton		m_BtnCamMoveDown;
  private UserCamera		m_UserCamera = null;


  public		void		Init()
  {
    // Every handler dereferences this cached component, so a button press before Init, or a first
    // main camera without a UserCamera, leaves nothing to write the trigger bits into.
    m_UserCamera = App.Instance.MainCameras[0].GetComponent<UserCamera>();
    
    // Handlers are added with += and never removed, so a second Init subscribes each one twice;
    // because handlers only OR in a bit, the duplicate call sets an already-set bit and changes
    // nothing.
    m_BtnCamMoveLeft.ButtonPressed += this.OnBtnCamMoveLeft;
    m_BtnCamMoveForward.ButtonPressed += this.OnBtnCamMoveForward;
    m_BtnCamMoveRight.ButtonPressed += this.OnBtnCamMoveRight;
    m_BtnCamMoveBackward.ButtonPressed += this.OnBtnCamMoveBackward;
    m_BtnCamRotateUp.ButtonPressed += this.OnBtnCamRotateUp;
    m_BtnCamRotateRight.ButtonPressed += this.OnBtnCamRotateRight;
    m_BtnCamRotateLeft.ButtonPressed += this.OnBtnCamRotateLeft;
    m_BtnCamRotateDown.ButtonPressed += this.OnBtnCamRotateDown;
    m_BtnCamMoveUp.ButtonPressed += this.OnBtnCamMoveUp;
    m_BtnCamMoveDown.ButtonPressed += this.OnBtnCamMoveDown;
    
    // The shown position is the group's current offset; the hidden one slides it fully off the
    // left edge plus a 4-unit margin, so width 200 gives x = -204 with y unchanged.
    m_Tween_BackAndForth.m_ValueForth	= m_UserCameraControl_Group.Offset;
    m_Tween_BackAndForth.m_ValueBack		= new Vector2( -m_UserCameraControl_Group.Width - 4.0f,
						       m_Tween_BackAndForth.m_ValueForth.y );

    Debug.Log("- User Camera Logic Initialized -");

  }
  
  public		void		Hide()
  {
    m_UserCameraControl_Group.FullHide();
  }
  
  public		void		Show()
  {
    m_UserCameraControl_Group.FullShow();
  }

  /// <summary>
  /// Passes the flag straight to the tween, which uses the back and forth values that Init
  /// assigned.
  /// </summary>
  public		void		MoveMenu( bool moveOut )
  {
    m_Tween_BackAndForth.MoveBackOrForth( moveOut );
  }
  
  /// <summary>
  /// Each handler ORs in its own bit, so several presses in one frame combine instead of replacing
  /// each other.
  /// </summary>
  void OnBtnCamMoveLeft( RyGUIbutton button )
  {
      // Bits are only ever set in this class, never cleared, so resetting MoveTrigger is left to
      // UserCamera.
      m_UserCamera.MoveTrigger |= UserCamera.MVTR_LEFT;
  }
  
  void OnBtnCamMoveForward( RyGUIbutton button)
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_FORWARD;
  }
  
  void OnBtnCamMoveBackward( RyGUIbutton button )
  {
      m_UserCamera.MoveTrigger |= UserCamera.MVTR_BACKWARD;
  }
  
  void OnBtnCamMoveRight( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_RIGHT;
  }
  
  void OnBtnCamRotateUp( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_PITCH_UP;
  }
  
  void OnBtnCamRotateLeft( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_YAW_LEFT;
  }
  
  void OnBtnCamRotateRight( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_YAW_RIGHT;
  }
  
  void OnBtnCamRotateDown( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_PITCH_DOWN;  
  }
  
  void OnBtnCamMoveUp( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_UP;
  }
  
  void OnBtnCamMoveDown( RyGUIbutton button )
  {
    m_UserCamera.MoveTrigger |= UserCamera.MVTR_DOWN;
  }
}
