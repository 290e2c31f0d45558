using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Quit App")]
[InspectorTooltip("Closes the application with a question dialog before.")]
public class RyGUIbuttonLogic_QuitApp : RyGUIbuttonLogic
{

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_QuitApp()
	{
        

		
	}
    

public override void OnRelease()
{
    
    
    string questionText = MonoSingleton<RyLocaManager>.Instance.GetLocaText("TXID_MSG_QUITAPPLICATION", true);
    
    
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Clear();
    
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.SetQuestionText(questionText);

    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.dgOnYes += OnBtnQuitApp;
    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.dgOnNo += MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Close;

    MonoSingleton<RyDialogManager>.Instance.GenericQuestion.Open(false);

}

 public override void EditorFunctions()
 {
     // empty
 }   


    
    
    
    private void OnBtnQuitApp()
    {
        Application.Quit();

    }

	
}




// END OF FILE
