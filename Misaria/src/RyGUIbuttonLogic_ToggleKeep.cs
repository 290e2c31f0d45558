using System;





#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Toggle: Keep Toggled")]
[InspectorTooltip("The Toggle Button stays toogled after click \n(works on toggle buttons only)")]
public class RyGUIbuttonLogic_ToggleKeep : RyGUIbuttonLogic
{
    


    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_ToggleKeep()
	{
        

		
	}
    

public override void OnRelease()
{
    
    base.OnRelease();
        
        if (m_button.IsToggle == false)
        {
            
            return;
        }
    
    m_button.ToggleState = true;
    
}
	
}




// END OF FILE
