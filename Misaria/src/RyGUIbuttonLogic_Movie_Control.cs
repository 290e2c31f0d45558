using System;



using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[InspectorName("Movie Control")]
[InspectorTooltip("Enables full Movie Control")]
public class RyGUIbuttonLogic_Movie_Control : RyGUIbuttonLogic
{

    //movie element
    public RyGUImovie m_MovieElement;

    public RyGUImovie.MovieControl m_MovieState;


    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_Movie_Control()
	{
        


	}
    
    
    public override void EditorFunctions()
    {
       
            
    }

public override void OnRelease()
{
    
    
    m_MovieElement.SetMovieState(m_MovieState);
    
}
	
}




// END OF FILE
