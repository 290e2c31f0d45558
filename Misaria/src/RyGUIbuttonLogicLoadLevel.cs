using System;
using System.Collections.Generic;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif

[System.Serializable]
[InspectorName("Load Level")]
[InspectorTooltip("Loads a Level on Button Click")]
public class RyGUIbuttonLogicLoadLevel : RyGUIbuttonLogic
{
    
    
    //vars
    
    public string m_LevelName = String.Empty;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogicLoadLevel()
    {
        
        
    }
    

/// <summary>
/// Execute Button OnRelease
/// </summary>
public override void OnRelease()
{

    Application.LoadLevel(m_LevelName);

}

/// <summary>
/// setup Buttonlogic in Editor and show Editor Controlls
/// </summary>
public override void EditorFunctions()
{

    LoadLevelPopUp();

}

protected virtual void LoadLevelPopUp()
{


}




private static string[] ReadNames()
{

    return null;
}

private int getSelectedLevelIndex()
{
    List<string> levelNames = new List<string>(RyGUIbuttonLogicLoadLevel.ReadNames());

    int selectedIndex = levelNames.IndexOf(m_LevelName);
    selectedIndex = (selectedIndex < 0) ? 0 : selectedIndex;

    return selectedIndex;
}

}




// END OF FILE
