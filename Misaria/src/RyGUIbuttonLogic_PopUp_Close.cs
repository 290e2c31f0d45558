using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Closes the given PopUp")]
[InspectorName("PopUp: Close")]
public class RyGUIbuttonLogic_PopUp_Close : RyGUIbuttonLogic
{
    public RyGUIpopup m_PopUp;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent;
    
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_PopUp_Close()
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
                
                m_PopUp.Close();

            }
}

public override void OnRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
            {
                m_PopUp.Close();

            }
}

public override void OnOver()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
            {
                m_PopUp.Close();
            }
}

public override void OnOut()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
            {
                m_PopUp.Close();
            }
}

public override void OnToggleChange()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
            {
                m_PopUp.Close();
            }
}

public override void OnRMBClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
            {
                m_PopUp.Close();
            }
        }

public override void OnRMBRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
            {
                m_PopUp.Close();
            }
}



}




// END OF FILE
