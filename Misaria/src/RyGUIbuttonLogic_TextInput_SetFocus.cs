using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Textinput: Set Focus")]
[InspectorTooltip("Sets Focus to Textinput")]
public class RyGUIbuttonLogic_TextInput_SetFocus : RyGUIbuttonLogic
{
    public RyGUItextInputField m_TextInput;
    

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_TextInput_SetFocus()
    {


    }


    public override void EditorFunctions()
    {
        // empty
    }

public override void OnStart()
{
    
    if (m_TextInput != null)
    {
        m_TextInput.FocusGained += OnTextInput_FocusGained;
    }
    
}

private void OnTextInput_FocusGained( RyGUItextInputField textField )
{
    
    m_button.Hide();
}
    

public override void OnRelease()
{
    

    if (m_TextInput != null)
    {
        m_TextInput.SetKeyboardFocus();
    }
    
    m_button.Hide();
    

}
	
}




// END OF FILE
