/*
 * Provides GuiTest, the base of the RyGUI tests, and the tests of buttons and their button logics.
 * Each GuiTest sends console output into a log, starts the viewer initialized, and on Dispose
 * restores the console and fails if any "Exception: " text was logged. Elements are built with
 * Make at top-left coordinates in GUI space, y down, and driven by Move, Send, Click and Type,
 * which set Input's mouse state, queue events and advance frames through ViewerHost. The tests
 * attach logics to buttons and check events, style slots, visibility, toggle state, popup
 * placement and tooltips.
 */
using System;
using System.IO;
using Misaria;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The RyGUI framework on the start's scene: each test builds the few elements it needs with
	/// RyGUImanager.Create, as the scene would, and drives them with queued events and Input.
	/// </summary>
	public abstract class GuiTest : IDisposable
	{
		/// <summary>
		/// Kept so Dispose can put the console back after the redirection.
		/// </summary>
		readonly TextWriter m_Out = Console.Out;
		/// <summary>
		/// Holds all console output of the test; Dispose and the debug-logic test read it.
		/// </summary>
		protected readonly StringWriter m_Log = new StringWriter();

		protected GuiTest()
		{
			// Redirected before starting, so output written during start-up is also checked for
			// exceptions.
			Console.SetOut(m_Log);
			ViewerHost.StartInitialized();
		}

		public void Dispose()
		{
			Console.SetOut(m_Out);
			// A logged exception fails the test even when its own asserts passed.
			Assert.DoesNotContain("Exception: ", m_Log.ToString());
		}

		/// <summary>An element laid out top-left at x, y with size w, h (away from the centred open button).</summary>
		protected static T Make<T>(float x, float y, float w, float h, RyGUIelement parent = null) where T : RyGUIelement
		{
			T e = RyGUImanager.Create<T>(typeof(T).Name, parent);
			// TopLeft makes Position the element's top-left corner, so x, y, w, h give its display
			// rect directly.
			e.Alignment = RyGUIelement.EnAlignment.TopLeft;
			e.Size = new Vector2(w, h);
			e.Position = new Vector2(x, y);
			return e;
		}

		/// <summary>A logic in the button's list, as the scene puts it there, with its fields set.</summary>
		protected static T Logic<T>(RyGUIbutton button, Action<T> set = null) where T : RyGUIbuttonLogic
		{
			// The logic joins the button's list; set then fills its fields, and a null set leaves
			// the defaults.
			T logic = button.CreateButtonLogic<T>();
			set?.Invoke(logic);
			return logic;
		}

		/// <summary>Moves the mouse (GUI space, y down) and lets two frames see it.</summary>
		protected static void Move(Vector2 p)
		{
			// Input counts y up from the bottom, GUI space down from the top, so y is flipped: GUI
			// y 110 on a 768-high screen becomes 658.
			Input.mousePosition = new Vector3(p.x, Screen.height - p.y, 0f);
			ViewerHost.Frames(2);
		}

		/// <summary>One input event at the mouse (or at p), then one frame.</summary>
		protected static void Send(EventType type, Vector2? p = null, int button = 0, char c = '\0', KeyCode key = KeyCode.None)
		{
			if (p.HasValue)
				Input.mousePosition = new Vector3(p.Value.x, Screen.height - p.Value.y, 0f);
			// Keeps Input's button state in step with the queued event, so code polling Input and
			// code reading events agree.
			if (type == EventType.MouseDown || type == EventType.MouseUp)
				Input.SetMouseButton(button, type == EventType.MouseDown);
			// Taken back from Input, so with p null the event lands where the mouse was last
			// moved.
			Vector2 m = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			Event.Enqueue(new Event { type = type, mousePosition = m, button = button, character = c, keyCode = key, delta = new Vector2(0f, 3f) });
			ViewerHost.Frames(1);
		}

		protected static void Click(RyGUIelement e, int button = 0)
		{
			// A single press at the centre of the display rect; button 1 raises the right-button
			// events.
			ViewerHost.Press(e.DisplayRect.center, 1, button);
		}

		protected static void Type(string text)
		{
			// One KeyDown event and one frame per character, so a field sees one edit per
			// character.
			foreach (char c in text)
				Send(EventType.KeyDown, null, 0, c);
		}
	}

	public class GuiFrameworkTests : GuiTest
	{
		/// <summary>A button whose drawn style is visible to the test.</summary>
		class ProbeButton : RyGUIbutton
		{
			/// <summary>
			/// The style the button last picked for drawing, so the test can tell which state slot
			/// was used.
			/// </summary>
			public GUIStyle Drawn { get { return m_StyleButton; } }
		}

		[Fact]
		public void ButtonRaisesItsEventsAndItsStyleSlotFollowsTheState()
		{
			ProbeButton b = Make<ProbeButton>(100, 100, 60, 20);
			GUIStyleState[] slots = { b.Style.normal, b.Style.hover, b.Style.active, b.Style.focused, b.Style.onFocused };
			// Each slot gets its own red value, index / 10, so the slot behind the drawn style can
			// be read back by colour.
			for (int i = 0; i < slots.Length; i++)
				slots[i].textColor = new Color(i / 10f, 0f, 0f);
			string ev = "";
			b.ButtonOver += x => ev += "O"; b.ButtonOut += x => ev += "X"; b.ButtonClicked += x => ev += "C";
			b.ButtonReleased += x => ev += "R"; b.ButtonPressed += x => ev += "P"; b.ButtonDoubleClicked += x => ev += "D";
			b.ButtonRMBClicked += x => ev += "c"; b.ButtonRMBReleased += x => ev += "r"; b.ButtonToggleChanged += x => ev += "T";
			// Holds only when the button reports state s and its drawn colour is slot s's, which
			// relies on the state's enum value equalling its index in slots.
			Func<EnElementGUIstate, bool> shows = s => b.ButtonState == s && b.Drawn.normal.textColor == slots[(int)s].textColor;

			Move(new Vector2(120, 110));
			Assert.True(shows(EnElementGUIstate.hover));
			Send(EventType.MouseDown);
			Assert.True(shows(EnElementGUIstate.active));
			ViewerHost.Frames(2);
			Send(EventType.MouseUp);
			Send(EventType.MouseDown);
			Send(EventType.MouseUp);
			Click(b, 1);
			// P repeats while held: one at the press and one for each of the two held frames, then
			// R; the quick second press adds D after C, and the right click gives c and r.
			Assert.Equal("OCPPPRCDPRcr", ev);

			b.IsToggle = true;
			ev = "";
			// Thirty frames pass before this click, and the expected "CPTR" holds no D.
			ViewerHost.Frames(30);
			Click(b);
			Assert.Equal("CPTR", ev);
			Assert.True(shows(EnElementGUIstate.toggled_hover));
			Move(new Vector2(300, 110));
			Assert.True(shows(EnElementGUIstate.toggled));
			// Leaving the button adds X and drops hover from the toggled state.
			Assert.Equal("CPTRX", ev);

			b.Enabled = false;
			Click(b);
			// A disabled button raises no events and keeps its toggle state.
			Assert.True(ev == "CPTRX" && b.ToggleState);
		}

		[Fact]
		public void PopupAndContextMenuOpenAndCloseThroughTheirButtonLogics()
		{
			RyGUIpopup popup = Make<RyGUIpopup>(0, 0, 800, 600);
			RyGUIbutton close = Make<RyGUIbutton>(10, 10, 60, 20, popup);
			// Closed first, so the open logic starts from a closed popup and close, its child, is
			// hidden with it.
			popup.Close();
			int opened = 0, closed = 0;
			popup.Opened += p => opened++;
			popup.Closed += p => closed++;
			RyGUIbutton open = Make<RyGUIbutton>(20, 700, 60, 20);
			Logic<RyGUIbuttonLogic_PopUp_Open>(open, l => { l.m_PopUp = popup; l.m_OpenPlacement = RyGUIpopup.EnOpenPlacement.ScreenCenter; });
			Logic<RyGUIbuttonLogic_PopUp_Close>(close, l => { l.m_PopUp = popup; l.m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnRelease; });

			Click(open);
			Assert.True(popup.IsOpen && popup.Visible && close.Visible);
			// ScreenCenter puts the popup's centre at the middle of the 1024 by 768 screen.
			Assert.Equal(new Vector2(512, 384), popup.Center);
			Click(close);
			Assert.False(popup.IsOpen || popup.Visible || close.Visible);
			Assert.Equal("1 1", opened + " " + closed);

			RyGUIcontextMenu menu = Make<RyGUIcontextMenu>(300, 300, 150, 60);
			RyGUIbutton item = Make<RyGUIbutton>(310, 310, 60, 20, menu);
			menu.Close();
			// A second open logic on the same button, this one on the right click and aimed at the
			// context menu.
			Logic<RyGUIbuttonLogic_PopUp_Open>(open, l => { l.m_PopUp = menu; l.m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnRMBClick; });
			Logic<RyGUIbuttonLogic_CNTX_Close>(item, l => { l.m_CNTXmenu = menu; l.m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnRelease; });
			Click(open, 1);
			Assert.True(menu.IsOpen && item.Visible);
			Assert.Equal("WND_ContextMenu", menu.Style.name);
			// The menu opens at the right-click point, the open button's centre (50, 710), keeping
			// its 150 by 60 size; its item keeps its offset of 10, 10 and lands at (60, 720).
			Assert.Equal(new Rect(50, 710, 150, 60), menu.DisplayRect);
			Assert.Equal(new Vector2(60, 720), item.Position);
			Click(item);
			Assert.False(menu.IsOpen || menu.Visible || item.Visible);
		}

		[Fact]
		public void VisibilityLogicsShowAndHideTheirElements()
		{
			RyGUIstyledElement panel = Make<RyGUIstyledElement>(0, 600, 200, 100);
			RyGUIstyledElement child = Make<RyGUIstyledElement>(0, 600, 20, 20, panel);
			RyGUIstyledElement grandChild = Make<RyGUIstyledElement>(0, 600, 10, 10, child);
			RyGUIbutton b = Make<RyGUIbutton>(300, 100, 60, 20);
			// Hovering hides the panel alone, releasing hides its descendants, and leaving shows
			// everything again.
			Logic<RyGUIbuttonLogicVisibility>(b, l =>
			{
				l.m_Element = panel;
				l.m_visibilityOnOver = RyGUIbuttonLogicVisibility.Visibility.Hide;
				l.m_visibilityOnRelease = RyGUIbuttonLogicVisibility.Visibility.HideDescendants;
				l.m_visibilityOnOut = RyGUIbuttonLogicVisibility.Visibility.FullShow;
			});
			Move(b.DisplayRect.center);
			// Hiding the panel leaves its child's own Visible flag set.
			Assert.True(!panel.Visible && child.Visible);
			Click(b);
			Assert.False(child.Visible || grandChild.Visible);
			Move(new Vector2(300, 200));
			Assert.True(panel.Visible && child.Visible && grandChild.Visible);

			RyGUIbutton sw = Make<RyGUIbutton>(300, 150, 60, 20);
			RyGUIbuttonLogicVisibilitySwitch swLogic = Logic<RyGUIbuttonLogicVisibilitySwitch>(sw, l => { l.m_Element = panel; l.m_visibilityOnRelease = RyGUIbuttonLogicVisibilitySwitch.Visibility.Full; });
			Click(sw);
			// Full switches the panel and everything under it together.
			Assert.False(panel.Visible || child.Visible || grandChild.Visible);
			Click(sw);
			Assert.True(panel.Visible && grandChild.Visible);
			// Children and Descendants switch back and forth while the element itself stays shown.
			swLogic.m_visibilityOnRelease = RyGUIbuttonLogicVisibilitySwitch.Visibility.Children;
			Click(sw);
			// Children switches only the direct child; the grandchild keeps its state.
			Assert.True(panel.Visible && !child.Visible && grandChild.Visible);
			Click(sw);
			Assert.True(child.Visible);
			swLogic.m_visibilityOnRelease = RyGUIbuttonLogicVisibilitySwitch.Visibility.Descendants;
			Click(sw);
			// Descendants switches child and grandchild together.
			Assert.False(child.Visible || grandChild.Visible);
			Click(sw);
			Assert.True(panel.Visible && child.Visible && grandChild.Visible);

			RyGUIbutton toggle = Make<RyGUIbutton>(300, 200, 60, 20);
			toggle.IsToggle = true;
			Logic<RyGUIbuttonLogicVisibilityToggle>(toggle, l => { l.m_Element = panel; l.m_visibilityOnRelease = RyGUIbuttonLogicVisibilityToggle.Visibility.Children; });
			Click(toggle);
			Assert.True(child.Visible);
			Click(toggle);
			// Toggling off hides the children again while the panel and grandchild stay shown.
			Assert.True(!child.Visible && panel.Visible && grandChild.Visible);
		}

		[Fact]
		public void ToggleLogicsToggleGroupAndDepthLogic()
		{
			RyGUIbutton keep = Make<RyGUIbutton>(100, 100, 60, 20);
			RyGUIbutton other = Make<RyGUIbutton>(100, 150, 60, 20);
			RyGUIbutton third = Make<RyGUIbutton>(100, 200, 60, 20);
			foreach (RyGUIbutton b in new[] { keep, other, third })
				b.IsToggle = true;
			// Clicking keep while it is on is expected to leave it on.
			Logic<RyGUIbuttonLogic_ToggleKeep>(keep);
			// Each toggle change of keep sets other to the opposite state.
			Logic<RyGUIbuttonLogic_ToggleOther>(keep, l =>
			{
				l.m_controledButton = other;
				l.m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnToggleChange;
				l.m_toggleState = RyGUIbuttonLogic_ToggleOther.EnToggleState.Toggle_Opposite;
			});
			Logic<RyGUIbuttonLogic_SetGUIDepth>(third, l => { l.m_Element = keep; l.m_newGUIdepth = 50; });
			RyGUIbuttonToggleGroup group = keep.gameObject.AddComponent<RyGUIbuttonToggleGroup>();
			group.AddButton(other);
			group.AddButton(third);
			// The group holds other at index 0 and third at 1, so third is the start button,
			// toggled on after one frame.
			group.StartButtonIndex = 1;
			ViewerHost.Frames(1);
			Assert.True(third.ToggleState);

			Click(keep);
			// Turning keep on turns other off through ToggleOther.
			Assert.True(keep.ToggleState && !other.ToggleState);
			Click(keep);
			Assert.True(keep.ToggleState);
			Click(other);
			// In the group, turning other on turns third off.
			Assert.True(other.ToggleState && !third.ToggleState);

			Assert.Equal(0, keep.RyGUIdepth);
			Click(third);
			Assert.True(third.ToggleState && !other.ToggleState);
			// Third's depth logic gives keep depth 50, and keep is expected to move after third in
			// the manager's element list.
			Assert.Equal(50, keep.RyGUIdepth);
			Assert.True(RyGUImanager.Instance.Elements.IndexOf(keep) > RyGUImanager.Instance.Elements.IndexOf(third));
		}

		[Fact]
		public void LevelMovieTextDebugAndDataLogicsActOnTheirButton()
		{
			RyGUIbutton b = Make<RyGUIbutton>(100, 100, 60, 20);
			Logic<RyGUIbuttonLogicLoadLevel>(b).m_LevelName = "Level2";
			RyGUImovie movie = Make<RyGUImovie>(0, 600, 64, 64);
			movie.Movie = new MovieTexture();
			Logic<RyGUIbuttonLogic_Movie_Control>(b, l => { l.m_MovieElement = movie; l.m_MovieState = RyGUImovie.MovieControl.play; });
			RyGUItextInputField field = Make<RyGUItextInputField>(0, 650, 200, 20);
			Logic<RyGUIbuttonLogic_TextInput_SetText>(b, l => { l.m_TextInput = field; l.m_Text = "preset"; });
			Logic<RyGUIbuttonLogic_Debug>(b);
			Logic<RyGUIbuttonLogic_DataObject>(b).m_Data = 42;
			object data = null;
			// The data logic carries any value; the handler reads it back through
			// GetButtonLogicByType.
			b.ButtonReleased += x => data = x.GetButtonLogicByType<RyGUIbuttonLogic_DataObject>().m_Data;

			Click(b);
			Assert.Equal("Level2", Application.loadedLevelName);
			Assert.Equal(RyGUImovie.MovieControl.play, movie.MovieState);
			Assert.Equal("preset preset", field.Text + " " + field.InputText);
			Assert.Equal(42, data);
			// The debug logic writes one console line per event, caught by m_Log.
			foreach (string e in new[] { "OnOver", "OnClick", "OnRelease" })
				Assert.Contains("Button: RyGUIbutton " + e, m_Log.ToString());
		}

		[Fact]
		public void ToggleFullscreenFollowsTheButtonAndTheScreen()
		{
			RyGUIbutton b = Make<RyGUIbutton>(100, 100, 60, 20);
			b.IsToggle = true;
			Logic<RyGUIbuttonLogicToggleFullscreen>(b);
			Click(b);
			// Turning on goes full screen at the screen's current resolution.
			Assert.True(Screen.fullScreen && Screen.width == Screen.currentResolution.width);
			Click(b);
			Assert.False(Screen.fullScreen);
			// Going full screen from outside the button turns its toggle state on within two
			// frames.
			Screen.SetResolution(800, 600, true);
			ViewerHost.Frames(2);
			Assert.True(b.ToggleState);
		}

		[Fact]
		public void QuitButtonAndAppQuitAskThenQuitOnYesAndCloseOnNo()
		{
			ViewerHost.StartWithScene(new PlaySceneSpec());
			Popup_GenericQuestion_Logic q = RyDialogManager.Instance.GenericQuestion;
			string question = RyLocaManager.Instance.GetLocaText("TXID_MSG_QUITAPPLICATION");
			RyGUIbutton appQuit = Make<RyGUIbutton>(100, 300, 60, 20);
			Logic<RyGUIbuttonLogic_AppQuit>(appQuit).m_LocaKey = "TXID_MSG_QUITAPPLICATION";
			RyGUIbutton quit = (RyGUIbutton)RyGUImanager.Instance.Elements.Find(e => e.name == "Quit");	// the start's tool-bar button

			// Both buttons ask the same localized question; No closes the dialog without quitting.
			foreach (RyGUIbutton b in new[] { appQuit, quit })
			{
				Click(b);
				Assert.True(q.IsOpen && q.m_Message.LocaText == question);
				Click(q.m_Button_No);
				Assert.False(q.IsOpen || q.m_Button_Yes.Visible);
				Assert.False(Engine.QuitRequested);
			}
			// Only Yes on the question sets Engine.QuitRequested.
			Click(quit);
			Click(q.m_Button_Yes);
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void TextInputSetFocusHidesTheButtonAndFocusesTheField()
		{
			RyGUItextInputField field = Make<RyGUItextInputField>(100, 100, 200, 20);
			RyGUIbutton b = Make<RyGUIbutton>(100, 150, 60, 20);
			Logic<RyGUIbuttonLogic_TextInput_SetFocus>(b).m_TextInput = field;
			int gained = 0;
			field.FocusGained += f => gained++;
			Click(b);
			ViewerHost.Frames(2);
			Assert.False(b.Visible);
			// After the click and two more frames the button is hidden and the field has focus, so
			// typed keys go into it.
			Assert.True(gained > 0 && field.HasFocus);
			Type("ok");
			Assert.Equal("ok", field.InputText);
		}

		[Fact]
		public void TooltipLogicsShowTheirTextAfterTheDelayAndKeepItOnScreen()
		{
			ViewerHost.StartWithScene(new PlaySceneSpec());
			RyGUITooltip tip = RyDialogManager.Instance.ToolTip;
			Vector2 over = App.Instance.m_RyGUI_Logic.m_ToolGUI_Logic.m_PopUp_CameraSettings_Logic.m_ControlingButton.DisplayRect.center;
			RyGUIbutton direct = Make<RyGUIbutton>(980, 10, 40, 20);
			Logic<RyGUIbuttonLogic_TooltipDirect>(direct).LocaText = "a direct tooltip";

			Move(over);
			// Counting Move's two frames, the tip is still hidden after 16 frames and shown after
			// 20.
			ViewerHost.Frames(14);
			Assert.False(tip.Visible);
			ViewerHost.Frames(4);
			Assert.True(tip.Visible);
			Assert.Equal(RyLocaManager.Instance.GetLocaText("TXID_GUI_CAM_SETTINGS"), tip.LocaText);
			// Placed 10, 10 right of and below the mouse, and sized by its style to fit its text.
			Assert.Equal(over + new Vector2(10, 10), tip.Position);
			Assert.Equal(tip.Style.CalcSize(new GUIContent(tip.LocaText)), tip.Size);
			Send(EventType.MouseDown);
			// A mouse press hides the tip.
			Assert.False(tip.Visible);
			Send(EventType.MouseUp);

			// Moving away first hides the tip before the direct button is approached.
			Move(new Vector2(900, 300));
			Move(new Vector2(1010, 15));
			ViewerHost.Frames(20);
			Assert.True(tip.Visible && tip.LocaText == "a direct tooltip");
			// Near the right edge the tip is pushed in to keep 10 pixels of margin on the
			// 1024-wide screen, while y stays 15 + 10.
			Assert.Equal(new Vector2(1024 - 10 - tip.Width, 25), tip.Position);
			Move(new Vector2(900, 300));
			Assert.False(tip.Visible);
		}

		[Fact]
		public void PopupSlideInOutSlidesThePopupWithTheToggle()
		{
			RyGUIpopup popup = Make<RyGUIpopup>(0, 0, 200, 100);
			RyGUIbutton b = Make<RyGUIbutton>(300, 100, 60, 20);
			b.IsToggle = true;
			Logic<RyGUIbuttonLogic_Popup_SlideInOut>(b, l =>
			{
				l.m_Popup = popup;
				l.m_ButtonEvent = RyGUIbutton.EnButtonEvent.OnToggleChange;
				l.m_Position_Hidden = new Vector2(-204, 50);
				l.m_Position_Shown = new Vector2(10, 50);
			});
			ViewerHost.Frames(1);
			// After one frame the logic has closed the popup and put it at the hidden position.
			Assert.True(!popup.IsOpen && popup.Position == new Vector2(-204, 50));

			Click(b);
			Assert.True(popup.IsOpen);
			ViewerHost.Frames(20);
			// Mid-slide, x lies between the hidden -204 and the shown 10.
			Assert.InRange(popup.X, -200f, 5f);
			ViewerHost.Frames(30);
			// Thirty more frames end the slide at the shown position.
			Assert.Equal(new Vector2(10, 50), popup.Position);
			Click(b);
			ViewerHost.Frames(50);
			// Toggling off slides it back, then closes and hides it.
			Assert.True(!popup.IsOpen && !popup.Visible && popup.Position == new Vector2(-204, 50));
		}
	}
}
