/*
 * A RyTween step that moves a GUI element's Position to m_To over the tween's duration. The
 * element is looked up on the tweener in Init, its position at start is taken as the origin, and
 * each tick writes the eased position.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorName("GUI: Position")]
[InspectorTooltip("Moves the GUI element in the given Time to the given Position")]
public class RyTween_GUI_Position : RyTween
{
    public RyGUIelement m_Element;

    public Vector2 m_From= new Vector2();

    public Vector2 m_To = new Vector2();

    public Vector2 m_Current = new Vector2();

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent<RyGUIelement>();

        m_ID = "--->GUITweenOffset";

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
            // Reading the live position here lets the move start from wherever the element
            // currently is.
            m_From = m_Element.Position;
        }
    }

    protected override void DoTweening()
    {
        m_Current = Misaria.RyTweening.TweenVector2(m_currentTime, m_From, m_To, m_Duration, m_EaseType); ;

        if (m_Element)
        {
            m_Element.Position = m_Current;
        }
    }
}
