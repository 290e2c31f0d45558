using System;

using UnityEngine;



#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Tooltip Direct")]
[InspectorTooltip("Shows a String as Tooltip over the button")]
public class RyGUIbuttonLogic_TooltipDirect : RyGUIbuttonLogic
{
    public String LocaText
    {
        get
        {
            return m_LocaText;
        }
        set
        {

            if( m_LocaText == value )
            {
                return;
            }

            m_LocaText = value;
        }
    }
    
    
    [SerializeField]
    protected String m_LocaText = String.Empty;
    

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_TooltipDirect()
    {


    }


    public override void EditorFunctions()
    {
        // empty
    }

public override void OnOver()
{

    MonoSingleton<RyDialogManager>.Instance.m_Tooltip.ShowToolTip(m_LocaText);

}

public override void OnOut()
{

    MonoSingleton<RyDialogManager>.Instance.m_Tooltip.Visible = false;

}

public override void OnClick()
{
            MonoSingleton<RyDialogManager>.Instance.m_Tooltip.Visible = false;

}


}




// END OF FILE
