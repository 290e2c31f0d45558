using UnityEngine;
using Misaria;

/// <summary>
/// RyGUIcontextMenu implements a 2D context menu, which appears directly next to  the mouse cursor.
/// 
/// 
/// 
/// </summary>

[ExecuteInEditMode()]
[System.Serializable()]
public class RyGUIcontextMenu : RyGUIpopup {

	[SerializeField]
	protected Vector2 m_CursorOffset = new Vector2(0f,0f);

#region ...implementation of IRyGUIcontrol
	
	public override bool IsControl{
		get{return true;}
	}
	
	/// <summary>
	/// Focus is true only while the manager reports this menu as the focused control.
	/// </summary>
	public bool ControlFocused{
		get{ return MonoSingleton<RyGUImanager>.Instance.FocusedControl == this;}
	}
#endregion

	// Use this for initialization
	public override void Initialize()
	{
		base.Initialize();
	}
	
	public override  void LoadDefaultResources()
	{
		base.LoadDefaultResources();
		
		CustomStyleName = "WND_ContextMenu";
	}
#region ...implementation of IRyGUIcontextMenu
	
	public Vector2 CursorOffest{
		get{return m_CursorOffset; }
		set{ m_CursorOffset = value; }
	}
	
#endregion

#region ...overwrite default behaviour of IRyGUIpopup
	
	public override void DrawGUI(){
		base.DrawGUI ();
	}
#endregion

	/// <summary>
	/// Opening places the menu at the pointer, in unscaled GUI units, moved by m_CursorOffset.
	/// </summary>
	public override void DoOpenPlacement(){
		Position = RyInput.Instance.GetPointerPos() / RyGUImanager.Instance.GUIscaleFactor + m_CursorOffset;
	}
}
