/*
 * A RyTween step that eases a GUI element's Opacity from its value at the start of the step to
 * m_To, writing the eased value each tweening tick.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorName("GUI: Opacity")]
[InspectorTooltip("Tweens the Opacity of the GUI element to the given value")]
public class RyTween_GUI_Opacity : RyTween
{
    public RyGUIelement m_Element;

    public float m_From = 1.0f;

    public float m_To = 1.0f;

    public float m_Current = 1.0f;

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent<RyGUIelement>();

        m_ID = "--->GUITweenOpacity";

        if (m_Element == null)
        {
            // Only a warning is logged; the later steps skip their reads and writes when no
            // element was found.
            Debug.LogWarning("" + m_Tweener.name + " has no RyGUIelement - provide one");
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (m_Element)
        {
            m_From = m_Element.Opacity;
        }
    }

    protected override void DoTweening()
    {
        m_Current = Misaria.RyTweening.TweenFloat(m_currentTime, m_From, m_To, m_Duration, m_EaseType); ;

        if (m_Element)
        {
            m_Element.Opacity = m_Current;
        }
    }
}
