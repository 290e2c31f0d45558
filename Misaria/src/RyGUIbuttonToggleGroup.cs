/*
 * Makes a list of RyGUIbuttons act as a toggle group, where pressing one button turns the others
 * off. Start subscribes each listed button to its click or release event, whichever
 * ToggleOtherOnClick chooses, and then forces the start button on. With KeepOneButtonToggled the
 * pressed button is forced on, radio-style.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class RyGUIbuttonToggleGroup : MonoBehaviour {

	/// <summary>
	/// Read only in SetupEventListener, so changing it after Start does not re-route subscriptions
	/// that already exist.
	/// </summary>
	[SerializeField]
	private bool m_ToggleOtherOnClick = false;


	[SerializeField]
	protected bool m_KeepOneButtonToggled = true;
	
	/// <summary>
	/// With -1, or any index outside the list, Start leaves every button as it is.
	/// </summary>
	[SerializeField]
	protected int m_StartButtonIndex = -1;
	
	[SerializeField]
	protected List< RyGUIbutton > m_RyGUIbuttonList = new List<RyGUIbutton>();
	
	
	public bool KeepOneButtonToggled { get { return m_KeepOneButtonToggled; } set { m_KeepOneButtonToggled = value; } }

	public bool ToggleOtherOnClick { get { return m_ToggleOtherOnClick; } set { m_ToggleOtherOnClick = value; } }

	public int StartButtonIndex { get { return m_StartButtonIndex; } set { m_StartButtonIndex = value; } }

	public List< RyGUIbutton > RyGUIbuttonList { get { return m_RyGUIbuttonList; } set { m_RyGUIbuttonList = value; } }




	public virtual void Start ()
	{
		SetupEventListener();
		
		SetStartButtonActive();
	}




	protected virtual void SetupEventListener()
	{
		
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (m_ToggleOtherOnClick) {
				m_RyGUIbuttonList[i].ButtonClicked += ExecToggleLogic; // branch onClicked or onReleased
			} else { 
				m_RyGUIbuttonList[i].ButtonReleased += ExecToggleLogic; // branch onClicked or onReleased
			}
		}
	}
	
	/// <summary>
	/// Only adds the button to the list; a button added after Start is not subscribed to
	/// ExecToggleLogic. Null and duplicate buttons are ignored.
	/// </summary>
	public virtual void AddButton(RyGUIbutton button)
	{
		if (button != null)	{
			if (!m_RyGUIbuttonList.Contains(button) ) {
				m_RyGUIbuttonList.Add(button);
			}
		}
	}




	protected virtual void ExecToggleLogic (RyGUIbutton button)
	{
		if (m_KeepOneButtonToggled) {
			SetActiveButton(button);
			return;
		}
		// Without KeepOneButtonToggled, the pressed button keeps whatever state it gave itself, so
		// the group can end up with no button toggled.
		ToggleOffAllOtherButtons(button);
	}


	public virtual void ToggleOffAllOtherButtons (RyGUIbutton button)
	{
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (m_RyGUIbuttonList[i] == button) { continue; } // keep this button state
			m_RyGUIbuttonList[i].ToggleState = false;
		}		
	}


	public virtual void SetActiveButton (RyGUIbutton button)
	{
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (m_RyGUIbuttonList[i] == button) {
				m_RyGUIbuttonList[i].ToggleState = true;
			} else {
				m_RyGUIbuttonList[i].ToggleState = false;
			}
		}		
	}
	
	/// <summary>
	/// An index outside the list turns every button off.
	/// </summary>
	public virtual void SetActiveButton (int index)
	{
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (i == index) {
				m_RyGUIbuttonList[i].ToggleState = true;
			} else {
				m_RyGUIbuttonList[i].ToggleState = false;
			}
		}		
	}



	protected virtual void SetStartButtonActive ()
	{
		if (m_StartButtonIndex >= 0 && m_StartButtonIndex < m_RyGUIbuttonList.Count ) {
			// Uses the override path, so the start state is set through OverrideToggleState rather
			// than the ToggleState setter.
			OverrideActiveButton(m_StartButtonIndex);
		}
	}

	// this one ignores ext. button state
	public virtual void OverrideActiveButton (RyGUIbutton button)
	{
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (m_RyGUIbuttonList[i] == button) {
				m_RyGUIbuttonList[i].OverrideToggleState(true);
			} else {
				m_RyGUIbuttonList[i].OverrideToggleState(false);
			}
		}		
	}
	
	public virtual void OverrideActiveButton (int index)
	{
		for (int i=0; i<m_RyGUIbuttonList.Count; i++)
		{
			if (i == index) {
				m_RyGUIbuttonList[i].OverrideToggleState(true);
			} else {
				m_RyGUIbuttonList[i].OverrideToggleState(false);
			}
		}		
	}
}
