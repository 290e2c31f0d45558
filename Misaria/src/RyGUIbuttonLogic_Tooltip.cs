using System;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Tooltip Loca")]
[InspectorTooltip("Shows a localised Tooltip over the button")]
public class RyGUIbuttonLogic_Tooltip : RyGUIbuttonLogic
{
    public String m_LocaKey = String.Empty;
    

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_Tooltip()
    {


    }


    public override void EditorFunctions()
    {
        // empty
    }

public override void OnOver()
{

    MonoSingleton<RyDialogManager>.Instance.m_Tooltip.ShowToolTipFromLoca(m_LocaKey);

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
