using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Application Quit")]
[InspectorTooltip("Quits the Application (doesn't work in Webbuilds)")]
public class RyGUIbuttonLogic_AppQuit : RyGUIbuttonLogic
{
    public String m_LocaKey = String.Empty;
    

    //constructor
    public RyGUIbuttonLogic_AppQuit()
	{
        
		
	}
    
    public override void OnStart()
    {
        base.OnStart();
        
        // hide Appquit on IPad
        m_button.Visible = !Misaria.MobileHelper.IsIOS;
    }
    
    public override void EditorFunctions()
    {

        // empty
    }

    
public override void OnClick()
{


    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Close();
    
        MonoSingleton<RyDialogManager>.Instance.GenericQuestion.dgOnYes =
            new Popup_GenericQuestion_Logic.DlgOnBtn(m_Button_Yes_ButtonReleased);

        MonoSingleton<RyDialogManager>.Instance.GenericQuestion.dgOnNo =
            new Popup_GenericQuestion_Logic.DlgOnBtn(m_Button_No_ButtonReleased);
    
}


void m_Button_No_ButtonReleased()
{
    
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Close();
}

public override void OnRelease()
{
    
    
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.SetQuestionFromLoca(m_LocaKey);
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Open(true);
    
}

void m_Button_Yes_ButtonReleased()
{
    
    Debug.Log("quit now...");
    
    Application.Quit();

}

}




// END OF FILE
