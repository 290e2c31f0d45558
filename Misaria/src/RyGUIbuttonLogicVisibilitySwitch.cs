using System;

using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Switches the visibility of another RyGUIelement OnRelease")]
[InspectorName("Visibility Switch")]
public class RyGUIbuttonLogicVisibilitySwitch : RyGUIbuttonLogic
{
    

    //element to show/hide
    public RyGUIelement m_Element;
    
    public enum Visibility
    {
        DoNothing,
        Element,
        Children,
        Descendants,
        Full
    }
    
    public Visibility m_visibilityOnRelease;
	
    
        /// <summary>
        /// setup Buttonlogic in Editor and show Editor Controlls
        /// </summary>
        public override void EditorFunctions()
        {
 
        }
    
public override void OnRelease()
{
    
    ExecVisibility(m_visibilityOnRelease);
}




/// <summary>
/// actual function to change Visibility
/// </summary>
protected virtual void ExecVisibility( Visibility visibility )
{
    
    if (m_Element != null)
    {
        // Children and Descendants switch on the children's visibility, as the element's own stays.
        bool newVisibility = visibility == Visibility.Children || visibility == Visibility.Descendants ? !m_Element.ChildRyGUIelements.Exists(x => x != null && x.Visible) : !m_Element.Visible;

        switch (visibility)
        {
            case Visibility.DoNothing:
                break;

            case Visibility.Element:
                m_Element.Visible = newVisibility;
                break;

            case Visibility.Children:
                if (newVisibility)
                {
                    m_Element.ShowChildren();
                }
                else
                {
                    m_Element.HideChildren();
                }
                break;

            case Visibility.Descendants:
                if (newVisibility)
                {
                    m_Element.ShowChildrenRecursively();
                }
                else
                {
                    m_Element.HideChildrenRecursively();
                }
                break;

            case Visibility.Full:
                if (newVisibility)
                {
                    m_Element.FullShow();
                }
                else
                {
                    m_Element.FullHide();
                }
                break;

            default:
                break;
        }

    }
}

}




// END OF FILE
