/*
 * Settings popup that binds its sliders and buttons to app-wide settings once Init has run. Init
 * sets each slider's range and start value from the current setting, subscribes every handler and
 * marks the popup initialized. Graphic quality is applied as soon as its slider settles on a new
 * whole level. The GUI scale slider only snaps to the scale step and waits for the apply button,
 * and SetGUIscaleable keeps that button's label and enabled state in line with whether the slider
 * differs from the active factor.
 */
using UnityEngine;

using Misaria;

public class Popup_Settings_Logic : Popup_Logic
{
	public RyGUIslider				m_GraphicQuality_Slider		= null;

	public RyGUIstyledElement		m_GUIscale_Label			= null;
	public RyGUIstyledElement		m_GUIscale_Label_ScaleMin	= null;
	public RyGUIstyledElement		m_GUIscale_Label_ScaleMax	= null;
	public RyGUIslider				m_GUIscale_Slider			= null;
	public RyGUIbutton				m_GUIscale_ButtonApply		= null;

	public RyGUIbutton				m_ShowLogo_Button			= null;
	
	public RyGUIbutton				m_SetWindowMode_Button		= null;

	public RyGUIbutton				m_AssociatePlayFiles_Button	= null;

	public override void Init()
	{
		base.Init();

		// The 0 to 5 range matches the clamp in GraphicQuality_Slider_ValueChanged, and the slider
		// starts on the active quality level.
		m_GraphicQuality_Slider.CreateValueSet(0, 5, QualitySettings.GetQualityLevel());
		m_GraphicQuality_Slider.ControledValueSet.setStartToCurrent(false);
		m_GraphicQuality_Slider.ControledValueSet.ValueChanged			+= GraphicQuality_Slider_ValueChanged;

		m_GUIscale_Slider.CreateValueSet(RyGUImanager.Instance.GUIscaleFactorMin, RyGUImanager.Instance.GUIscaleFactorMax, RyGUImanager.Instance.GUIscaleFactor);
		m_GUIscale_Slider.ControledValueSet.setStartToCurrent(false);
		m_GUIscale_Slider.ControledValueSet.ValueChanged								+= OnGUIscale_ValueChanged;
		m_GUIscale_ButtonApply.ButtonClicked											+= OnGUIscale_ButtonApplyClicked;

		// Bounds are shown as truncated whole percentages, e.g. a minimum factor of 0.75 gives 75
		// %.
		m_GUIscale_Label_ScaleMin.LocaText		= ((int)(RyGUImanager.Instance.GUIscaleFactorMin * 100)).ToString() + " %";
		m_GUIscale_Label_ScaleMax.LocaText		= ((int)(RyGUImanager.Instance.GUIscaleFactorMax * 100)).ToString() + " %";
		// The slider starts on the active factor, so the apply button starts disabled and its
		// label shows the current scale.
		SetGUIscaleable(false);

		m_ShowLogo_Button.ButtonClicked													+= OnShowLogo_ButtonClicked;
		m_ShowLogo_Button.OverrideToggleState(App.Instance.GuiFrame.ShowLogo);

		m_SetWindowMode_Button.ButtonClicked											+= OnSetWindowModeButton_Clicked;
		m_AssociatePlayFiles_Button.ButtonClicked										+= OnAssociatePlayFiles_ButtonClicked;

		m_IsInitialized	= true;

		Debug.Log("- Popup_Settings_Logic Initialized - ");
	}
	private void OnGUIscale_ButtonApplyClicked(RyGUIbutton button)
	{
		// Applying makes the active factor equal to the slider value, so the button goes back to
		// its disabled state right after.
		RyGUImanager.Instance.SetGUIscaleFactor(m_GUIscale_Slider.ControledValueSet.currentValue);
		SetGUIscaleable(false);
	}
	private void OnGUIscale_ValueChanged(ValueSet valueSet, System.EventArgs e)
	{
		// Snaps the slider to the nearest multiple of the step width, rounding halves up: with
		// step 0.25, a value of 1.1 leaves 0.1 and drops to 1.0, while 1.2 leaves 0.2 and rises to
		// 1.25.
		float tempStepRemainder			= valueSet.currentValue % RyGUImanager.Instance.GUIscaleFactorStepwidth;
		float tempNewScaleFactor		= valueSet.currentValue;
		
		if(tempStepRemainder < RyGUImanager.Instance.GUIscaleFactorStepwidth / 2)
		{
			tempNewScaleFactor			-= tempStepRemainder;
		}
		else
		{
			tempNewScaleFactor			+= RyGUImanager.Instance.GUIscaleFactorStepwidth - tempStepRemainder;
		}
		
		valueSet.OverrideCurrentValue(tempNewScaleFactor);
		
		// Compares whole percentages rather than raw floats, so 1.25 and 1.2500001 both count as
		// 125 and leave the button disabled.
		SetGUIscaleable((int)(tempNewScaleFactor * 100) != (int)(RyGUImanager.Instance.GUIscaleFactor * 100));
	}
	private void SetGUIscaleable(bool isScaleable)
	{
		if(isScaleable)
		{
			m_GUIscale_ButtonApply.LocaText		= string.Format(RyLocaManager.Instance.GetLocaText("TXID_TXT_SETGUISCALETO", true), ((int)(m_GUIscale_Slider.ControledValueSet.currentValue * 100)).ToString());
		}
		else
		{
			m_GUIscale_ButtonApply.LocaText		= string.Format(RyLocaManager.Instance.GetLocaText("TXID_TXT_GUISCALEIS", true), ((int)(RyGUImanager.Instance.GUIscaleFactor * 100)).ToString());
		}
		m_GUIscale_ButtonApply.Enabled			= isScaleable;
	}

	private void OnShowLogo_ButtonClicked(RyGUIbutton button)
	{
		App.Instance.GuiFrame.ShowLogo			= !App.Instance.GuiFrame.ShowLogo;
		button.ToggleState						= App.Instance.GuiFrame.ShowLogo;
	}
	
	private void OnShowPreview_ButtonClicked(RyGUIbutton button)
	{
		App.Instance.GuiFrame.ShowPreviewImg	= !App.Instance.GuiFrame.ShowPreviewImg;
		button.ToggleState						= App.Instance.GuiFrame.ShowPreviewImg;
	}
	
	private void GraphicQuality_Slider_ValueChanged(ValueSet valueSet, System.EventArgs e)
	{
		// Adding 0.5 before truncating rounds a non-negative slider value to the nearest level:
		// 2.6 becomes 3, 2.4 becomes 2.
		valueSet.OverrideCurrentValue((int)(valueSet.currentValue + 0.5f));
		
		// Only a change of level is applied, so dragging within one level does not reapply
		// quality.
		if(QualitySettings.GetQualityLevel() != (int)valueSet.currentValue)
		{
			int		iQuality	= (int)Mathf.Clamp(valueSet.currentValue, 0, 5);
			App.Instance.SetGfxQuality(iQuality);
			// A manual choice switches off the controller's automatic quality adjustment.
			App.Instance.Controller.AutoAdjustQLevel			= false;
		}
	}
	private void OnSetWindowModeButton_Clicked(RyGUIbutton button)
	{
		bool	bFullScreen			= !Screen.fullScreen;
		Screen.fullScreen			= bFullScreen;
		
		// The label offers the opposite mode of the one just requested; Screen.fullScreen reports
		// the new mode only once the frame has ended.
		m_SetWindowMode_Button.LocaKey	= bFullScreen?"TXID_TXT_WINDOWED":"TXID_TXT_FULLSCREEN";
	}

	private void OnAssociatePlayFiles_ButtonClicked(RyGUIbutton button)
	{
		App.Instance.AssociateFileExtension(".play");
		App.Instance.AssociateFileExtension(".bytes");
	}
}
