/*
 * Draws a small operations window with buttons and toggles for the scene viewer and reports
 * whether the mouse is over it. OnGUI lays out the window and records clicks. Update carries out
 * the file-open request made there, opening a native file dialog and loading the chosen .play
 * file. The toggles write straight to the app's GUI frame settings.
 */
using UnityEngine;

public class SceneOpWnd : MonoBehaviour
{
	public GUISkin		m_Skin;

	private Vector2		m_InfoScrollPos= Vector2.zero;
    private bool        m_bMouseOverGui = false;
	/// <summary>
	/// Set by the Open File button in OnGUI and consumed in Update, so the blocking dialog opens
	/// once and outside the GUI event passes.
	/// </summary>
	bool				m_bOpenFile		= false;
	
	public bool			MouseOverGui
	{
		get{ return ( m_bMouseOverGui && enabled );}
	}

	void Start()
    {
	}

	void OnGUI()
    {
		GUI.skin = m_Skin;
		
        if (Event.current.type == EventType.repaint)
        {
            m_bMouseOverGui = false;
        }
		
		OpWnd();
    }

    void CheckGuiMouseOver()
    {
        if (Event.current.type == EventType.repaint)
        {
            if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
            {
                m_bMouseOverGui = true;
            }
        }
    }
	
	void	Update()
	{
		if(m_bOpenFile)
		{
			m_bOpenFile = false;
			
			ViewerToolGuiAdds.Wrapper NativeWindowsFileDialog = new ViewerToolGuiAdds.Wrapper();
			string strFile = NativeWindowsFileDialog.OpenWindowsFileDialog("Select a .play file", "Northwind Play File", "play");
			
			Debug.Log(strFile);
			// An empty path loads nothing; otherwise the operations menu is closed before loading.
			if(strFile != string.Empty)
			{
				App.Instance.GuiFrame.ShowOpMenu = false;
				App.Instance.LoadPlayScene(strFile);
			}
		}
	}
	
	void OpWnd()
	{
		int iBoxWdt = 200;
		int iBoxHgt = Mathf.Min(300, Screen.height - 40);
		int iBorderSize = 15;
        int boxX = App.Instance.IsIMSMode ? 10 : Screen.width - iBoxWdt - 10; 
		
        // Depth 160 is higher than the info window's 150, so this window is drawn beneath it where
        // they overlap.
        GUI.depth = 160;
		GUILayout.BeginArea(new Rect(boxX,40, iBoxWdt, iBoxHgt));
		
		GUILayout.Box(string.Empty, GUILayout.Width(iBoxWdt), GUILayout.Height(iBoxHgt));

        CheckGuiMouseOver();
		
		// gui-box left and top edges = 15 -- right and bottom edges = 15
		GUILayout.BeginArea(new Rect(iBorderSize/2, iBorderSize/2, iBoxWdt - iBorderSize, iBoxHgt - iBorderSize));
		
		GUILayout.BeginVertical();

		/// scroll view
		m_InfoScrollPos = GUILayout.BeginScrollView(m_InfoScrollPos, false, false, GUILayout.Width(iBoxWdt - iBorderSize));
		
		if(GUILayout.Button("Open File"))
		{
			m_bOpenFile = true;
		}
		GUILayout.Space(10);
		
		// Each GUI pass reads the current value and writes back the toggle's result, so changes
		// made elsewhere also show here.
		App.Instance.GuiFrame.Show = GUILayout.Toggle(App.Instance.GuiFrame.Show, "Show Gui");
		App.Instance.GuiFrame.ShowLogo = GUILayout.Toggle(App.Instance.GuiFrame.ShowLogo, "Show Logo");
		App.Instance.GuiFrame.ShowPreviewImg = GUILayout.Toggle(App.Instance.GuiFrame.ShowPreviewImg, "Show PreviewImages");
		
		GUILayout.Space(10);
		if(GUILayout.Button("Associate with .play files"))
		{
			App.Instance.AssociateFileExtension(".play");
			App.Instance.AssociateFileExtension(".bytes");
		}
		
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		
		GUI.enabled = true;
        
		GUILayout.EndArea();
		GUILayout.EndArea();
	}
    
}
