/*
 * Asks a yes/no question and routes the answer to the dgOnYes and dgOnNo delegates. Callers set
 * the text and the delegates, then call Open. On Android this creates a native dialog, on iOS it
 * only sets the open flag, and elsewhere it fills and centers the RyGUI popup. Closing, whether
 * through Close or the popup's Closed event, drops both delegates, so they must be assigned again
 * for every question.
 */
using UnityEngine;

using Misaria;

public class Popup_GenericQuestion_Logic : MonoBehaviour {

	public RyGUIpopup m_Popup;
	public RyGUIbutton m_Button_Yes;
	public RyGUIbutton m_Button_No;
	public RyGUIstyledElement m_Message;


	public delegate void DlgOnBtn();
	public DlgOnBtn dgOnYes;
	public DlgOnBtn dgOnNo;


	private string m_QuestionText = string.Empty;
	
	private bool m_bNativeMsgOpen = false;
	

	public RyGUIpopup Popup{ get { return m_Popup; } }
	
	/// <summary>
	/// On mobile the native-dialog flag is reported instead of the popup's state.
	/// </summary>
	public bool IsOpen 
	{ 
		get  {
			if (MobileHelper.IsIOS || MobileHelper.IsAndroid) {
				return m_bNativeMsgOpen;
			}
			return m_Popup.IsOpen; 
		}
	}
	
	
	public virtual void Start()
	{
		m_Popup.Closed += OnPopup_Closed;
		
		m_Button_Yes.ButtonReleased += OnButtonYes;
		m_Button_No.ButtonReleased += OnButtonNo;
	}
	
	private void OnPopup_Closed (RyGUIpopup popup)
	{
		m_bNativeMsgOpen = false;
		dgOnNo = null;
		dgOnYes = null;
	}




	/// <summary>
	/// Resets the text along with the callbacks and the flag, but leaves the popup itself open or
	/// closed as it is.
	/// </summary>
	public void Clear()
	{
		m_QuestionText = string.Empty;
		dgOnNo = null;
		dgOnYes = null;
		m_bNativeMsgOpen = false;
	}
	
	
	public virtual void SetQuestionText(string text)
	{
		m_QuestionText = text;
	}
	
	public virtual void SetQuestionFromLoca(string locaKey)
	{
		m_QuestionText = RyLocaManager.Instance.GetLocaText(locaKey,true);
	}
	
	public virtual void Open(bool centeredToCanvas = true)
	{
		if (MobileHelper.IsIOS) {
			m_bNativeMsgOpen = true;
		
		} else if (MobileHelper.IsAndroid) {
			m_bNativeMsgOpen = true;
			
			AndroidDialog dialog = AndroidDialog.Create(string.Empty, m_QuestionText, RyLocaManager.Instance.GetLocaText("TXT_Yes",true),RyLocaManager.Instance.GetLocaText("TXT_No",true) );
			dialog.addEventListener("complete", OnAndroidDialogClose);
			dialog.addEventListener("complete", OnAndroidDialogCanceled);
			
		} else {
			m_Message.LocaText = m_QuestionText;
			m_Popup.Open();
			// Set after Open, this places the popup at the screen center in scaled GUI units: a
			// center of (960,540) with factor 2 gives (480,270).
			m_Popup.Center = RyGUImanager.Instance.ScreenRect.center / RyGUImanager.Instance.GUIscaleFactor;
		}
	}
	
	public virtual void Close()
	{
		m_Popup.Close();
		m_bNativeMsgOpen = false;
		dgOnNo = null;
		dgOnYes = null;
	}
	
	private void OnAndroidDialogClose (CEvent e) {
		(e.dispatcher as AndroidDialog).removeEventListener("complete", OnAndroidDialogClose);
		(e.dispatcher as AndroidDialog).removeEventListener("complete", OnAndroidDialogCanceled);
	
		
		// The int in e.data is read as an AndroidDialogResult; a result that is neither YES nor NO
		// calls no delegate but still closes.
		switch ((AndroidDialogResult)(int) e.data) {
			case AndroidDialogResult.YES:
				if (dgOnYes != null) {
					dgOnYes();
				}
		        break;
		    case AndroidDialogResult.NO:
		    	if (dgOnNo != null) {
					dgOnNo();
				}
			break;
		}
		
		Close ();
	}
	
	private void OnAndroidDialogCanceled (CEvent e) {
		(e.dispatcher as AndroidDialog).removeEventListener("complete", OnAndroidDialogClose);
		(e.dispatcher as AndroidDialog).removeEventListener("complete", OnAndroidDialogCanceled);
		if (dgOnNo != null) {
			dgOnNo();
		}
		Close ();
	}




	/// <summary>
	/// The RyGUI buttons only invoke the delegate; the popup stays open until Close is called or it
	/// closes itself.
	/// </summary>
	void OnButtonYes (RyGUIbutton button)
	{
		if (dgOnYes != null) {
			dgOnYes();
		}
	}
	
	void OnButtonNo (RyGUIbutton button)
	{
		if (dgOnNo != null) {
			dgOnNo();
		}
	}
}
