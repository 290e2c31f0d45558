using System;

using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Visibility")]
[InspectorTooltip("Adds the posibility to show or hide RyGUIelements on mouse events")]
public class RyGUIbuttonLogicVisibility : RyGUIbuttonLogic
{
    

    //element to show/hide
    public RyGUIelement m_Element;
    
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
        FullHide
    }
    
    public Visibility m_visibilityOnClick;
    public Visibility m_visibilityOnRelease;
    public Visibility m_visibilityOnOver;
    public Visibility m_visibilityOnOut;
    

	public override void OnClick()
	{
        
        ExecVisibility(m_visibilityOnClick);
	}
    public override void OnRelease()
	{
        
        ExecVisibility(m_visibilityOnRelease);
	}
    public override void OnOver()
	{
        
        ExecVisibility(m_visibilityOnOver);
	}
    public override void OnOut()
	{
        
        ExecVisibility(m_visibilityOnOut);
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

    public override void EditorFunctions()
    {

     
        

        
    }
	
}




// END OF FILE
