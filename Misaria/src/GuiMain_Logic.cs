	/*
	 * Switches the GUI on and off as scene loading and the app's run mode change. Awake hides
	 * everything, and Update does nothing until Init has started the toolbar and camera-control
	 * parts, wired the show/hide button and applied a first mode. After that, Update acts only
	 * when the importer's state changes: once the state is LOADED it applies WhatGuiMode's choice,
	 * and otherwise it hides the GUI.
	 */
	using UnityEngine;

	public class GuiMain_Logic : MonoBehaviour {
	
		public ToolGUI_Logic					m_ToolGUI_Logic;
		public UserCameraCtrl_Logic				m_UserCameraCtrl_Logic;
		public GameObject						IMS_GUI;
		public GameObject						STATUSBAR;

		public enum EnGuiMode
		{
			TOOL_VIEWER = 0,
			OVR,
			IMS,
			WEB,
			CAPTUREMODE
		}

		bool m_initialized = false;
		/// <summary>
		/// Importer state that Update last acted on. Init does not set it, so the first Update
		/// after Init may re-apply the mode.
		/// </summary>
		SceneImporter.EnStatus	m_lastStatus;

		// Use this for initialization
		public void Awake () {
			HideGUI();
		}
	
		// Update is called once per frame
		public void Update () {
			if( m_initialized )
			{
				if( App.Instance.Importer.State != m_lastStatus )
				{
					if( App.Instance.Importer.State == SceneImporter.EnStatus.LOADED )
					{
						SetGUImode(WhatGuiMode());
					}
					else
					{
						HideGUI();
					}

					m_lastStatus = App.Instance.Importer.State;
				}
			}
		}

		public EnGuiMode		WhatGuiMode()
		{
			// Priority order is OVR, then IMS, then the viewer tool (capture mode if screenshot
			// mode is on), else WEB. With OVR and IMS both set, the result is OVR.
			if( App.Instance.IsOVRMode )
			{
				return EnGuiMode.OVR;
			}

			if( App.Instance.IsIMSMode )
			{
				return EnGuiMode.IMS;
			}

			if( App.Instance.IsViewerTool )
			{
				if( App.Instance.IsScreenShotMode )
				{
					return EnGuiMode.CAPTUREMODE;
				}

				return EnGuiMode.TOOL_VIEWER;
			}

			return EnGuiMode.WEB;
		}
	
		public void SetGUImode( EnGuiMode eMode )
		{
			Debug.Log("SetGUImode to: " + eMode);

			STATUSBAR.SetActive( false );

			switch( eMode )
			{
			case EnGuiMode.TOOL_VIEWER:
				// ShowGUI turns IMS_GUI on, so it is switched off again here.
				ShowGUI();
				if( IMS_GUI != null )
					IMS_GUI.SetActive( false );
				break;
			case EnGuiMode.OVR:
				HideGUI();
				break;
			case EnGuiMode.IMS:
				// HideGUI also turns IMS_GUI off, and it is then re-enabled on its own.
				HideGUI();
				if( IMS_GUI != null )
					IMS_GUI.SetActive( true );
				break;
			case EnGuiMode.WEB:
				ShowGUI();
				if( IMS_GUI != null )
					IMS_GUI.SetActive( false );
				break;
			case EnGuiMode.CAPTUREMODE:
				HideGUI();
				break;
			}
		}

		public void Init()
		{
			// Toolbar Startup
			m_ToolGUI_Logic.Init();

			// CameraSpeed
			m_UserCameraCtrl_Logic.Init();

			m_ToolGUI_Logic.m_ShowHideGUI_Button.ButtonToggleChanged += new RyGUIbutton.ButtonEventHandle(OnShowHideGUI_Button_ToggleChanged);

			Debug.Log( "GUI Initialized" );
			m_initialized = true;

			// The mode is decided here too, because Update only reacts to state changes and the
			// scene may already be LOADED when Init runs.
			if( App.Instance.Importer.State == SceneImporter.EnStatus.LOADED )
			{
				SetGUImode(WhatGuiMode());
			}
			else
			{
				HideGUI();
			}
		}

		void OnShowHideGUI_Button_ToggleChanged(RyGUIbutton button)
		{
			m_UserCameraCtrl_Logic.MoveMenu(button.ToggleState);
		}

		public void HideGUI()
		{
			if( IMS_GUI != null ) IMS_GUI.SetActive( false );

			m_ToolGUI_Logic.HideAll();
			m_UserCameraCtrl_Logic.Hide();
			MonoSingleton<RyDialogManager>.Instance.StatusBar.Hide();
		}

		public void ShowGUI()
		{
			if( IMS_GUI != null ) IMS_GUI.SetActive( true );

			m_ToolGUI_Logic.Show();
			m_UserCameraCtrl_Logic.Show();
		}
}
