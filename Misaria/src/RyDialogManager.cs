/*
 * Provides the dialog plumbing as a singleton component. It holds a queue of generic messages
 * shown one at a time in a single popup, a bundle of popups that can be closed or centred
 * together, and accessors for the question popup, tooltip, status bar and touch keyboard helper.
 * AwakeSingleton must run before any Show call, because it builds the message queue and the popup
 * bundle. Messages enter through ShowGenericMessage or ShowGenericMessageViaLoca, FetchMessage
 * displays the head of the queue, and the popup's OK and Close buttons pull the next message until
 * the queue is empty. Two static helpers convert between metres and the text shown in measurement
 * fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Misaria;

[ExecuteInEditMode]
public class RyDialogManager : MonoSingleton<RyDialogManager>
{

	public enum EnMainMenuEntry
	{
		File		 	= 10,
		Edit		 	= 20,
		Options 		= 30,
		Help		 	= 100,
	}

	/// <summary>
	/// Selects the unit used by the two conversion helpers; the float side of both conversions is
	/// in metres.
	/// </summary>
	public enum EnMeasuringUnit
	{
		m,
		cm,
		mm,
	}


	#region MessageStack
	/// <summary>
	/// FIFO queue of messages for one popup and its text element. Each entry is either a
	/// localisation key or literal text, and the popup's OK and Close buttons advance through the
	/// queue.
	/// </summary>
	[System.Serializable]
	public class MessageStack
	{
		private class Msg
		{
			public string		str = string.Empty;
			/// <summary>
			/// Chooses whether FetchMessage assigns str to LocaKey (true) or to LocaText (false).
			/// </summary>
			public bool			bLocaId = true;
		}

		private RyGUIpopup						m_Popup;
		private RyGUIstyledElement				m_TextElement;

		private List<Msg>						m_MessageLocaIDs = new List<Msg>();

		public MessageStack(RyGUIpopup popup, RyGUIstyledElement textElement)
		{
			m_Popup = popup;
			m_TextElement = textElement;
		}

		public void AddMessageLocaID(string messageLocaID)
		{
			// Duplicates are checked only against entries still queued, and by string alone, so a
			// literal text equal to a queued key is dropped too. A message already fetched and on
			// screen can be queued again.
			if (m_MessageLocaIDs.Find(x => (x.str == messageLocaID)) != null)
				return;

			// Handlers are attached when the queue goes from empty to one; those still attached
			// while the last fetched message shows are detached first, so they are not stacked.
			if (m_MessageLocaIDs.Count == 0)
			{
				RemoveListeners();
				m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.OK).ButtonReleased += OnButtonReleased;
				m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.Close).ButtonReleased += OnButtonReleased;
			}

			Msg msg = new Msg();
			msg.str = messageLocaID;
			msg.bLocaId = true;
			m_MessageLocaIDs.Add(msg);
		}
		/// <summary>
		/// Works like AddMessageLocaID, except that the entry is later shown as literal text
		/// instead of being looked up as a key.
		/// </summary>
		public void AddMessage(string txt)
		{
			if (m_MessageLocaIDs.Find(x => (x.str == txt)) != null)
				return;

			if (m_MessageLocaIDs.Count == 0)
			{
				RemoveListeners();
				m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.OK).ButtonReleased += OnButtonReleased;
				m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.Close).ButtonReleased += OnButtonReleased;
			}

			Msg msg = new Msg();
			msg.str = txt;
			msg.bLocaId = false;
			m_MessageLocaIDs.Add(msg);
		}

		/// <summary>
		/// Shows the head entry and removes it, so the list only ever holds messages not yet
		/// displayed. On an empty queue it closes the popup instead.
		/// </summary>
		public void FetchMessage()
		{
			if (m_MessageLocaIDs.Count > 0)
			{
                if (MobileHelper.IsIOS)
                {
                }
                else
                {
				if (m_MessageLocaIDs[0].bLocaId)
					m_TextElement.LocaKey = m_MessageLocaIDs[0].str;
				else
					m_TextElement.LocaText = m_MessageLocaIDs[0].str;

				m_Popup.Open();
                }
				
				m_MessageLocaIDs.RemoveAt(0);
			}
			else
			{
				m_Popup.Close();
			}
		}

        private void OnIOSMessageClose(CEvent e)
        {
            FetchMessage();
        }

		/// <summary>
		/// Drops every queued message and detaches the button handlers; the next Add call
		/// reattaches them because the queue is empty again.
		/// </summary>
		public void FlushMessages()
		{
			m_MessageLocaIDs.Clear();
			RemoveListeners();
		}

		private void RemoveListeners()
		{
			m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.OK).ButtonReleased -= OnButtonReleased;
			m_Popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.Close).ButtonReleased -= OnButtonReleased;
		}

		/// <summary>
		/// Runs on either button. Example: after adding A, B and C, FetchMessage shows A; the first
		/// press shows B, the second shows C, and the third finds the queue empty, detaches the
		/// handlers and closes the popup.
		/// </summary>
		public void OnButtonReleased(RyGUIbutton button)
		{
			if (m_MessageLocaIDs.Count > 0)
			{
				FetchMessage();
			}
			else
			{
				RemoveListeners();
				m_Popup.Close();
			}
		}
	}
	#endregion




	#region Fields
	/// <summary>
	/// Built in AwakeSingleton from the two inspector fields below; null until then.
	/// </summary>
	private MessageStack												m_GenericMessageStack;

	public RyGUIpopup													m_popup_GenericMessage;
	public RyGUIstyledElement											m_GenericMessage_Text;

	public Popup_GenericQuestion_Logic									m_GenericQuestion;

	private PopupBundle													m_PopUps;

	public RyGUITooltip													m_Tooltip;
	public StatusBar_Logic												m_StatusBar;

	public TouchScreenKeyboardHelper									m_TouchScreenKeyboardHelper;
	#endregion

	public MessageStack GenericMessageStack
	{
		get { return m_GenericMessageStack; }
	}

	/// <summary>
	/// Replaces anything queued with this single key, shows it at once, then centres the popup. The
	/// screen centre is divided by GUIscaleFactor to get GUI coordinates: a centre of (960, 540)
	/// with scale 2 gives (480, 270).
	/// </summary>
	public void ShowGenericMessageViaLoca(string locaID, bool centeredToCanvas = true)
	{
		GenericMessageStack.FlushMessages();
		GenericMessageStack.AddMessageLocaID(locaID);
		GenericMessageStack.FetchMessage();

		m_popup_GenericMessage.Center = MonoSingleton<RyGUImanager>.Instance.ScreenRect.center / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor;
	}
	/// <summary>
	/// Same sequence as ShowGenericMessageViaLoca, but for literal text.
	/// </summary>
	public void ShowGenericMessage(string txt, bool centeredToCanvas = true)
	{
		GenericMessageStack.FlushMessages();
		GenericMessageStack.AddMessage(txt);
		GenericMessageStack.FetchMessage();

		m_popup_GenericMessage.Center = MonoSingleton<RyGUImanager>.Instance.ScreenRect.center / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor;
	}

	public Popup_GenericQuestion_Logic GenericQuestion
	{
		get { return m_GenericQuestion; }
	}

	public PopupBundle PopUps
	{
		get { return m_PopUps; }
	}

	/// <summary>
	/// Closes the bundled popups first and then clears GUI focus.
	/// </summary>
	public void CloseAll()
	{
		if (App.DEV_BUILD)
			Debug.Log("Dialogmanager Close All");

		m_PopUps.CloseAll();
		MonoSingleton<RyGUImanager>.Instance.UnFocus();
	}

	public RyGUITooltip ToolTip
	{
		get { return m_Tooltip; }
	}
	public StatusBar_Logic StatusBar
	{
		get { return m_StatusBar; }
	}

	protected override void AwakeSingleton()
	{
		base.AwakeSingleton();

		m_PopUps = new PopupBundle(this);
		m_GenericMessageStack = new MessageStack(m_popup_GenericMessage, m_GenericMessage_Text);
	}

	public void Init()
	{
		
	}

	#region ValueConvert
	/// <summary>
	/// Rounds the metre value to two decimals before scaling, so the result moves in centimetre
	/// steps. Example: 1.234 m becomes 1.23, which is 123 in cm or 1230 in mm. Formatting uses the
	/// localisation manager's culture, so the decimal separator follows it.
	/// </summary>
	public static string ConvertFloatToInputString(EnMeasuringUnit eUnit, float inputValue)
	{
		switch (eUnit)
		{
			case EnMeasuringUnit.m:
				inputValue = (float)System.Math.Round(inputValue, 2);
				break;
			case EnMeasuringUnit.cm:
				inputValue = (float)(System.Math.Round(inputValue, 2) * 100);
				break;
			case EnMeasuringUnit.mm:
				inputValue = (float)(System.Math.Round(inputValue, 2) * 1000);
				break;
		}

		return inputValue.ToString(MonoSingleton<RyLocaManager>.Instance.Culture);
	}

	/// <summary>
	/// Parses with the same culture as ConvertFloatToInputString and scales back to metres.
	/// Example: "150" in cm gives 1.5. On a format or overflow error the exception is logged and 0
	/// is returned.
	/// </summary>
	public static float ConvertInputStringToFloat(EnMeasuringUnit eUnit, string input)
	{
		float value = 0f;
		try
		{
			value = System.Convert.ToSingle(input, MonoSingleton<RyLocaManager>.Instance.Culture);
		}
		catch(System.FormatException fe)
		{
			Debug.LogException(fe);
		}
		catch(System.OverflowException oe)
		{
			Debug.LogException(oe);
		}

		switch (eUnit)
		{
			case EnMeasuringUnit.m:
				break;
			case EnMeasuringUnit.cm:
				value /= 100.0f;
				break;
			case EnMeasuringUnit.mm:
				value /= 1000.0f;
				break;
		}

		return value;
	}
	#endregion

	public TouchScreenKeyboardHelper TouchScreenKeyboardHelper
	{
		get { return m_TouchScreenKeyboardHelper; }
	}

	/// <summary>
	/// Group of popups handled together: close all, close all but one, centre, or ask whether any
	/// is open. Each listed popup's Opened event pulls it back to the screen centre when it opens
	/// off screen.
	/// </summary>
	public class PopupBundle
	{
		private RyDialogManager		m_Dmgr;
		private List<RyGUIpopup>	m_PopUpList = new List<RyGUIpopup>();

		public PopupBundle(RyDialogManager dmgr)
		{
			SetPopups();
			InitEventlisteners();
		}

		public List<RyGUIpopup> PopUpList
		{
			get { return m_PopUpList; }
		}

		private void SetPopups()
		{
			m_PopUpList.Clear();
		}

		private void InitEventlisteners()
		{
			for (int i = 0; i < m_PopUpList.Count; i++)
			{
				m_PopUpList[i].Opened += OnPopUp_Opened;
			}
		}
		
		/// <summary>
		/// Moves the popup only when DisplayRect.IsWithin(ScreenRect) is false. Unlike
		/// CenterToScreen, it does not divide by GUIscaleFactor.
		/// </summary>
		private void OnPopUp_Opened(RyGUIpopup popup)
		{
			if (!popup.DisplayRect.IsWithin(MonoSingleton<RyGUImanager>.Instance.ScreenRect))
				popup.Center = MonoSingleton<RyGUImanager>.Instance.ScreenRect.center;
		}

		public void CloseAll()
		{
			for (int i = 0; i < m_PopUpList.Count; i++)
			{
				m_PopUpList[i].Close();
			}
		}

		/// <summary>
		/// Passing a popup that is not in the list closes every listed popup.
		/// </summary>
		public void CloseOther(RyGUIpopup popup)
		{
			for (int i = 0; i < m_PopUpList.Count; i++)
			{
				if (m_PopUpList[i] == popup)
					continue;

				m_PopUpList[i].Close();
			}
		}

		public void CenterToScreen(RyGUIpopup popup)
		{
			popup.Center = MonoSingleton<RyGUImanager>.Instance.ScreenRect.center / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor;
		}

		/// <summary>
		/// Stops at the first open popup; an empty list yields false.
		/// </summary>
		public bool ArePopupsOpen()
		{
			for (int i = 0; i < m_PopUpList.Count; i++)
			{
				if (m_PopUpList[i].IsOpen)
					return true;
			}

			return false;
		}
	}
}
