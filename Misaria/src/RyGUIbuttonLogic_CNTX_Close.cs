using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Closes the given ContextMenu")]
[InspectorName("CNTX: Close")]
public class RyGUIbuttonLogic_CNTX_Close : RyGUIbuttonLogic
{
    public RyGUIcontextMenu m_CNTXmenu;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent;
    
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_CNTX_Close()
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
                
                m_CNTXmenu.Close();

            }
}

public override void OnRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
            {
                m_CNTXmenu.Close();

            }
}

public override void OnOver()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
            {
                m_CNTXmenu.Close();
            }
}

public override void OnOut()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
            {
                m_CNTXmenu.Close();
            }
}

public override void OnToggleChange()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
            {
                m_CNTXmenu.Close();
            }
}

public override void OnRMBClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
            {
                m_CNTXmenu.Close();
            }
        }

public override void OnRMBRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
            {
                m_CNTXmenu.Close();
            }
}



}




// END OF FILE
