/*
 * Implements an IMGUI text field by hand on top of Unity's TextEditor and keeps two strings:
 * m_inputText is the text being edited, and m_text is the committed text. Each DrawGUI syncs focus
 * with GUIUtility.keyboardControl and commits either on Enter or on every pass. DoTextField then
 * feeds m_inputText into the TextEditor, handles mouse and key events and draws. Edits are
 * filtered by InputFilter, cut to MaxLength and checked by the RyTextInputValidation list, and
 * WriteInput copies them into m_text only while they are valid. Events report edits, write
 * attempts, commits, Enter, focus changes and validity changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Misaria;

// ////////////////////////////////////////////////////////////////////////
// ////////////////////////////////////////////////////////////////////////
[System.Serializable, ExecuteInEditMode]
public class RyGUItextInputField : RyGUIstyledElement, IRyGUIcontrol {

	/// <summary>
	/// The values are not consecutive. FilterInput switches only on the named ones and lets any
	/// other value through unfiltered.
	/// </summary>
	public enum EnInputFilter {
		AllButSpecial=0, Decimal=1, WordCharacters=2,
		EMail=5, All=666
	}
	
	public delegate void TextEditedHandle(RyGUItextInputField textField);
	public event TextEditedHandle TextEdited;
	public delegate void TextInputWriteAttemptHandle(RyGUItextInputField textField);
	public event TextInputWriteAttemptHandle TextWriteAttempt;
	public delegate void TextInputChangeHandle(RyGUItextInputField textField);
	public event TextInputChangeHandle TextChanged;
	public delegate void TextInputEnterHandle(RyGUItextInputField textField);
	public event TextInputEnterHandle TextEntered;
	public delegate void TextInputFocusGainedHandle (RyGUItextInputField textField);
	public event TextInputFocusGainedHandle FocusGained;
	public delegate void TextInputFocusLostHandle(RyGUItextInputField textField);
	public event TextInputFocusLostHandle FocusLost;
	
	public delegate void InputTextValidHandle (RyGUItextInputField textField);
	public event InputTextValidHandle InputTextValid;
	public delegate void InputTextInvalidHandle (RyGUItextInputField textField);
	public event InputTextInvalidHandle InputTextInvalid;
	
	[SerializeField] protected EnInputFilter m_InputFilter = EnInputFilter.AllButSpecial;
	
	protected int m_TickWaitFocusLost = 0;
	
	protected bool m_hasFocus;
	protected bool m_Clicked = false;
	protected bool m_SettingFocus;
	
	[SerializeField] protected TextEditor m_TextEditor;
	
	// #########################
	// #########################
	protected bool m_IsDoingSpecialInput = false;
	
	// #########################
	[SerializeField] protected bool m_multiline = false;
	
	/// <summary>
	/// Set when Return commits and cleared on its KeyUp, so a held key commits only once.
	/// </summary>
	protected bool m_enterDown = false;
	
	[SerializeField] protected int m_ControlID = -1;
	/// <summary>
	/// m_text is the committed text, and m_inputText is the editing buffer that WriteInput copies
	/// into it.
	/// </summary>
	[SerializeField] protected string m_text = string.Empty;
	protected string m_inputText = string.Empty;
	
	/// <summary>
	/// A negative value means there is no length limit.
	/// </summary>
	[SerializeField] protected int m_maxLength = -1;
	
	[SerializeField] protected bool m_SelectTextOnFocusGained = true;
	[SerializeField] protected bool m_SelectTextOnEnter = true;
	[SerializeField] protected bool m_writeOnEnter = true;
	[SerializeField] protected bool m_writeOnFocusLost = true;
	
	protected bool m_IsValidInputText = true;
	[SerializeField] protected List<RyTextInputValidation> m_InputValitations = new List<RyTextInputValidation>();
	
	public EnInputFilter InputFilter {
		get { return m_InputFilter; }
		set { m_InputFilter = value; }
	}
	
	public override bool IsControl { get { return true; }}
	
	public virtual bool ControlFocused {
		get { return(RyGUImanager.Instance.FocusedControl==this); }
	}
	
	public int ControlID {
		get { return m_ControlID; }
	}
	
	public bool HasFocus {
		get { return m_hasFocus; }
	}
	
	public TextEditor TextEditor {
		get { return this.m_TextEditor; }
	}
	
	public virtual string Text {
		get { return this.m_text; }
	}
	
	public virtual string InputText {
		get { return this.m_inputText; }
		set {
			// The value is filtered, validated and then committed at once, so invalid text is not
			// committed.
			m_inputText = FilterInput(value);
			ValidateInput(m_inputText);
			WriteInput();
		}
	}
	
	public bool Multiline {
		get { return this.m_multiline; }
		set { this.m_multiline = value; }
	}
	
	public int MaxLength {
		get { return this.m_maxLength; }
		set { this.m_maxLength = value; }
	}
	
	public bool SelectTextOnFocusGained {
		get { return m_SelectTextOnFocusGained; }
		set { m_SelectTextOnFocusGained = value; }
	}
	
	public bool SelectTextOnEnter {
		get { return m_SelectTextOnEnter; }
		set { m_SelectTextOnEnter = value; }
	}
	
	public bool WriteOnEnter {
		get { return m_writeOnEnter; }
		set { m_writeOnEnter = value; }
	}
	
	public bool WriteOnFocusLost {
		get { return m_writeOnFocusLost; }
		set { m_writeOnFocusLost = value; }
	}
	
	/// <summary>
	/// The events fire only when validity flips, not on every validation.
	/// </summary>
	public bool IsValidInputText {
		get { return m_IsValidInputText; }
		protected set {
			if(m_IsValidInputText==value) { return; }
			m_IsValidInputText = value;
			
			if(m_IsValidInputText) {
				if(InputTextValid!=null) { InputTextValid(this); }
				OnInputTextValid();
			} else {
				if(InputTextInvalid!=null) { InputTextInvalid(this); }
				OnInputTextInvalid();
			}
		}
	}
	
	public List<RyTextInputValidation> InputValitations {
		get { return m_InputValitations; }
		protected set { m_InputValitations = value; }
	}
	
	// /////////////////////////////////////////////////////////////////////
	public override void Initialize() {
		base.Initialize();
	}
	
	public override void Start () {
		base.Start ();
		// Editing starts from the committed, serialized text.
		m_inputText = m_text;
	}
	
	public override void Update() {
		base.Update();
		
		// While special input is active, a left click closes the on-screen keyboard.
		if(m_IsDoingSpecialInput && Input.GetMouseButtonDown(0)) {
			RyDialogManager.Instance.TouchScreenKeyboardHelper.CloseKeyboard(true);
		}
	}
	
	public override void OnAwake() {
		base.OnAwake();
	}
	
	// #######################################################################
	protected bool DoingMetroTextField() {
		return false;
	}
	
	/// <summary>
	/// Turns the display rect into screen space. For discrete drawing it walks up the parents to
	/// the first RyGUIscrollView and shifts the rect by that view's position minus its scroll
	/// offset; for example, x 100 with scroll 30 and the view at 50 gives 120. Everything is then
	/// multiplied by the GUI scale factor, so with a factor of 2 that x becomes 240.
	/// </summary>
	public Rect GetAbsDisplayRect() {
		Rect rAbsDispRect = m_displayRect;
		
		if(m_DrawDiscrete) {
			// search for parent scrollview
			RyGUIelement parent = this;
			bool bHasScroll = false;
			while(parent.ParentRyGUIelement!=null) {
				parent = parent.ParentRyGUIelement;		
				if(parent is RyGUIscrollView) { bHasScroll = true; break; }
			}
			if(bHasScroll) {
				Vector2 vAbsDispPos = (rAbsDispRect.GetPosition() - ((RyGUIscrollView)parent).ScrollPosition) + parent.Position;
				rAbsDispRect.x = vAbsDispPos.x;
				rAbsDispRect.y = vAbsDispPos.y;
			}
		}
		
		float fScaleFactor = RyGUImanager.Instance.GUIscaleFactor;
		rAbsDispRect.x *= fScaleFactor;
		rAbsDispRect.y *= fScaleFactor;
		rAbsDispRect.width *= fScaleFactor;
		rAbsDispRect.height *= fScaleFactor;
		return rAbsDispRect;
	}
	
	public override void DrawGUI() {
		if(m_Blocked) {
			// A blocked field only shows its committed text and handles no input.
			if(e.type==EventType.Repaint) {
				Style.Draw(m_displayRect,m_text,false,false,false,false);
			}
			return;
		}
		
		
		m_IsDoingSpecialInput = DoingMetroTextField();
		
		
		if(m_IsDoingSpecialInput) { return; }
		
		// While the touch keyboard helper is locked, neither the control ID nor the focus state is
		// refreshed.
		if(RyDialogManager.Instance.TouchScreenKeyboardHelper==null || !RyDialogManager.Instance.TouchScreenKeyboardHelper.IsLocked) {

			m_ControlID = GUIUtility.GetControlID(m_ID,FocusType.Keyboard);
			
				// Focus follows keyboardControl but is checked only on Layout events, so Focus and
				// UnFocus are not run for every event in the pass.
				if(e.type==EventType.Layout&&m_hasFocus!=(GUIUtility.keyboardControl==m_ControlID)) {
					if(m_hasFocus) {
						UnFocus();
					} else {
						Focus();
					}
				}
		}
		
		
		
		if(m_writeOnEnter) {
			// Key repeat sends further KeyDown events, and m_enterDown blocks them until Return is
			// released.
			if(m_hasFocus && !m_enterDown && e.keyCode==KeyCode.Return && e.type==EventType.KeyDown) {
				WriteInput();
				if(m_SelectTextOnEnter) {
					SelectText();
				}
				if(TextEntered!=null) { TextEntered(this); }
				OnTextEntered();
				
				m_enterDown = true;
			}
			
			if(m_enterDown && e.type == EventType.KeyUp && e.keyCode==KeyCode.Return) {
				m_enterDown = false;
			}
		} else {
			// Without commit-on-Enter, the buffer is committed on every GUI event, provided it
			// last validated as valid.
			WriteInput();
		}
		
		 
		
		// draw base element
		DoTextField();
	}
	
	protected void DoTextField() {
	
		// Get the text editor state object
		m_TextEditor = (TextEditor) GUIUtility.GetStateObject(typeof(TextEditor), m_ControlID);
		
		// A focus request from SetKeyboardFocus takes effect here, on the next pass that reaches
		// this point.
		if(m_SettingFocus) {
			GUIUtility.hotControl = GUIUtility.keyboardControl = m_ControlID;
			m_SettingFocus = false;
		}
		
		// Truncation also happens here, so text set from outside is cut before it reaches the
		// editor; with MaxLength 5, "abcdefg" becomes "abcde".
		if(m_maxLength>=0 && m_inputText.Length>m_maxLength) {
			m_inputText = m_inputText.Substring(0,m_maxLength);
		}
	
		// The editor's content is overwritten from m_inputText on every pass, so m_inputText is
		// the source of truth and edits must be copied back to it.
		m_TextEditor.content.text = m_inputText;
		m_TextEditor.SaveBackup ();
		
		m_TextEditor.position = m_displayRect;
		
		m_TextEditor.style = Style; 
		m_TextEditor.multiline = m_multiline;
		m_TextEditor.controlID = m_ControlID;
		
		m_TextEditor.ClampPos();
		
		bool change = false;
		
		// Handle events
		switch (Event.current.type) {
		case EventType.MouseDown:
			// Only clicks inside the rect take hot and keyboard control. Double and triple clicks
			// select a word or a paragraph when the skin settings allow it.
			if(m_displayRect.Contains(Event.current.mousePosition)) {
				GUIUtility.hotControl = m_ControlID;
				GUIUtility.keyboardControl = m_ControlID;
				m_TextEditor.OnFocus ();
				m_TextEditor.MoveCursorToPosition (Event.current.mousePosition);
				if (Event.current.clickCount == 2 && GUI.skin.settings.doubleClickSelectsWord) {
					m_TextEditor.SelectCurrentWord ();
					m_TextEditor.DblClickSnap (TextEditor.DblClickSnapping.WORDS);
					m_TextEditor.MouseDragSelectsWholeWords (true);
				}
				if (Event.current.clickCount == 3 && GUI.skin.settings.tripleClickSelectsLine) {
					m_TextEditor.SelectCurrentParagraph ();
					m_TextEditor.MouseDragSelectsWholeWords (true);
					m_TextEditor.DblClickSnap (TextEditor.DblClickSnapping.PARAGRAPHS);
				}
				Event.current.Use();
			}
			break;
		case EventType.MouseUp:
			if(GUIUtility.hotControl == m_ControlID) {
				m_TextEditor.MouseDragSelectsWholeWords (false);
				GUIUtility.hotControl = 0;
				Event.current.Use();
			}
			break;
		case EventType.MouseDrag:
			if(GUIUtility.hotControl == m_ControlID) {
		 		// A shift-drag moves the cursor, while a plain drag extends the selection.
		 		if(Event.current.shift) {
					m_TextEditor.MoveCursorToPosition (Event.current.mousePosition);
		 		}
		 		else {
					m_TextEditor.SelectToPosition (Event.current.mousePosition);
		 		}
				Event.current.Use();
			}
			break;
		case EventType.KeyDown:
			// Keys reach the field only while it holds keyboard control.
			if(GUIUtility.keyboardControl != m_ControlID) { return; }
			
			// HandleKeyEvent covers editing and navigation keys; any key it does not handle falls
			// through to character insertion.
			if(m_TextEditor.HandleKeyEvent(Event.current)) {
				Event.current.Use();
				change = true;
				m_inputText = m_TextEditor.content.text;
			} else {
				
				// Tab is left for other handlers, and a newline is refused in single-line mode
				// unless Alt is held.
				if(Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t') { return; }
				
				char c = Event.current.character;
				if(c == '\n' && !m_multiline && !Event.current.alt) {
					return;
				}
	
				Font font;
				font = Style.font;
				// Falls back to the skin font when the style has none. Characters the font lacks
				// are not inserted, except for newline.
				if(!font) {
					font = GUI.skin.font;
				}
				if(font.HasCharacter(c) || c=='\n') {
					m_TextEditor.Insert(c);
					change = true;
				} else if (c == 0) {
					if (Input.compositionString.Length > 0) {
						m_TextEditor.ReplaceSelection ("");
						change = true;
					}
					Event.current.Use();
				}
			}
			break;
		case EventType.Repaint:
			// An unfocused field draws the buffer with its style, while the focused one draws
			// through the editor together with its cursor.
			if(GUIUtility.keyboardControl != m_ControlID) {
				Style.Draw(m_displayRect,new GUIContent(m_inputText),m_ControlID,false);
			} else {
				m_TextEditor.DrawCursor(m_inputText);
			}
			break;
		}
		
		// Edits are filtered, truncated and validated here but not committed; committing is left
		// to WriteInput.
		if(change) {
			GUI.changed = true;
			
			
			m_inputText = FilterInput(m_TextEditor.content.text);
			if(m_maxLength>=0 && m_inputText.Length>m_maxLength) {
				m_inputText = m_inputText.Substring(0,m_maxLength);
			}
			
			Event.current.Use();
			
			
			
			ValidateInput(m_inputText);
			
			if(TextEdited!=null) { TextEdited(this); }
			OnTextEdited();
		}
	}
	
	protected virtual void WriteInput() {
		// TextWriteAttempt fires on every call. m_text changes, and TextChanged fires, only when
		// the buffer differs and last validated as valid.
		if(TextWriteAttempt!=null) { TextWriteAttempt(this); }
		OnTextWriteAttempt();
		if(m_text!=m_inputText && m_IsValidInputText) {
			m_text = m_inputText;
			if(TextChanged!=null) { TextChanged(this); }
			OnTextChanged();
		}
	}	
	
	protected virtual string FilterInput(string input) {
		// Examples: AllButSpecial turns "a<b>#c" into "abc", Decimal keeps only digits, dots and
		// commas so "1,5 kg" becomes "1,5", WordCharacters turns "a b-c" into "abc", and EMail
		// strips only angle brackets.
		switch (this.InputFilter) {
		case EnInputFilter.AllButSpecial:
			return(Regex.Replace(input,"[<>#]",string.Empty));
		case EnInputFilter.Decimal:
			return(Regex.Replace(input,@"[^\d\.\,]",string.Empty));
		case EnInputFilter.WordCharacters:
			return(Regex.Replace(input,@"[\W]",string.Empty));
		case EnInputFilter.EMail:
			return(Regex.Replace(input,"[<>]",string.Empty));
		case EnInputFilter.All:
			return input;
		default:
			return input;
		}
	}
	
	public virtual bool ValidateInput() {
		return(ValidateInput(m_inputText));
	}
	
	protected virtual bool ValidateInput(string text) {
		// The first failing validator ends the check, and an empty list counts as valid.
		for(int i=0; i<m_InputValitations.Count; i++) {
			if(!m_InputValitations[i].Validate(text)) {
				IsValidInputText = false;
				return false;
			}
		}
		IsValidInputText = true;
		return true;
	}
	
	public virtual void SetText(string text) {
		// Sets both strings directly, skipping the filter, validation, MaxLength and all events.
		m_inputText = text;
		m_text = text;
	}
	
	public virtual void SelectText() {
		if(m_TextEditor != null) {
			m_TextEditor.SelectAll();
		}
	}
	
	public virtual void RevertText() {
		// Drops uncommitted edits; the editor picks up the old text on the next DoTextField.
		m_inputText = m_text;
	}
	
	public virtual void ForceWriteInput() {
		WriteInput();
	}
	
	public virtual void ForceEnter() {
		// Does what Return does in DrawGUI, without needing a key event or focus.
		WriteInput();
		if(m_SelectTextOnEnter) {
			SelectText();
		}
		if(TextEntered!=null) { TextEntered(this); }
		OnTextEntered();
	}
	
	public virtual void AddTextInputValidation(RyTextInputValidation textInputValidation) {
		// Each validator is given its field before it is stored.
		textInputValidation.SetTextInputField(this);
		m_InputValitations.Add(textInputValidation);
	}
	
	protected virtual void OnTextEdited() {}
	protected virtual void OnTextWriteAttempt() {}
	protected virtual void OnTextChanged() {}
	protected virtual void OnTextEntered() {}
	
	protected virtual void OnInputTextValid() {}
	protected virtual void OnInputTextInvalid() {}
	
	protected virtual void OnFocusGained() {}
	protected virtual void OnFocusLost() {}
	
	public virtual void SetKeyboardFocus() {
		// The request is only recorded here; DoTextField applies it.
		if(m_Visible && m_bEnabled) {
			m_SettingFocus = true;
		}
	}
	
	public virtual void Focus() {
		if(m_hasFocus) { return; }
		m_hasFocus = true;
		if(m_SelectTextOnFocusGained) {
			SelectText();
		}
		// The selection happens now, but FocusGained and OnFocusGained run after the end of the
		// frame through a coroutine.
		StartCoroutine(WaitExecFocusGained());
	}
	
	private IEnumerator WaitExecFocusGained() {
		yield return new WaitForEndOfFrame();
		if(FocusGained!=null) { FocusGained(this); }
		OnFocusGained();
	}
	
	protected virtual void UnFocus() {
		if(!m_hasFocus) { return; }
		m_hasFocus = false;
		// FocusLost fires before the commit, so its handlers still see the old m_text; OnFocusLost
		// runs after the commit.
		if(FocusLost!=null) { FocusLost(this); }

		if(m_writeOnFocusLost) {
			WriteInput();
		}
		OnFocusLost();
	}
	
	public bool SetInputText(string txt, bool bForce=false) {
		// The text is filtered but neither validated nor committed. The method returns true when
		// the buffer was replaced, and bForce replaces it even when unchanged. A live editor gets
		// the text with the cursor at the end and nothing selected.
		txt = FilterInput(txt);
		if(txt!=m_inputText || bForce) {
			m_inputText = txt;
			// m_TextEditor is assigned only on the first DoTextField call, which then takes the text
			// from m_inputText.
			if(m_TextEditor != null) {
				m_TextEditor.content.text = txt; 
				m_TextEditor.SelectNone();
				m_TextEditor.pos = txt.Length;
				m_TextEditor.selectPos = txt.Length;
			}
			return true;
		}
		return false;
	}
}
