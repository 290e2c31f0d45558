using UnityEngine;

using Misaria;

/// <summary>
/// Reports a double click only when the same button is set twice within the input's double-click
/// interval.
/// </summary>
public class RyGUIdoubleClickDispatcher {

	private RyGUIbutton m_Button;
	private RyTimer m_Timer = new RyTimer();
	
	
	public RyGUIdoubleClickDispatcher ()
	{
		m_Timer.Interval = RyInput.Instance.DoubleClickIntervall;
		m_Timer.Elapsed += OnTimer_Elapsed;
	}
	

	private void OnTimer_Elapsed ()
	{
		m_Button = null;
	}
	
	/// <summary>
	/// A different button, or the first click after the timer expired (m_Button is null then),
	/// restarts the window. A repeat while the timer still runs fires DoubleClick and clears the
	/// button, so a third click starts a new window.
	/// </summary>
	public void SetButton (RyGUIbutton button)
	{
		if (button != m_Button ) {
			m_Timer.Restart();
			
			m_Button = button;
		} else if (m_Timer.Enabled) {
			m_Button = null;
			button.DoubleClick();
		}
	}
}
