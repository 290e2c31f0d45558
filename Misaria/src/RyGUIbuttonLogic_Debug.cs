using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Debug Buttonlogic")]
[InspectorTooltip("Echos all Button Events")]
public class RyGUIbuttonLogic_Debug : RyGUIbuttonLogic
{

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_Debug()
	{
        


    }
    
    
    public override void EditorFunctions()
    {
        // empty
    }
    
    public override void OnClick()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnClick");
}

public override void OnRelease()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnRelease");
}

public override void OnOver()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnOver");
}  
    
public override void OnOut()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnOut");
}

public override void OnToggleChange()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnToggleChange");
}

public override void OnRMBClick()
{
    
    Debug.Log("Button: "+m_button.gameObject.name+" " + "OnRMBClick");
}

public override void OnRMBRelease()
{
    
Debug.Log("Button: "+m_button.gameObject.name+" " + "OnRMBRelease");   
}

	
}




// END OF FILE
