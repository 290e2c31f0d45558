/*
 * Tool menu that slides in and out and manages the settings popups. Start hides the menu group.
 * Init, called from outside, shows it, registers three popups, initializes each one, sets up its
 * tweening and hooks the show/hide toggle. Update handles a deferred file dialog and slides every
 * popup out on a click that hits no focused GUI element. It also runs the menu slide the same way
 * Popup_TweenInOut runs a popup's.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Misaria;

public class ToolGUI_Logic : MonoBehaviour {
	
	public RyGUIstyledElement			m_ToolGroup					= null;

	public RyGUIbutton					m_ShowHideGUI_Button		= null;

	public Vector2						m_Position_Menu_Hidden		= new Vector2(2.0f, -173.0f);
	public Vector2						m_Position_Menu_Shown		= new Vector2(2.0f, 2.0f);
	
	private bool						m_isMoving					= false;
	/// <summary>
	/// True while the menu is heading for, or resting at, its shown position.
	/// </summary>
	private bool 						m_isMovingOut 				= true;
	
	private float 						m_StartTime					= 0.0f;
	private float 						m_CurrentTime				= 0.0f;
	private float 						m_Duration					= 0.75f;
	
	private Vector2						m_Position_Start			= new Vector2();
	private Vector2						m_Position_End				= new Vector2();

	public RyGUIbutton					m_OpenFile_Button			= null;

	public List<Popup_Logic>			m_Popup_Logics				= new List<Popup_Logic>();

	public Popup_CameraSettings_Logic	m_PopUp_CameraSettings_Logic= null;
	public Popup_Settings_Logic			m_Popup_Settings_Logic		= null;
	public Popup_DebugWindow_Logic		m_Popup_DebugWindow_Logic	= null;

	public Vector2						m_Position_Popups_Shown		= new Vector2(54.0f, 4.0f);
	
	public float						m_TimeToMovePopups			= 0.75f;
	public RyTweening.Ease				m_PopupMoveEaseType			= RyTweening.Ease.EaseInOutQuad;
	
	public void Start()
	{
		m_ToolGroup.Enabled		= false;
		m_ToolGroup.FullHide();
	}

	/// <summary>
	/// Set by the open-file button; Update clears it and starts the dialog coroutine.
	/// </summary>
	private bool						m_bOpenFile					= false;

	public void Update()
	{
		if(m_bOpenFile)
		{
			m_bOpenFile				= false;
			StartCoroutine(OpenFileMenu());
		}

		// A left click with no focused GUI element counts as a click outside, so every popup
		// slides out.
		if(Input.GetMouseButtonDown(0) && RyGUImanager.Instance.FocusedElement == null)
		{
			MoveAllPopups(false);
		}

		if(m_isMoving)
		{
			m_CurrentTime			= Time.time - m_StartTime;
			
			if(m_CurrentTime <= m_Duration)
			{
				m_ToolGroup.Position	= RyTweening.TweenVector2(m_CurrentTime, m_Position_Start, m_Position_End, m_Duration, m_PopupMoveEaseType);
			}
			else
			{
				m_isMoving				= false;
				// Snaps to the exact end position, which the last tweened frame usually stops
				// short of.
				m_ToolGroup.Position	= m_isMovingOut ? m_Position_Menu_Shown : m_Position_Menu_Hidden;
			}
		}
	}

	private IEnumerator OpenFileMenu()
	{
		// The file dialog opens only after waiting for the next fixed update.
		yield return new WaitForFixedUpdate();

		Debug.Log("------- Open File --------");
		ViewerToolGuiAdds.Wrapper		wrapper		= new ViewerToolGuiAdds.Wrapper();
		string							strFile		= wrapper.OpenWindowsFileDialog("Select a .play file", "Play File", "play");
		Debug.Log(strFile);
		
		// Only a non-empty path is passed on for loading.
		if(string.Empty != strFile)
		{
			App.Instance.LoadPlayScene(strFile);
		}
		yield return null;
	}
	
	public void Init()
	{
		m_ToolGroup.Enabled		= true;
		m_ToolGroup.FullShow();

		if(null != m_OpenFile_Button)
			m_OpenFile_Button.ButtonClicked 		+= OnOpenFile_ButtonClicked;

		m_Popup_Logics.Add(m_PopUp_CameraSettings_Logic);
		m_Popup_Logics.Add(m_Popup_Settings_Logic);
		m_Popup_Logics.Add(m_Popup_DebugWindow_Logic);
		
		for(int iCnt = 0; iCnt < m_Popup_Logics.Count; iCnt++)
		{
			m_Popup_Logics[iCnt].Init();
			// Each popup gets the shared shown position, time and ease, while its hidden position
			// is derived from its own width.
			m_Popup_Logics[iCnt].SetupTweening(m_Position_Popups_Shown, m_TimeToMovePopups, m_PopupMoveEaseType);
		}
		m_ShowHideGUI_Button.ButtonToggleChanged	+= OnShowHideGUI_ButtonToggleChanged;
		
		m_ShowHideGUI_Button.OverrideToggleState(true);

		Debug.Log("- Tool GUI initialized -");
	}

	void OnShowHideGUI_ButtonToggleChanged(RyGUIbutton button)
	{
		MoveMenu(button.ToggleState);
		// Hiding the menu also slides every popup out; showing it opens none.
		if(!button.ToggleState)
			MoveAllPopups(false);
	}
	void OnOpenFile_ButtonClicked(RyGUIbutton button)
	{
		// Popups are closed at once, without sliding, before the file dialog is requested.
		HideAllPopups();
		m_bOpenFile				= true;
	}

	private void MoveAllPopups(bool visible)
	{
		for(int iCnt = 0; iCnt < m_Popup_Logics.Count; iCnt++)
		{
			if(visible)
				m_Popup_Logics[iCnt].MovePopup_Shown();
			else
				m_Popup_Logics[iCnt].MovePopup_Hidden();
		}
	}

	public void MoveMenu()
	{
		MoveMenu(!m_isMovingOut);
	}
	public void MoveMenu(bool moveOut)
	{
		m_isMovingOut			= moveOut;
		
		m_Position_Start		= m_ToolGroup.Position;
		m_Position_End			= moveOut ? m_Position_Menu_Shown : m_Position_Menu_Hidden;
		// As in Popup_TweenInOut, a reversal mid-slide lasts as long as the slide had run so far.
		m_Duration				= m_isMoving ? m_CurrentTime : m_TimeToMovePopups;
		m_StartTime				= Time.time;
		m_CurrentTime			= 0.0f;
		
		m_isMoving				= true;
	}
	public void Hide()
	{
		m_ToolGroup.FullHide();
	}

	public void HideAll()
	{
		HideAllPopups();
		m_ToolGroup.FullHide();
	}
	
	public void HideAllPopups()
	{
		for(int iCnt = 0; iCnt < m_Popup_Logics.Count; iCnt++)
		{
			m_Popup_Logics[iCnt].ClosePopup();
		}
	}


	public void Show()
	{
		m_ToolGroup.FullShow();
	}
}
