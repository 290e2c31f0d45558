/*
 * Abstract ScriptableObject base for button behaviour: a subclass is bound to one RyGUIbutton
 * through SetButton and overrides whichever of the empty hooks it needs, covering start, update,
 * left and right clicks, hover, toggle and double click. The Enabled flag is only stored here, and
 * nothing in this class checks it.
 */
using UnityEngine;

[System.Serializable, InspectorName("Abstract Button Functionality"), InspectorTooltip("Implement an own class")]
public abstract class RyGUIbuttonLogic : ScriptableObject {

	public RyGUIbutton m_button;
	protected bool m_enabled = true;
	
	protected RyGUIbuttonLogic() {
		
	}

	public bool Enabled {
		get { return m_enabled; }
		set { m_enabled = value; }
	}
	
	public virtual void SetButton(RyGUIbutton button) {
		this.m_button = button;
	}
	
	public virtual void OnStart() {}
	public virtual void OnUpdate() {}
	public virtual void OnClick() {}
	public virtual void OnRelease() {}
	
	public virtual void OnRMBClick () {}
	public virtual void OnRMBRelease () {}
	
	public virtual void OnOver() {}
	public virtual void OnOut() {}
	
	public virtual void OnToggleChange() {}
	public virtual void OnDoubleClick() {}
	
	public virtual void EditorFunctions() {}
}
