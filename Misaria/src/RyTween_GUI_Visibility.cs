/*
 * A zero-duration RyTween step that changes the visibility of the GUI element on the tweener's
 * GameObject once, when the step starts. The chosen Visibility value selects between setting
 * Visible on the element itself, calling show or hide on its direct children or on all
 * descendants, and FullShow or FullHide.
 */
using UnityEngine;
using Misaria;

[System.Serializable]
[InspectorTooltip("Sets the Visibility of the GUI element at StartTime")]
[InspectorName("GUI: Visibility")]
public class RyTween_GUI_Visibility : RyTween
{

    /// <summary>
    /// DoNothing leaves the element untouched; each other value maps to exactly one call in
    /// ExecVisibility.
    /// </summary>
    public enum Visibility
    {
        DoNothing,
        Show,
        ShowChildren,
        ShowDescendants,
        Hide,
        HideChildren,
        HideDescendants,
        FullShow,
        FullHide,
    }

    public RyGUIelement m_Element;

    public Visibility m_visibility = Visibility.DoNothing;

    public override void Init()
    {
        base.Init();

        m_Element = m_Tweener.GetComponent<RyGUIelement>();
        
        m_ID = "--->GUITweenVisibility";

        Duration = 0.0f;
    }

    protected override void OnStart()
    {
        base.OnStart();
        
        this.ExecVisibility(m_visibility);
    }

    /// <summary>
    /// Virtual so that subclasses can change how a value is applied. Without an element the call
    /// does nothing. Show and Hide set Visible only on the element, while the Children and
    /// Descendants values act on the children without setting the element's own Visible.
    /// </summary>
    protected virtual void ExecVisibility(Visibility visibility)
    {
        if (m_Element)
        {
            switch (visibility)
            {
                case Visibility.DoNothing:
                    break;
                case Visibility.Hide:
                    m_Element.Visible = false;
                    break;
                case Visibility.HideChildren:
                    m_Element.HideChildren();
                    break;
                case Visibility.HideDescendants:
                    m_Element.HideChildrenRecursively();
                    break;
                case Visibility.Show:
                    m_Element.Visible = true;
                    break;
                case Visibility.ShowChildren:
                    m_Element.ShowChildren();
                    break;
                case Visibility.ShowDescendants:
                    m_Element.ShowChildrenRecursively();
                    break;
                case Visibility.FullShow:
                    m_Element.FullShow();
                    break;
                case Visibility.FullHide:
                    m_Element.FullHide();
                    break;

                default:
                    break;

            }
        }
    }

    /// <summary>
    /// The visibility change happens entirely in OnStart, so nothing is done per tick.
    /// </summary>
    protected override void DoTweening()
    {

    }
}
