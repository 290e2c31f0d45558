using System;



using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Slides the given PopUp in out via Toggle State")]
[InspectorName("PopUp: Slide InOut")]
public class RyGUIbuttonLogic_Popup_SlideInOut : RyGUIbuttonLogic
{
    public RyGUIpopup m_Popup;
    public RyGUIbutton.EnButtonEvent m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnClick;

    public Vector2 m_Position_Hidden = new Vector2(0,0);
    public Vector2 m_Position_Shown = new Vector2(0,0);
    public float m_TotalTime = 0.75f;
    
    public Misaria.RyTweening.Ease m_EaseTypeMoveOut = Misaria.RyTweening.Ease.EaseInOutQuad;
    
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_Popup_SlideInOut()
    {


    }

    bool m_isMovingOut = true;
    
    bool m_isMoving;
    
    float m_Duration = 0.75f;
    
    float m_StartTime;
    
    float m_CurrentTime;
    
    Vector2 m_Position_Start = new Vector2(0,0);
    

    
    /// <summary>
    /// setup Buttonlogic in Editor and show Editor Controlls
    /// </summary>
    public override void EditorFunctions()
    {
        
        // empty
    }

/// <summary>
/// Init BUtton
/// </summary>
public override void OnStart()
{
    
    
    // hide PopUp (just in case)
    m_Popup.Position = m_Position_Hidden;
    
    m_isMovingOut = false;
    
    m_Popup.Close();
}




    public override void OnUpdate()
    {
        
        
        if (m_isMoving)
        {
            
            m_CurrentTime = Time.time - m_StartTime;
            
            if (m_CurrentTime <= m_Duration)
            {
    
                if (m_isMovingOut)
                {
                    m_Popup.Position = Misaria.RyTweening.TweenVector2(m_CurrentTime,m_Position_Start, m_Position_Shown,m_Duration, m_EaseTypeMoveOut);
                    
                }
                else
                {
                    m_Popup.Position = Misaria.RyTweening.TweenVector2(m_CurrentTime,m_Position_Start, m_Position_Hidden,m_Duration, m_EaseTypeMoveOut);
                }
                
            }
            else
            {
                //movement finished
                m_isMoving = false;
                m_Popup.Position = m_isMovingOut ? m_Position_Shown : m_Position_Hidden;
                
                if (!m_isMovingOut)
                {
                    m_Popup.Close();
                }
                
            }
            
            
        }

    
    }
    
public override void OnClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnClick)
            {
        
                MovePopup();

            }
}

public override void OnRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRelease)
            {
                MovePopup();
            }
}

public override void OnOver()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOver)
            {
                MovePopup();
            }
}

public override void OnOut()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnOut)
            {
                MovePopup();
            }
}

public override void OnToggleChange()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnToggleChange)
            {
                MovePopup( m_button.ToggleState );
            }
}

public override void OnRMBClick()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBClick)
            {
                MovePopup();
            }
        }

public override void OnRMBRelease()
{
            if (m_ButtonEvent == RyGUIbutton.EnButtonEvent.OnRMBRelease)
            {
                MovePopup();
            }
}

public void MovePopup()
{
    MovePopup( !m_isMovingOut );
}

public void MovePopup( bool moveOut )
{
    
    if (m_isMovingOut == moveOut)
    {
        return;
    }


    m_isMovingOut = moveOut;
    m_Position_Start = m_Popup.Position;
    
    if (m_isMoving)
    {

        m_Duration = m_CurrentTime;
    }
    else
    {

        m_Duration = m_TotalTime;
        
    }
    
    m_StartTime = Time.time;
    m_CurrentTime = 0;
    
    m_Popup.Open();
    m_isMoving = true;

}

}




// END OF FILE
