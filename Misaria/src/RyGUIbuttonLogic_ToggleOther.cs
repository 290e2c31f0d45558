using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Sets the toggle state of another Button ")]
[InspectorName("Toggle: Toggle Other Button")]
public class RyGUIbuttonLogic_ToggleOther : RyGUIbuttonLogic
{
    public RyGUIbutton m_controledButton;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent;

    public enum EnToggleState
    {
        Toggle_On,
        Toggle_Off,
        Toggle_Switch,
        Toggle_Opposite,
        Toggle_Equal
    }
    public EnToggleState m_toggleState = EnToggleState.Toggle_Switch;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_ToggleOther()
    {


    }


    public override void EditorFunctions()
    {
        // empty
    }

public override void OnClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnClick)
            {
                
                ToggleControledButton();

            }
}

public override void OnRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
            {
                ToggleControledButton();

            }
}

public override void OnOver()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
            {
                ToggleControledButton();
            }
}

public override void OnOut()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
            {
                ToggleControledButton();
            }
}

public override void OnToggleChange()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
            {
                ToggleControledButton();
            }
}

public override void OnRMBClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
            {
                ToggleControledButton();
            }
        }

public override void OnRMBRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
            {
                ToggleControledButton();
            }
}


protected void ToggleControledButton()
{

    if (m_controledButton != null)
    {

        switch (m_toggleState)
        {
            case EnToggleState.Toggle_On:
                m_controledButton.ToggleState = true;
                break;

            case EnToggleState.Toggle_Off:
                m_controledButton.ToggleState = false;
                break;

            case EnToggleState.Toggle_Switch:
                m_controledButton.ToggleState = !m_controledButton.ToggleState;
                break;

            case EnToggleState.Toggle_Opposite:
                m_controledButton.ToggleState = !m_button.ToggleState;
                break;

            case EnToggleState.Toggle_Equal:
                m_controledButton.ToggleState = m_button.ToggleState;
                break;
                
            default:
                break;
        }
        
    }

}


}




// END OF FILE
