/*
 * A RyTween step that eases a GUI element's Offset toward m_To. Init finds the element on the
 * tweener's GameObject, OnStart captures the live offset as the start value, and DoTweening writes
 * each eased value.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorTooltip("Tweens the Offset of the GUI element to the given value")]
[InspectorName("GUI: Offset")]
public class RyTween_GUI_Offset : RyTween
{
    public RyGUIelement m_Element;

    public Vector2 m_From = new Vector2();

    public Vector2 m_To = new Vector2();

    public Vector2 m_Current = new Vector2();

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent <RyGUIelement>();

        m_ID = "--->GUITweenOffset";
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (m_Element)
        {
            // When an element exists, the start value is read here at the start of the step, so
            // any serialized m_From is overwritten.
            m_From = m_Element.Offset;
        }
    }

    protected override void DoTweening()
    {
        m_Current = Misaria.RyTweening.TweenVector2(m_currentTime, m_From, m_To, m_Duration, m_EaseType);;     
        
        if (m_Element)
        {
            m_Element.Offset = m_Current;
        }
    }
}
