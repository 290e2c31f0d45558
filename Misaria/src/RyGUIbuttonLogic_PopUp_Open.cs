using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("PopUp: Open")]
[InspectorTooltip("Opens the given PopUp")]
public class RyGUIbuttonLogic_PopUp_Open : RyGUIbuttonLogic
{
    public RyGUIpopup m_PopUp;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent;
    public RyGUIpopup.EnOpenPlacement m_OpenPlacement;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_PopUp_Open()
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
                
                m_PopUp.Open(m_OpenPlacement);

                m_button.Reset();
            }
}

public override void OnRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
            {
                m_PopUp.Open(m_OpenPlacement);

            }
}

public override void OnOver()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
            {
                m_PopUp.Open(m_OpenPlacement);
            }
}

public override void OnOut()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
            {
                m_PopUp.Open(m_OpenPlacement);
            }
}

public override void OnToggleChange()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
            {
                m_PopUp.Open(m_OpenPlacement);
            }
}

public override void OnRMBClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
            {
                m_PopUp.Open(m_OpenPlacement);
            }
}

public override void OnRMBRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
            {
                m_PopUp.Open(m_OpenPlacement);
            }
}



}




// END OF FILE
