/*
 * Turns IMGUI events into button state, notifications and drawing. On Repaint, DrawGUI recomputes
 * the visual state, copies the matching slot of Style into the normal slot of the m_StyleButton
 * copy, and draws it, or draws through the theme style when one is set. On other events EvalButton
 * runs, but only while enabled, playing and not blocked. It compares focus from RyGUImanager with
 * the hover and down flags and routes presses and releases to the On* handlers. Each handler
 * updates its flags, raises its C# event, forwards to every enabled RyGUIbuttonLogic in
 * m_ButtonLogics, and most then recompute the state.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

using Misaria;

/// <summary>
/// 
/// RyGUIbutton implements a RyGUI button control. Itself, it can't draw anything on screen. 
/// To do so you have to add a second element like a RyGUIbox and attach it to this ryGUIbutton.
/// 
/// 
/// </summary>
[ExecuteInEditMode]
[System.Serializable()]
public class RyGUIbutton : RyGUIstyledElement, IRyGUIcontrol, IRyGUIlocalised, IRyGUIstyled  {
	
	public delegate void ButtonEventHandle( RyGUIbutton button );
	/// <summary>
	/// ForceEvent and RemoveEventlistener switch on these values, one case per handler or event.
	/// </summary>
	public enum  EnButtonEvent {
		OnClick 	= 0,
		OnRelease 	= 1,
		OnOver 		= 2,
		OnOut 		= 3,
		OnToggleChange 	= 4,
		OnRMBClick 	= 5,
		OnRMBRelease	= 6,
		OnDoubleClick	= 7,
		OnPressed = 8
	};

	/// <summary>
	/// The numbers are explicit and not contiguous, so anything that stores a purpose as an int
	/// keeps its meaning only while these values stay unchanged.
	/// </summary>
	public enum EnButtonPurpose {
		Undefined	= 0,
		OK		= 10,
		Yes		= 20,
		Next		= 30,
		Open		= 40,
		In		= 50,
		Cancel		= 110,
		No		= 120,
		Back		= 130,
		Close		= 140,
		Out		= 150,
		Options		= 1000,
		ApplicationQuit	= 5100,
		ScreenMode	= 5200,
		File_Open	= 6040,
		File_Import	= 6050,
		File_Close	= 6140,
		File_Export	= 6150,
		File_Email	= 6500,
		CameraMenu	= 14010,
		GraphicSettings	= 15010
	};

	/// <summary>
	/// Each event is raised by the On* handler of the same name before the button logics are told.
	/// ButtonPressed is the exception: Update raises it on every call while m_isDown is set.
	/// </summary>
	public event ButtonEventHandle ButtonClicked;
	public event ButtonEventHandle ButtonReleased;
	public event ButtonEventHandle ButtonOver;
	public event ButtonEventHandle ButtonOut;
	public event ButtonEventHandle ButtonRMBClicked;
	public event ButtonEventHandle ButtonRMBReleased;
	public event ButtonEventHandle ButtonToggleChanged;
	public event ButtonEventHandle ButtonDoubleClicked;
	public event ButtonEventHandle ButtonPressed;

	//Alpha testing:
	[SerializeField]
	protected bool m_UseAlphaTest;
	/// <summary>
	/// Compared with the hover texture's pixel alpha scaled to 0..255, and the pixel counts as
	/// inside only if it is strictly greater. With a threshold of 128, an alpha of 0.5 gives 127.5
	/// and misses.
	/// </summary>
	[SerializeField]
	protected byte m_AlphaTreshold;
	/// <summary>
	/// Not serialized; EvalButtonState recomputes it, and ProcessButtonStyle reads it to pick the
	/// style slot.
	/// </summary>
	protected Misaria.EnElementGUIstate m_ButtonState;
 	
	//for toggle buttons
	[SerializeField]
	protected bool m_IsToggle;
	/// <summary>
	/// EvalButtonState uses this only when m_IsToggle is set. ToggleState changes it and raises
	/// OnToggleChange, while OverrideToggleState changes it silently.
	/// </summary>
	[SerializeField]
	protected bool m_ButtonToggleOn;

	//if button is clicked or mouse over the button
	public bool m_isHovered;
	/// <summary>
	/// Set by OnClick, and cleared by OnRelease, by Reset, or by EvalButton when focus is lost.
	/// While it is set, the state is active and ButtonPressed fires on each Update.
	/// </summary>
	public bool m_isDown;
	/// <summary>
	/// Tracks the right button separately from m_isDown; it never changes the visual state.
	/// </summary>
	public bool m_isRMBDown;
	
	[SerializeField]
	protected RyGUIbutton.EnButtonPurpose m_ButtonPurpose;
	/// <summary>
	/// Played once through the manager's GUIAudioSource on each OnClick, but only when assigned.
	/// </summary>
	public AudioClip m_ButtonClickSound;

	[SerializeField]
	protected Vector2 m_texScale = new Vector2(1f, 1f);	//for generating alpha testing texture scale
	
	//Set to false if toggle state changes on click, default is true which changes on release
	[SerializeField]
	protected bool m_IsToggledOnRelease = true;
	
	/// <summary>
	/// A copy of Style made in SetGuiStyle; its normal slot is overwritten before every repaint.
	/// </summary>
	[SerializeField]
	protected GUIStyle m_StyleButton;

	/// <summary>
	/// Null entries are removed in StartButtonLogics, and each entry is bound to this button when
	/// added through AddButtonLogic or CreateButtonLogic.
	/// </summary>
	[SerializeField]
	public List<RyGUIbuttonLogic> m_ButtonLogics = new List<RyGUIbuttonLogic>();
 	

#region ...implementation of IRyGUiBaseControl
	
	public override bool Visible{
		get{ return base.Visible; }
		// Hiding calls Reset before base.Visible changes, so a button hidden while pressed or
		// hovered does not come back still active.
		set {
			if(!value){
				Reset();	
			}
			base.Visible = value; 
		}
	}
	
	//Markup Box Dimensions
	public override Rect DisplayRect
	{
		get{ return m_displayRect; }
		set{
			// Returning early on an equal rect skips recomputing the scale; a real change keeps
			// m_texScale in step so the alpha test maps the mouse to the right texel.
			if( m_displayRect == value)
				return;
			m_displayRect = value;
			CalcTextureScale();
			UpdateScreenPosition();
		}
	}
	
	//width of Markup Box
	public override float Width
	{
		get{ return m_displayRect.width; }
		set{
			// Approximately ignores float noise, so a near-equal width causes no recompute.
			if( Mathf.Approximately( m_displayRect.width, value) )
				return;
			m_displayRect.width = value;
			CalcTextureScale();
			UpdateScreenPosition();
		}
	}
	
	//height of Markup Box
	public override float Height
	{
		get{ return m_displayRect.height; }
		set{ 
			if( Mathf.Approximately( m_displayRect.height, value) )
				return;
			m_displayRect.height = value;
			CalcTextureScale();
			UpdateScreenPosition();
		}
	}
	
#endregion

#region ...additional Button functions
	
	//Use Alpha Testing (Pixelperfect  MouseOver & MouseClick detection)
	public bool UseAlphaTest
	{
		get{ return m_UseAlphaTest; }
		set{ m_UseAlphaTest = value; }
	}
	
	//Alpha Treshold
	public byte AlphaTreshold
	{
		get{ return m_AlphaTreshold; }
		set{ 
			if( m_AlphaTreshold == value)
				return;
			m_AlphaTreshold = value;
		}
	}

	public EnElementGUIstate ButtonState
	{
		get{return m_ButtonState;}
	}
		

	public bool IsToggle
	{
		get{ return m_IsToggle; }
		set{ 
			m_IsToggle = value; 
		}
	}

	
	public bool IsToggledOnRelease
	{
		get{ return m_IsToggledOnRelease; }
		set{ m_IsToggledOnRelease = value; }
	}
	
	/// <summary>
	/// OnToggleChange fires only on a real change, and this setter works whether or not m_IsToggle
	/// is set.
	/// </summary>
	public bool ToggleState
	{
		get{ return m_ButtonToggleOn; }
		set{ 
			if( m_ButtonToggleOn == value)
				return;
			m_ButtonToggleOn= value;
			OnToggleChange();
		}
	}
	
	public bool IsDown
	{
		get{ return m_isDown; }
	}


#endregion
#region ...implementation of IRyGUiControl

	public override bool IsControl{
		get{return true;}
	}
	
	/// <summary>
	/// True only when the manager's FocusedControl is this exact instance; hover visuals and all
	/// input handling in EvalButton depend on it.
	/// </summary>
	public virtual bool ControlFocused{
		get{ return MonoSingleton<RyGUImanager>.Instance.FocusedControl == this;}
	}
	
#endregion

	//Sets the Purpose of a GUIButton. 
	//Mainly used by the RyGUIscrGraphicsControl to set the Button to its relevant int value
	//which is used to Identificate the Elements in the PlayerPrefs
	public RyGUIbutton.EnButtonPurpose ButtonPurpose
	{
		get{ return m_ButtonPurpose; }
		set{ 
			if(value == m_ButtonPurpose)
				return;
			m_ButtonPurpose = value; 
		}
	}



	public override void OnAwake ()
	{
	}

	/// <summary>
	/// The state is evaluated before the logics receive OnStart, so they see a valid ButtonState.
	/// </summary>
	public override void Start ()
	{
		base.Start ();

		EvalButtonState();
		StartButtonLogics();
	}
	
	/// <summary>
	/// UpdateButtonLogics calls OnUpdate on every entry, enabled or not.
	/// </summary>
	public override void Update ()
	{
        base.Update();
		
		if(m_isDown && ButtonPressed != null)
			ButtonPressed(this);
		UpdateButtonLogics();
	}

	/// <summary>
	/// Drawing and input share this method: Repaint only draws, and every other event type goes to
	/// EvalButton.
	/// </summary>
	public override void DrawGUI ()
	{
		switch(e.type)
		{
			//EventType.Repaint
			case EventType.Repaint:
			{
                EvalButtonState();

				//draw Toggle Normal state
				ProcessButtonStyle();

				// The theme draws from the state value. The plain path passes all state flags as
				// false, so GUIStyle draws only its normal slot, which ProcessButtonStyle has just
				// set.
				if(m_Themed && m_ThemeStyle != null)
				{
					m_ThemeStyle.Draw(m_displayRect, LocaText, m_StyleButton, ButtonState);
				}
				else
				{
					m_StyleButton.Draw(m_displayRect, LocaText, false, false, false, false);
				}
				break;
			}
			//all other events
			default:
			{
				// Input is ignored in edit mode, so the button only reacts while playing.
				if( m_bEnabled && Application.isPlaying && !m_Blocked )
					EvalButton();
				break;
			}
		}
	}

	/// <summary>
	/// Maps the state to a slot of Style: toggled uses focused and toggled_hover uses onFocused.
	/// For example, hover copies Style.hover into m_StyleButton.normal.
	/// </summary>
	protected void ProcessButtonStyle()
	{
		switch(m_ButtonState){
			case EnElementGUIstate.normal:
			{
				m_StyleButton.normal = Style.normal;
				break;
			}
			case EnElementGUIstate.hover:
			{
				m_StyleButton.normal = Style.hover;
				break;
			}
			case EnElementGUIstate.active:
			{
				m_StyleButton.normal = Style.active;
				break;
			}
			case EnElementGUIstate.toggled:
			{
				m_StyleButton.normal = Style.focused;
				break;
			}
			case EnElementGUIstate.toggled_hover:
			{
				m_StyleButton.normal = Style.onFocused;
				break;
			}
			default:
			{
				m_StyleButton.normal = Style.normal;
				break;
			}
		}
	}
	
	/// <summary>
	/// Priority runs disabled, then down, then hovered-with-focus, then idle. For example, a toggle
	/// that is on, hovered and focused but not pressed yields toggled_hover, while pressing it
	/// yields active.
	/// </summary>
	public void EvalButtonState()
	{
		//if disabled keep NORMAL state and eval TOGGLE
		if( !m_bEnabled )
		{
			m_ButtonState = 
				m_IsToggle && m_ButtonToggleOn ? EnElementGUIstate.toggled : EnElementGUIstate.normal;
			return;
		}
		
		//**********************
		//change state by message
		//**********************
		
		//if button is active override all states
		if(m_isDown)
		{
			m_ButtonState = EnElementGUIstate.active;
		}
		else if(m_MouseOver && ControlFocused)
		{
			//EnElementGUIstate.toggled_hover or EnElementGUIstate.hover
            m_ButtonState = m_IsToggle && m_ButtonToggleOn ? EnElementGUIstate.toggled_hover : EnElementGUIstate.hover;
		}
		else 
		{
			//EnElementGUIstate.normal or toggled if m_IsToggle
			m_ButtonState = m_IsToggle && m_ButtonToggleOn ? EnElementGUIstate.toggled : EnElementGUIstate.normal;
		}
		
	}
	
	/// <summary>
	/// The style name is set after base.Initialize, so it replaces whatever the base sets.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		CustomStyleName = "BTN_Default";
	}
	
	public override void LoadDefaultResources ()
	{
		base.LoadDefaultResources ();
	}

	/// <summary>
	/// Clearing the five backgrounds leaves only what ProcessButtonStyle puts into the normal slot.
	/// </summary>
	public override void SetGuiStyle()
	{
		base.SetGuiStyle();

		m_StyleButton = new GUIStyle(Style);
		
		m_StyleButton.normal.background = null;
		m_StyleButton.hover.background = null;
		m_StyleButton.active.background = null;
		m_StyleButton.focused.background = null;
		m_StyleButton.onFocused.background = null;
	}
	
	/// <summary>
	/// Collects every state lacking a background into one error. Focused and onFocused are required
	/// only for toggle buttons.
	/// </summary>
	public void EvalGUIstyle()
	{
		bool theError = false;
		
		string theMessage = gameObject.name + ": The selected CustomStyle " + Style.name + " has no Textures for the states:\n";

		if(Style.normal.background == null)
		{
			theMessage += "normal, ";
			theError = true;
		}
		
		if(Style.hover.background == null)
		{
			theMessage += "hover, ";
			theError = true;
		}
		
		if(Style.active.background == null)
		{
			theMessage += "active, ";
			theError = true;
		}
		
		if(m_IsToggle && Style.focused.background == null)
		{
			theMessage += "focused, ";
			theError = true;
		}
		
		if(m_IsToggle && Style.onFocused.background == null)
		{
			theMessage += "onFocused";
			theError = true;
		}
		
		if(theError)
			Debug.LogError(theMessage);
	}

	/// <summary>
	/// Losing focus ends hover with OnOut and clears both down flags without release events.
	/// Because of that, the MouseUp check below can release only while the button still has focus.
	/// </summary>
	protected virtual void EvalButton()
	{
		if( !ControlFocused )
		{
			if(m_isHovered)
				OnOut();
			m_isDown = false;
			m_isRMBDown = false;
		}
		else
		{// on focus!

			if(!m_isHovered)
				OnOver();

			switch( e.type )
			{
				case EventType.MouseDown :
				{
					//LMB
					if(e.button == 0 && !m_isDown)
					{
						OnClick();
					}
					else if(e.button == 1 && !m_isRMBDown)
					{
						OnRMBClick();
					}
					break;
				}
			}
		}
		
		if( e.type == EventType.MouseUp )
		{
			if(m_isDown && e.button == 0)
			{
				OnRelease();
			}
			else if(m_isRMBDown && e.button == 1)
			{
				OnRMBRelease();
			}
		}

	}

	/// <summary>
	/// Clears the press and hover flags without raising any events, then recomputes the state.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();
		
		m_isDown = false;
		m_isHovered = false;
		m_MouseOver = false;
		
		EvalButtonState();
	}
	
	/// <summary>
	/// Unlike ToggleState, this raises neither ButtonToggleChanged nor any logic callback.
	/// </summary>
	public virtual void OverrideToggleState(bool toggleState)
	{
		m_ButtonToggleOn = toggleState;
		
		//reevaluate ButtonState
		EvalButtonState();
	}
	
	/// <summary>
	/// A full simulated click: the toggle flips exactly once, in whichever handler
	/// m_IsToggledOnRelease selects, and the click is also reported to the double-click manager.
	/// </summary>
	public void Click()
	{
		OnClick();
		
		OnRelease();
	}

	/// <summary>
	/// Raises only the double-click notifications; no click or release runs.
	/// </summary>
	public void DoubleClick()
	{
		OnDoubleClick();
	}

	
	/// <summary>
	/// This goes through ToggleState, so ButtonToggleChanged and the logics fire.
	/// </summary>
	public void Toggle()
	{
		//Changing the state of the ToggleState  renders   
		//a call of ButtonEvaluation immediately which forces 
		//a ToggleEvent if toggle is enabled.
		ToggleState = !m_ButtonToggleOn;
	}	
	
	//execute this on mouseDown
	protected virtual void OnClick()
	{
		m_isDown = true;
		// The toggle flips before ButtonClicked, so click handlers already see the new ToggleState.
		if(m_IsToggle && !m_IsToggledOnRelease)
			Toggle();
		
		// A missing clip is skipped; only an assigned clip is played.
		if(m_ButtonClickSound)
		{
			MonoSingleton<RyGUImanager>.Instance.GUIAudioSource.PlayOneShot(m_ButtonClickSound);
		}
				
		if(ButtonClicked != null)
			ButtonClicked(this);
		
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnClick();

		EvalButtonState();
		
		//Report to DoubleClick Manager
		MonoSingleton<RyGUImanager>.Instance.DoubleClick.SetButton(this);
	}
	
	//execute this on mouseUp if mouse is over the button
	protected virtual void OnRelease()
	{
		m_isDown = false;
		// The flip happens before ButtonReleased, so release handlers see the new ToggleState.
		if(m_IsToggle && m_IsToggledOnRelease) 
			Toggle();

		if(ButtonReleased != null)
			ButtonReleased(this);
		
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnRelease();

		EvalButtonState();
	}

	/// <summary>
	/// Unlike the left button, the right-button handlers never call EvalButtonState, because
	/// m_isRMBDown does not affect the look.
	/// </summary>
	protected virtual void OnRMBClick()
	{
		m_isRMBDown = true;
		
		if(ButtonRMBClicked != null)
			ButtonRMBClicked(this);
		
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnRMBClick();
		
	}

	protected virtual void OnRMBRelease()
	{
		m_isRMBDown = false;
		
		if(ButtonRMBReleased != null)
			ButtonRMBReleased(this);
		
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnRMBRelease();
	}
	
	protected virtual void OnOver()
	{
		m_isHovered = true;
			
		if(ButtonOver != null)
			ButtonOver(this);

		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnOver();

		EvalButtonState();
	}
	
	/// <summary>
	/// Clearing m_isHovered first lets EvalButton call OnOver again on the next focused event.
	/// </summary>
	protected virtual void OnOut()
	{
		m_isHovered = false;
		if(ButtonOut != null)
			ButtonOut(this);

		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnOut();

		EvalButtonState();
	}
	
	protected virtual void OnToggleChange()
	{
		if(ButtonToggleChanged != null)
			ButtonToggleChanged(this);
		
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnToggleChange();
		
		EvalButtonState();
	}

	protected virtual void OnDoubleClick()
	{
		if(ButtonDoubleClicked != null)
			ButtonDoubleClicked(this);

		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].Enabled)
					m_ButtonLogics[i].OnDoubleClick();
	}

	/// <summary>
	/// Disabled entries are skipped here, but they still receive OnUpdate.
	/// </summary>
	protected virtual void StartButtonLogics()
	{
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
			{
				if(!ButtonLogicExistenceCheck(i))
				{
					i--;
					continue;
				}
				if(!m_ButtonLogics[i].Enabled )
					continue;
				m_ButtonLogics[i].OnStart();
			}
	}

	protected virtual void UpdateButtonLogics()
	{
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				m_ButtonLogics[i].OnUpdate();
	}

	/// <summary>
	/// A null entry is removed and false is returned. The removal shifts the next entry into the
	/// current index, so the calling loop visits that index again.
	/// </summary>
	protected virtual bool ButtonLogicExistenceCheck(int index)
	{
		if(m_ButtonLogics[index] != null)
			return true;
		
		Debug.LogError("----> Missing ButtonLogic: Removed");
		m_ButtonLogics.RemoveAt(index);
		return false;
	}

	/// <summary>
	/// Matches the exact runtime type only, so a subclass of T does not match; the first match is
	/// returned, or null if there is none.
	/// </summary>
	public virtual RyGUIbuttonLogic GetButtonLogicByType(System.Type T)
	{
		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].GetType() == T)
					return m_ButtonLogics[i];
		
		return null;
	}

	public virtual T GetButtonLogicByType<T>() where T : RyGUIbuttonLogic
	{

		if(m_ButtonLogics != null)
			for(int i = 0; i < m_ButtonLogics.Count; i++)
				if(m_ButtonLogics[i].GetType() == typeof(T))
					return (T) m_ButtonLogics[i];
		
		return null;
	}

	/// <summary>
	/// The logic is bound to this button before it is added; duplicates are not checked.
	/// </summary>
	public virtual void AddButtonLogic(RyGUIbuttonLogic logic)
	{
		logic.SetButton(this);
		
		m_ButtonLogics.Add(logic);
	}

	/// <summary>
	/// The logic is created with ScriptableObject.CreateInstance, bound to this button, added to
	/// the list and returned.
	/// </summary>
	public virtual T CreateButtonLogic<T>() where T : RyGUIbuttonLogic
	{
		T tmp = ScriptableObject.CreateInstance<T>();

		tmp.SetButton(this);
		m_ButtonLogics.Add(tmp);

		return tmp;
	}

	/// <summary>
	/// For example, a 200x100 rect with a 100x50 normal background gives a scale of (2,2). Without
	/// a background the previous scale stays.
	/// </summary>
	protected void CalcTextureScale()
	{
		if(Style.normal.background == null)
		{
			return;
		}

		m_texScale.x = m_displayRect.width / Style.normal.background.width;
		m_texScale.y = m_displayRect.height / Style.normal.background.height;
	}

	//Mouse over actions
	protected override bool MouseOverElement ()
	{
		
		// A rect test comes first, and the pixel test runs only when alpha testing is on. It
		// samples the hover background, scaled by sizes taken from the normal background.
		if(!m_displayRect.Contains( e.mousePosition))
			return false;
		
		if(!m_UseAlphaTest)
			return true;
		
		Texture2D theTex = Style.hover.background;
		
		// For example, a rect at (10,20), a scale of (2,2) and the mouse at (110,70) give texel
		// (50,25). With a texture 50 high, the flipped row is 50-1-25=24, because GUI y grows down
		// while GetPixel rows grow up.
		int x = (int)((e.mousePosition.x - m_displayRect.x) / m_texScale.x);					
		int y = (int)((e.mousePosition.y - m_displayRect.y) / m_texScale.y);	
		
		//check AlphaValue
		bool isInside = theTex.GetPixel(x,theTex.height - 1 - y).a * 255 > m_AlphaTreshold;
		
		return isInside; 
	}
#region ...manual control of button from outside
	
	/// <summary>
	/// Forces the event caused by an user interaction.
	/// All callbacks will be called. 
	/// </summary>
	/// <param name="eventType">Event type.</param>
	public virtual void ForceEvent(RyGUIbutton.EnButtonEvent eventType){
		
		// Handlers are called directly, bypassing the focus, enabled and blocked checks. Forcing
		// OnClick without a later OnRelease leaves m_isDown set, so ButtonPressed keeps firing.
		switch(eventType){
		
			case EnButtonEvent.OnClick: {
				OnClick();
				break;
			}
			case EnButtonEvent.OnOut:{
				OnOut();
				break;
			}
			case EnButtonEvent.OnOver:{
				OnOver();
				break;
			}
			case EnButtonEvent.OnRelease:{
				OnRelease();
				break;
			}
			case EnButtonEvent.OnRMBClick:{
				OnRMBClick();
				break;
			}
			case EnButtonEvent.OnRMBRelease:{
				OnRMBRelease();
				break;
			}
			case EnButtonEvent.OnToggleChange:{
				OnToggleChange();
				break;
			}
			case EnButtonEvent.OnDoubleClick:{
				OnDoubleClick();
				break;
			}
			default:{
				Debug.LogWarning("Event " + eventType.ToString() + " not implemented yet!!!");
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Removes all eventlisteners at once.
	/// </summary>
	public virtual void RemoveEventlisteners(){
		
		// Drops every subscriber of all nine events at once; the button logics are untouched.
		ButtonClicked = null;
		ButtonOut = null;
		ButtonOver = null;
		ButtonReleased = null;
		ButtonRMBClicked = null;
		ButtonRMBReleased = null;
		ButtonToggleChanged = null;
		ButtonDoubleClicked = null;
		ButtonPressed = null;
		
	}
	
	/// <summary>
	/// Removes particular eventlistener
	/// </summary>
	/// <param name="eventType">Event type.</param>
	public virtual void RemoveEventlistener(RyGUIbutton.EnButtonEvent eventType){
		
		// Nulls the whole event, so every subscriber is removed, not just one.
		switch(eventType){
		
			case EnButtonEvent.OnClick: {
				ButtonClicked = null;
				break;
			}
			case EnButtonEvent.OnOut:{
				ButtonOut = null;
				break;
			}
			case EnButtonEvent.OnOver:{
				ButtonOver = null;
				break;
			}
			case EnButtonEvent.OnRelease:{
				ButtonReleased = null;
				break;
			}
			case EnButtonEvent.OnRMBClick:{
				ButtonRMBClicked = null;
				break;
			}
			case EnButtonEvent.OnRMBRelease:{
				ButtonRMBReleased = null;
				break;
			}
			case EnButtonEvent.OnToggleChange:{
				ButtonToggleChanged = null;
				break;
			}
			case EnButtonEvent.OnDoubleClick:{
				ButtonDoubleClicked = null;
				break;
			}
			default:{
				Debug.LogWarning("RemoveEventlistener for " + eventType.ToString() + " not implemented yet!!!");
				break;
			}
		}
	}
					
#endregion
}
