/*
 * Lets the player pick a GUI scale factor with a slider in an options popup, and passes it to
 * RyGUImanager only when the Apply button is released. Start builds the slider's value set from
 * the manager's minimum and maximum, then subscribes to the slider, button and popup events. Each
 * time the popup opens, the range, the current value and the percentage labels are read again from
 * the manager. Slider moves are snapped to the manager's step width and shown live in the header.
 */
using UnityEngine;

using Misaria;

[System.Serializable]
public class GUIscaleOptionsLogic : MonoBehaviour {

	public RyGUIpopup m_PopupOptions;
	public RyGUIelement m_GroupGUIscale;
	public RyGUIslider m_Slider;
	public RyGUIbutton m_Button_Apply;
	public RyGUIstyledElement m_TXT_Header;
	public RyGUIstyledElement m_TXT_ScaleMax;
	public RyGUIstyledElement m_TXT_ScaleMin;

	
	
	public void Start()
	{
		// sanity
		if (m_GroupGUIscale == null || m_Slider == null || m_Button_Apply == null || m_PopupOptions == null || m_TXT_ScaleMax == null || m_TXT_ScaleMin == null) { return; }
		
		// Created first, since the next two lines use ControledValueSet.
		m_Slider.CreateValueSet(RyGUImanager.Instance.GUIscaleFactorMin, RyGUImanager.Instance.GUIscaleFactorMax);
		m_Slider.ControledValueSet.currentValue = RyGUImanager.Instance.GUIscaleFactor;
		m_Slider.ControledValueSet.ValueChanged += OnControledValueSet_ValueChanged;
		
		m_Button_Apply.ButtonReleased += OnButton_Apply_ButtonReleased;
		
		m_PopupOptions.Opened += OnPopupOptions_Opened;
	}





	#region callbacks

	void OnPopupOptions_Opened (RyGUIpopup popup)
	{
		// With no range to pick from, the group is disabled and the header shows the disabled text
		// instead of a percentage.
		bool enableSlider = ! Mathf.Approximately( RyGUImanager.Instance.GUIscaleFactorMin, RyGUImanager.Instance.GUIscaleFactorMax);
		
		m_GroupGUIscale.SetEnableState(enableSlider);
		
		m_Slider.ControledValueSet.minValue = RyGUImanager.Instance.GUIscaleFactorMin;
		m_Slider.ControledValueSet.maxValue = RyGUImanager.Instance.GUIscaleFactorMax;
		m_Slider.ControledValueSet.currentValue = RyGUImanager.Instance.GUIscaleFactor;
		
		
		string head = string.Empty;
		if (enableSlider) {
			// The factor is shown as a truncated percentage, so 1.25 becomes 125 %.
			head = RyLocaManager.Instance.GetLocaText("TXID_TXT_GUIZOOM",true)+ "  " + ((int)(RyGUImanager.Instance.GUIscaleFactor * 100)).ToString() +" %";
		} else {
			head = RyLocaManager.Instance.GetLocaText("TXID_TXT_GUIZOOMDISABLED",true);
		}
		m_TXT_Header.LocaText =  head;
		
		m_TXT_ScaleMin.LocaText = ((int)(RyGUImanager.Instance.GUIscaleFactorMin * 100)).ToString() +" %";
		m_TXT_ScaleMax.LocaText = ((int)(RyGUImanager.Instance.GUIscaleFactorMax * 100)).ToString() +" %";
	}
	
	
	void OnButton_Apply_ButtonReleased (RyGUIbutton button)
	{
		float f = m_Slider.ControledValueSet.currentValue;
		
		RyGUImanager.Instance.SetGUIscaleFactor(f);
	}


	void OnControledValueSet_ValueChanged (ValueSet valueSet, System.EventArgs e)
	{
		// Rounds to the nearest step: with step 0.25, the value 1.3 leaves 0.05 and snaps down to
		// 1.25, while 1.4 leaves 0.15 and snaps up to 1.5.
		float remain = valueSet.currentValue % RyGUImanager.Instance.GUIscaleFactorStepwidth;
		
		float snapped = valueSet.currentValue;
		
		if (remain < RyGUImanager.Instance.GUIscaleFactorStepwidth / 2f)
			snapped -= remain;
		else 
			snapped += RyGUImanager.Instance.GUIscaleFactorStepwidth - remain;
		
		m_TXT_Header.LocaText = RyLocaManager.Instance.GetLocaText("TXID_TXT_GUIZOOM",true) + "  " + ((int)(snapped * 100)).ToString() +" %";
		
		valueSet.OverrideCurrentValue( snapped );
	}
	#endregion
}
