/*
 * Wraps one styled GUI element as a status bar, taking it from the same GameObject when
 * unassigned; setting a text also shows it.
 */
using UnityEngine;

using Misaria;

[ExecuteInEditMode]
public class StatusBar_Logic : MonoBehaviour {
	
	public RyGUIstyledElement	m_GuiElement	= null;

	public void Awake()
	{
		if(null == m_GuiElement)
		{
			m_GuiElement	= GetComponent<RyGUIstyledElement>();
		}
	}

	public void Hide()
	{
		m_GuiElement.Hide();
	}
	public void Show()
	{
		m_GuiElement.Show();
	}

	public void SetStatusText(string text)
	{
		m_GuiElement.LocaText	= text;
		m_GuiElement.Show();
	}
}
