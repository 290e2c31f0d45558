/*
 * Connects the GUI's text fields to the on-screen keyboard on mobile devices. SetTextInput opens a
 * keyboard for a field, picking the layout from its input filter. Update then polls every frame
 * until the keyboard reports done, and CloseKeyboard copies the typed text into the field and
 * clears GUI focus. On other devices SetTextInput returns at once and Update does nothing.
 */
using UnityEngine;
using Misaria;

public class TouchScreenKeyboardHelper : MonoBehaviour
{
	public bool 					m_hideInput = false;

	private TouchScreenKeyboard 	m_Keyboard;
	private RyGUItextInputField		m_CurrentTextInput;

	public TouchScreenKeyboard Keyboard
	{
		get { return m_Keyboard; }
	}

	public RyGUItextInputField CurrentTextInput
	{
		get { return m_CurrentTextInput; }
	}

	public bool IsLocked
	{
		get { return false; }
	}

	// Update is called once per frame
	public void Update()
	{
		if (MobileHelper.IsMobileDevice)
		{
			ProcessTouchScreenKeyboard();
		}
	}

	private void ProcessTouchScreenKeyboard()
	{
		if (m_CurrentTextInput == null || m_Keyboard == null)
			return;

		if (m_Keyboard.done)
		{
			CloseKeyboard(true);
		}
	}

	/// <summary>
	/// Single-line fields finish on Enter and multiline ones do not. Passing null closes any open
	/// keyboard without writing its text back.
	/// </summary>
	public void SetTextInput(RyGUItextInputField textInput, Rect rc = new Rect())
	{
        if (!MobileHelper.IsMobileDevice)
        {
            return;
        }
        
        m_CurrentTextInput = textInput;
		if (m_CurrentTextInput != null)
		{
			TouchScreenKeyboardType kbType = TouchScreenKeyboardType.Default;
			switch (m_CurrentTextInput.InputFilter)
			{
				case RyGUItextInputField.EnInputFilter.Decimal:
					kbType = TouchScreenKeyboardType.NumbersAndPunctuation;
					break;
				case RyGUItextInputField.EnInputFilter.EMail:
					kbType = TouchScreenKeyboardType.EmailAddress;
					break;
			}

			m_Keyboard = TouchScreenKeyboard.Open(m_CurrentTextInput.InputText, kbType, rc, !m_CurrentTextInput.Multiline, m_CurrentTextInput.Multiline);
		}
		else
		{
			CloseKeyboard(false);
		}
	}

	/// <summary>
	/// Does nothing when no keyboard is open. Otherwise it writes the text back only when asked and
	/// not cancelled, then forgets both the keyboard and the field.
	/// </summary>
	public void CloseKeyboard(bool bUpdateText)
	{
		if (m_Keyboard != null)
		{
			if (m_CurrentTextInput != null && bUpdateText && !m_Keyboard.wasCanceled)
			{
				m_CurrentTextInput.InputText = m_Keyboard.text;
			}

			m_Keyboard.active = false;
			m_Keyboard = null;
			m_CurrentTextInput = null;
			RyGUImanager.Instance.UnFocus();
		}
	}
}
