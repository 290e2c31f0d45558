/*
 * A zero-duration RyTween step that assigns m_LocaKey to m_Element once at start. Init does not
 * look up the element, so it has to be assigned.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorName("GUI: Set Loca Key")]
[InspectorTooltip("Sets the Loca Key to a Styled Element at StartTime")]
public class RyTween_GUI_SetLocaKey : RyTween
{
    public RyGUIstyledElement m_Element;

    public string m_LocaKey = string.Empty;

    public override void Init()
    {
        base.Init();

        m_ID = "--->GUITweenSetLocaKey";

        Duration = 0.0f;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (m_Element != null)
        {
            m_Element.LocaKey = m_LocaKey;
        }
    }
    
    protected override void DoTweening()
    {

    }
}
