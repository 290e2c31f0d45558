using System;

using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorTooltip("Adds the posibility to toggle the visibility of RyGUIelements")]
[InspectorName("Visibility from Toggle State")]
public class RyGUIbuttonLogicVisibilityToggle : RyGUIbuttonLogic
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
    
public override void OnToggleChange()
{
    
    ExecVisibility(m_visibilityOnRelease);
}


public override void OnRelease()
{

    // do nothing
}

/// <summary>
/// actual function to change Visibility
/// </summary>
protected virtual void ExecVisibility( Visibility visibility )
{
    
    if (m_Element != null)
    {
        
        switch (visibility)
        {
            
            case Visibility.DoNothing:
                break;
                
            case Visibility.Element:
                m_Element.Visible = m_button.ToggleState;
                break;
                
            case Visibility.Children:
                if (m_button.ToggleState)
                {
                    m_Element.ShowChildren();
                }
                else
                {
                    m_Element.HideChildren();
                }
                break;
                
            case Visibility.Descendants:
                if (m_button.ToggleState)
                {
                    m_Element.ShowChildrenRecursively();
                }
                else
                {
                    m_Element.HideChildrenRecursively();
                }
                break;
                
            case Visibility.Full:
                if (m_button.ToggleState)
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
