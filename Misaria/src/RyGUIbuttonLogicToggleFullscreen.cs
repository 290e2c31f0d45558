using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Toggle FullScreen")]
[InspectorTooltip("Adds the posibility to toggle the App from FullScreen to Windowed")]
public class RyGUIbuttonLogicToggleFullscreen : RyGUIbuttonLogic
{
    
    //constructor
	public RyGUIbuttonLogicToggleFullscreen()
	{
        
		
	}


    public override void OnStart()
    {
        base.OnStart();
        
        MonoSingleton<RyGUImanager>.Instance.ScreenSizeChanged += OnScreenSizeChanged;
    }


private void OnScreenSizeChanged()
{

    // OnReset the toggle button from outside
    m_button.OverrideToggleState(Screen.fullScreen);
}
    

public override void OnRelease()
{
    
    // toggle fullscreen
    MonoSingleton<RyGUImanager>.Instance.SetFullScreen(m_button.ToggleState);

}
	
}




// END OF FILE
