/*
 * A RyTween step that eases a GUI element's Size from its size at the start of the step to m_To.
 * The element is found on the tweener in Init, and DoTweening writes the interpolated size each
 * tick.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorTooltip("Tweens the Size of the GUI element to the given value")]
[InspectorName("GUI: Size")]
public class RyTween_GUI_Size : RyTween
{
    public RyGUIelement m_Element;

    public Vector2 m_From = new Vector2();

    public Vector2 m_To = new Vector2();

    public Vector2 m_Current = new Vector2();

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent<RyGUIelement>();

        m_ID = "--->GUITweenSize";

        if (m_Element == null)
        {
            Debug.LogWarning("" + m_Tweener.name + " has no RyGUIelement - provide one");
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (m_Element)
        {
            // The start size is captured at the start of the step rather than in Init, so changes
            // made between the two are respected.
            m_From = m_Element.Size;
        }
    }

    protected override void DoTweening()
    {
        m_Current = Misaria.RyTweening.TweenVector2(m_currentTime, m_From, m_To, m_Duration, m_EaseType); 

        if (m_Element)
        {
            m_Element.Size = m_Current;
        }
    }
}
