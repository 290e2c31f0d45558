/*
 * A RyTween step that moves a GUI element's Position toward another element's Position. Both ends
 * are sampled once in OnStart, so if the target moves afterwards the tween does not follow it. A
 * missing target leaves the serialized m_To in place.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorName("GUI: To Other Element Position")]
[InspectorTooltip("Tweens the Position of the GUI element relative to the Screen Size")]
public class RyTween_GUI_ToOtherElementPosition : RyTween
{
    public RyGUIelement m_Element;

    public RyGUIelement m_Target;

    public Vector2 m_From = new Vector2();

    public Vector2 m_To = new Vector2();

    public Vector2 m_Current = new Vector2();

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent<RyGUIelement>();

        m_ID = "--->GUITweenToOtherElement";
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (m_Element)
        {
            m_From = m_Element.Position;
        }

        if (m_Target)
        {
            // The target's position is copied once here; DoTweening only interpolates between the
            // stored values.
            m_To = m_Target.Position;
        }
    }

    protected override void DoTweening()
    {
        m_Current = Misaria.RyTweening.TweenVector2(m_currentTime, m_From, m_To, m_Duration, m_EaseType);;     
        
        if (m_Element)
        {
            m_Element.Position = m_Current;
        }
    }
}
