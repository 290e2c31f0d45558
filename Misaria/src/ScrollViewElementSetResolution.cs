/*
 * List entry for one screen resolution: SetupElement stores the owning settings popup and the
 * resolution, then creates a button that fills the entry, takes the GameObject's name, and has its
 * click and release handlers subscribed.
 */
using UnityEngine;

using Misaria;

public class ScrollViewElementSetResolution : RyGUIscrollViewElement
{
	public RyGUIbutton				m_SetResolutionButton;

	public Resolution				m_Resolution;

	public Popup_Settings_Logic		m_Popup_GraphicSettings_Logic;

	public void SetupElement(Popup_Settings_Logic popup_GraphicSettings_Logic, Resolution resolution)
	{
		m_Popup_GraphicSettings_Logic	= popup_GraphicSettings_Logic;
		m_Resolution					= resolution;

		// The button's name and label come from the GameObject's name, not from the resolution
		// value.
		string	name				= gameObject.name;

		m_SetResolutionButton						= RyGUImanager.Create<RyGUIbutton>("button_" + name, this);
		m_SetResolutionButton.LocaText				= name;
		m_SetResolutionButton.CustomStyleName		= "BTN_Default";
		m_SetResolutionButton.FullWidth				= true;
		m_SetResolutionButton.FullHeight			= true;
		m_SetResolutionButton.FullHeightAdjustment	= -2;
		m_SetResolutionButton.ButtonClicked			+= OnSetResolutionButton_Clicked;
		m_SetResolutionButton.ButtonReleased		+= OnSetResolutionButton_ButtonReleased;
	}

	void OnSetResolutionButton_Clicked(RyGUIbutton button)
	{
		Debug.LogWarning("Close Pulldown");
	}

	void OnSetResolutionButton_ButtonReleased(RyGUIbutton button)
	{		
	}

}
