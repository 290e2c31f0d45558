using System;



#if UNITY_EDITOR
using UnityEditor;
using Misaria;
#endif
[System.Serializable]
[UnityEngine.HideInInspector]
[InspectorTooltip("Holds aData Object type System.Object")]
[InspectorName("Buttonlogic Data Object")]
public class RyGUIbuttonLogic_DataObject : RyGUIbuttonLogic
{
    
    public object m_Data;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public RyGUIbuttonLogic_DataObject()
    {



    }

}




// END OF FILE
