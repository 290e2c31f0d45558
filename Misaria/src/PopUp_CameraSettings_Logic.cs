/*
 * Popup that binds camera options to the default camera: a sensitivity slider, collision and
 * on-foot toggles, and a reset button. Init sets each control from the camera's current values,
 * decides which controls are enabled in VR or walking mode, and subscribes the handlers that write
 * back to the camera. After Init, Update keeps the slider in step with the camera.
 */
using UnityEngine;
using System;

public class Popup_CameraSettings_Logic : Popup_Logic {
	public RyGUIslider					m_CameraSensibility_Slider;

	public RyGUIbutton					m_ObjectCollision_ToggleButton;

	public RyGUIbutton					m_OnFoot_ToggleButton;

	public RyGUIbutton					m_ResetCamera_Button;

	// Use this for initialization

	public override void Init()
	{
		m_ObjectCollision_ToggleButton.ButtonToggleChanged += new RyGUIbutton.ButtonEventHandle(On_ObjectCollision_ToggleButton_ButtonToggleChanged);
		m_ObjectCollision_ToggleButton.OverrideToggleState( App.Instance.DefaultCamera.EnableCollision );
        // Collision can only be changed outside on-foot (EGO) mode and outside VR.
        m_ObjectCollision_ToggleButton.Enabled = App.Instance.DefaultCamera.Bhv != UserCamera.EnBhv.EGO && !App.Instance.IsVRModeActive;

		m_OnFoot_ToggleButton.ButtonToggleChanged += new RyGUIbutton.ButtonEventHandle(On_OnFoot_ToggleButton_ButtonToggleChanged);
		m_OnFoot_ToggleButton.OverrideToggleState( App.Instance.DefaultCamera.Bhv == UserCamera.EnBhv.EGO );
        m_OnFoot_ToggleButton.Enabled = !App.Instance.IsVRModeActive;

		// The slider's range and starting value come from the camera's own minimum, maximum and
		// current sensitivity.
		m_CameraSensibility_Slider.CreateValueSet( App.Instance.DefaultCamera.SensibilityMin, App.Instance.DefaultCamera.SensibilityMax, App.Instance.DefaultCamera.Sensibility );
		m_CameraSensibility_Slider.ControledValueSet.OverrideCurrentValue( App.Instance.DefaultCamera.Sensibility );
		m_CameraSensibility_Slider.Enabled = !App.Instance.IsVRModeActive;
		m_CameraSensibility_Slider.ControledValueSet.ValueChanged += new ValueSet.ValuesChangedHandle(On_CameraSensibility_Slider_ValueChanged);

		m_ResetCamera_Button.ButtonClicked += new RyGUIbutton.ButtonEventHandle( On_ResetCamera_Button_ButtonClicked );

		m_IsInitialized = true;
	}

    public void Update()
    {
        if (m_IsInitialized == true)
        {
            // Pushed every frame so that sensitivity changes made elsewhere show on the slider.
            m_CameraSensibility_Slider.ControledValueSet.OverrideCurrentValue(App.Instance.DefaultCamera.Sensibility);
        }
    }

	void On_CameraSensibility_Slider_ValueChanged(ValueSet valueSet,  EventArgs e)
	{
		App.Instance.DefaultCamera.Sensibility = valueSet.currentValue;
	}
	
	void On_ObjectCollision_ToggleButton_ButtonToggleChanged(RyGUIbutton button)
	{
		// Flips the camera's flag on each toggle change instead of reading the button's state.
		App.Instance.DefaultCamera.EnableCollision = !App.Instance.DefaultCamera.EnableCollision;
	}

	void On_OnFoot_ToggleButton_ButtonToggleChanged(RyGUIbutton button)
	{
		if (button.ToggleState == true)
		{
			App.Instance.DefaultCamera.Bhv = UserCamera.EnBhv.EGO;
			App.Instance.Controller.SetCameraToStart();
			// Walking forces collision on, and the collision toggle is then locked.
			m_ObjectCollision_ToggleButton.ToggleState = true;
		}
		else
		{
			App.Instance.DefaultCamera.Bhv = UserCamera.EnBhv.MANUAL;
		}

		// Unlocks the collision toggle again when switching back to MANUAL.
		m_ObjectCollision_ToggleButton.Enabled = !button.ToggleState;
	}

	void On_ResetCamera_Button_ButtonClicked(RyGUIbutton button)
	{
		App.Instance.Controller.SetCameraToStart();
	}
}
