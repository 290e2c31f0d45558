using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Set GUI Depth")]
[InspectorTooltip("Sets the GUI Depth of a given RyGUIelement")]
public class RyGUIbuttonLogic_SetGUIDepth : RyGUIbuttonLogic
{
    public RyGUIelement m_Element;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent;
    public int m_newGUIdepth;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_SetGUIDepth()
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

            SetGUIDepth();

        }
    }

    public override void OnRelease()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
        {
            SetGUIDepth();

        }
    }

    public override void OnOver()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
        {
            SetGUIDepth();
        }
    }

    public override void OnOut()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
        {
            SetGUIDepth();
        }
    }

    public override void OnToggleChange()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
        {
            SetGUIDepth();
        }
    }

    public override void OnRMBClick()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
        {
            SetGUIDepth();
        }
    }

    public override void OnRMBRelease()
    {
        if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
        {
            SetGUIDepth();
        }
    }

    
    protected void SetGUIDepth()
    {
        
        m_Element.RyGUIdepth = m_newGUIdepth;
    }



}




// END OF FILE
