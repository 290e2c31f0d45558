using UnityEngine;

/// <summary>
/// Adds nothing beyond the base popup initialisation.
/// </summary>
public class Popup_DebugWindow_Logic : Popup_Logic {

	public RySceneInfoWnd					m_DebugInfo_Scrollview;

	// Use this for initialization

	public override void Init()
	{
		base.Init();
	}
	
}
