using System;

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Textinput: Set Text")]
[InspectorTooltip("Sets a given Text to the Textinput")]
public class RyGUIbuttonLogic_TextInput_SetText : RyGUIbuttonLogic
{
    public RyGUItextInputField m_TextInput;
    
    public String m_Text = String.Empty;
    

    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_TextInput_SetText()
    {


    }


    public override void EditorFunctions()
    {
        // empty
    }

public override void OnRelease()
    {
        
        
    }
    
 public override void OnClick()
    {
        
        if (m_TextInput != null)
        {
            m_TextInput.SetText(m_Text);
        }
    }
	
}




// END OF FILE
