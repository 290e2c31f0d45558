using System.Collections.Generic;
using Misaria;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The RyGUI elements, dialogs and tweens, built and driven as in GuiFrameworkTests.</summary>
	public class GuiLogicTests : GuiTest
	{
		static void Enter()
		{
			Send(EventType.KeyDown, null, 0, '\n', KeyCode.Return);
			Send(EventType.KeyUp, null, 0, '\0', KeyCode.Return);
		}

		[Fact]
		public void TextInputTypesFiltersCapsAndCommitsOnEnterWhenValid()
		{
			RyGUItextInputField f = Make<RyGUItextInputField>(100, 100, 200, 20);
			f.MaxLength = 4;
			string entered = null;
			f.TextEntered += x => entered = x.Text;
			Click(f);
			Type("ab<c#de");
			Assert.True(f.InputText == "abcd" && f.Text == "");
			Enter();
			Assert.Equal("abcd abcd", f.Text + " " + entered);

			RyTextInputValidation_MinChars min = ScriptableObject.CreateInstance<RyTextInputValidation_MinChars>();
			min.m_MinChars = 5;
			f.AddTextInputValidation(min);
			f.MaxLength = -1;
			Type("xyz");
			Assert.False(f.IsValidInputText);
			Enter();
			Assert.Equal("abcd", f.Text);
			Type("uvwxy");
			Enter();
			Assert.Equal("uvwxy", f.Text);
		}

		[Fact]
		public void TextInputFiltersAndValidationRules()
		{
			RyGUItextInputField f = Make<RyGUItextInputField>(100, 100, 200, 20);
			string[,] cases = { { "AllButSpecial", "a<#>b", "ab" }, { "Decimal", "1a2,5.x", "12,5." }, { "WordCharacters", "a b-c_1", "abc_1" },
				{ "EMail", "<a@b.de>", "a@b.de" }, { "All", "<#>", "<#>" } };
			for (int i = 0; i < cases.GetLength(0); i++)
			{
				f.InputFilter = (RyGUItextInputField.EnInputFilter)System.Enum.Parse(typeof(RyGUItextInputField.EnInputFilter), cases[i, 0]);
				f.InputText = cases[i, 1];
				Assert.Equal(cases[i, 2], f.Text);
			}

			RyTextInputValidation_MinChars min = ScriptableObject.CreateInstance<RyTextInputValidation_MinChars>();
			min.m_MinChars = 3;
			RyTextInputValidation email = ScriptableObject.CreateInstance<RyTextInputValidation_EMail>();
			RyTextInputValidation nothing = ScriptableObject.CreateInstance<RyTextInputValidation_NoNothing>();
			RyTextInputValidation regex = ScriptableObject.CreateInstance<RyTextInputValidation_Regex>();
			Assert.True(email.Validate("me@host.de") && min.Validate("abc") && nothing.Validate(" ") && regex.Validate("ab"));
			Assert.False(email.Validate("me@host") || min.Validate("ab") || nothing.Validate("") || regex.Validate("a<"));
		}

		[Fact]
		public void SliderDragsItsValueSet()
		{
			RyGUIslider s = Make<RyGUIslider>(100, 100, 200, 20);
			ValueSet v = s.CreateValueSet(0f, 10f, 0f);
			int changes = 0;
			v.ValueChanged += (x, e) => changes++;
			Move(new Vector2(150, 110));
			Send(EventType.MouseDown);
			Assert.Equal(2.5f, v.currentValue);
			Send(EventType.MouseDrag, new Vector2(250, 110));
			Assert.Equal(7.5f, v.currentValue);
			Send(EventType.MouseDrag, new Vector2(400, 110));
			Send(EventType.MouseUp);
			Assert.Equal(10f, v.currentValue);
			Assert.Equal(3, changes);

			s.FlipMinMaxValues = true;
			Send(EventType.MouseDown, new Vector2(150, 110));
			Send(EventType.MouseUp);
			Assert.Equal(7.5f, v.currentValue);
		}

		[Fact]
		public void ScrollViewLaysOutScrollsCullsAndPassesClicksToItsElements()
		{
			RyGUIscrollView sv = Make<RyGUIscrollView>(50, 520, 100, 100);
			sv.ElementSize = new Vector2(80, 40);
			List<RyGUIscrollViewElement> el = new List<RyGUIscrollViewElement>();
			for (int i = 0; i < 5; i++)
				el.Add(sv.CreateElement("E" + i));
			RyGUIbutton b = RyGUImanager.Create<RyGUIbutton>("InList", el[4]);
			b.Size = new Vector2(80, 40);
			int clicks = 0;
			b.ButtonReleased += x => clicks++;
			ViewerHost.Frames(1);
			Assert.True(sv.IsScrollBarVisibleVertical);
			Assert.Equal(new Rect(0, 160, 80, 40), b.DisplayRect);
			Assert.Equal(new[] { true, true, true, false, false }, el.ConvertAll(e => e.Visible).ToArray());

			Move(new Vector2(90, 600));
			Send(EventType.ScrollWheel);
			Send(EventType.ScrollWheel);
			Assert.Equal(new Vector2(0, 100), sv.ScrollPosition);
			Assert.Equal(new[] { false, false, true, true, true }, el.ConvertAll(e => e.Visible).ToArray());
			Send(EventType.MouseDown);
			Send(EventType.MouseUp);
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void DraggableElementMovesWithinItsConstrainerAndDropsOrSnapsBack()
		{
			RyGUIstyledElement area = Make<RyGUIstyledElement>(0, 600, 300, 100);
			RyGUIdraggableElement d = Make<RyGUIdraggableElement>(10, 610, 40, 40);
			d.DragConstrainer = area;
			string ev = "";
			d.DragStart += x => ev += "S"; d.Dragging += x => ev += "d"; d.Drop += x => ev += "D"; d.DragStop += x => ev += "E";
			Move(new Vector2(20, 620));
			Send(EventType.MouseDown);
			Send(EventType.MouseDrag, new Vector2(21, 620));
			Send(EventType.MouseDrag, new Vector2(121, 640));
			Assert.Equal(new Vector2(110, 630), d.Position);
			Send(EventType.MouseDrag, new Vector2(400, 700));
			Assert.Equal(new Vector2(260, 660), d.Position);
			Send(EventType.MouseUp);
			Assert.Equal("SdddDE", ev);

			d.CanDrop = false;
			Move(new Vector2(270, 670));
			Send(EventType.MouseDown);
			Send(EventType.MouseDrag, new Vector2(271, 670));
			Send(EventType.MouseDrag, new Vector2(200, 650));
			Send(EventType.MouseUp);
			Assert.Equal(new Vector2(260, 660), d.Position);
			Assert.Equal("SdddDESddE", ev);
		}

		[Fact]
		public void ElementListProgressBarCustomElementAndWindow3Dview()
		{
			RyGUIstyledElement a = Make<RyGUIstyledElement>(0, 600, 100, 50);
			RyGUIstyledElement aChild = Make<RyGUIstyledElement>(0, 600, 10, 10, a);
			RyGUIstyledElement b = Make<RyGUIstyledElement>(200, 600, 100, 50);
			RyGUIelementList list = new GameObject("List").AddComponent<RyGUIelementList>();
			list.Elements.AddRange(new RyGUIelement[] { a, b });
			list.FullHide();
			Assert.False(a.Visible || aChild.Visible || b.Visible);
			list.ShowChildren();
			Assert.True(aChild.Visible && !a.Visible);
			list.SetEnableState(false);
			Assert.False(a.Enabled || aChild.Enabled || b.Enabled);

			RyGUIcustomElement custom = Make<RyGUIcustomElement>(0, 650, 10, 10);
			custom.MainTexture = new Texture2D(64, 32);
			custom.setDisplayBoxSizeFromMainTexture();
			Assert.Equal(new Vector2(64, 32), custom.Size);
			RyGUIprogressBar bar = Make<RyGUIprogressBar>(100, 650, 200, 20);
			bar.ProgressTexture = new Texture2D(1, 1);
			bar.Progress = 1.5f;
			Assert.Equal(1f, bar.Progress);

			Camera cam = new GameObject("View").AddComponent<Camera>();
			RyGUIwindow3Dview view = Make<RyGUIwindow3Dview>(256, 192, 512, 384);
			view.Camera3Dview = cam;
			Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), cam.rect);
			view.Offset = new Vector2(0, 0);
			Assert.Equal(new Rect(0f, 0.5f, 0.5f, 0.5f), cam.rect);
			view.Visible = false;
			Assert.False(cam.enabled);
			ViewerHost.Frames(2);
		}

		[Fact]
		public void MessageStackShowsQueuedMessagesAndStatusBarShowsText()
		{
			RyDialogManager dm = RyDialogManager.Instance;
			RyGUIpopup popup = dm.m_popup_GenericMessage;
			Assert.False(popup.Visible || dm.GenericQuestion.m_Popup.Visible);
			RyGUIbutton ok = popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.OK), close = popup.GetButtonByPurpose(RyGUIbutton.EnButtonPurpose.Close);
			dm.GenericMessageStack.AddMessage("first");
			dm.GenericMessageStack.AddMessageLocaID("TXT_No");
			dm.GenericMessageStack.AddMessage("first");
			dm.GenericMessageStack.FetchMessage();
			Assert.True(popup.IsOpen && dm.m_GenericMessage_Text.LocaText == "first");
			Click(ok);
			Assert.True(popup.IsOpen && dm.m_GenericMessage_Text.LocaText == RyLocaManager.Instance.GetLocaText("TXT_No"));
			Click(close);
			Assert.False(popup.IsOpen || popup.Visible);

			dm.ShowGenericMessage("only");
			Assert.True(popup.IsOpen && popup.Center == new Vector2(512, 384) && dm.m_GenericMessage_Text.LocaText == "only");
			Click(ok);
			Assert.False(popup.IsOpen);
			// a message added while the last one shows comes with the next press
			dm.GenericMessageStack.AddMessage("second");
			dm.GenericMessageStack.FetchMessage();
			dm.GenericMessageStack.AddMessage("third");
			Click(ok);
			Assert.True(popup.IsOpen && dm.m_GenericMessage_Text.LocaText == "third");
			Click(ok);
			Assert.False(popup.IsOpen);

			dm.StatusBar.SetStatusText("Loading");
			Assert.True(dm.StatusBar.m_GuiElement.Visible && dm.StatusBar.m_GuiElement.LocaText == "Loading");
			dm.StatusBar.Hide();
			Assert.False(dm.StatusBar.m_GuiElement.Visible);
		}

		[Fact]
		public void TweenerRunsEachGuiTweenAtItsTime()
		{
			RyGUIstyledElement e = Make<RyGUIstyledElement>(100, 100, 40, 20);
			RyGUIstyledElement target = Make<RyGUIstyledElement>(300, 200, 10, 10);
			RyTweener t = e.gameObject.AddComponent<RyTweener>();
			T Tween<T>(float start, float duration) where T : RyTween
			{
				T tween = t.CreateTween<T>();
				tween.StartTime = start;
				tween.Duration = duration;
				return tween;
			}
			Tween<RyTween_GUI_Offset>(0f, 0.5f).m_To = new Vector2(20, 30);
			UnityEngine.Object.Destroy(Tween<RyTween_GUI_Offset>(0f, 5f));		// leaves a null entry
			Tween<RyTween_GUI_Size>(0f, 1f).m_To = new Vector2(80, 30);
			Tween<RyTween_GUI_Opacity>(0f, 1f).m_To = 0.25f;
			Tween<RyTween_GUI_Position>(0.6f, 0.4f).m_To = new Vector2(200, 50);
			RyTween_GUI_SetLocaKey loca = Tween<RyTween_GUI_SetLocaKey>(1f, 0f);
			loca.m_Element = e;
			loca.m_LocaKey = "TXT_Yes";
			Tween<RyTween_GUI_ToOtherElementPosition>(1.2f, 0.5f).m_Target = target;
			Tween<RyTween_GUI_Visibility>(1.5f, 0f).m_visibility = RyTween_GUI_Visibility.Visibility.Hide;
			Assert.Equal(1.7f, t.UpdateTotalDuration());
			t.Run();

			Assert.True(ViewerHost.RunUntil(() => t.CurrentTime > 0.25f));
			Assert.InRange(e.Offset.x, 21f, 99f);
			Assert.True(ViewerHost.RunUntil(() => t.CurrentTime > 0.55f));
			Assert.Equal(new Vector2(20, 30), e.Offset);
			Assert.True(ViewerHost.RunUntil(() => t.CurrentTime > 1.05f));
			Assert.Equal(new Vector2(200, 50), e.Position);
			Assert.Equal(new Vector2(80, 30), e.Size);
			Assert.Equal(RyLocaManager.Instance.GetLocaText("TXT_Yes"), e.LocaText);
			Assert.True(e.Visible);
			Assert.True(ViewerHost.RunUntil(() => t.HasFinished));
			Assert.Equal(target.Position, e.Position);
			Assert.Equal(0.25f, e.Opacity);
			Assert.False(e.Visible);
		}

		[Fact]
		public void TweenBackAndForthReachesEachEndAndReversesInTheTimeSpent()
		{
			RyGUIstyledElement e = Make<RyGUIstyledElement>(100, 100, 40, 20);
			RyGUIstyledElement child = Make<RyGUIstyledElement>(100, 100, 10, 10, e);
			RyGUItween_BackAndForth tween = e.gameObject.AddComponent<RyGUItween_BackAndForth>();
			tween.m_TweenTarget = RyGUItween.TweenTarget.Offset;
			tween.m_ValueForth = new Vector2(300, 100);
			tween.m_ValueBack = new Vector2(100, 100);
			tween.m_Duration = 0.5f;
			int finished = 0;
			tween.Finished += x => finished++;
			tween.MoveBackOrForth(true);
			Assert.Equal(101, child.RyGUIdepth);
			Assert.True(ViewerHost.RunUntil(() => finished == 1, 32));
			Assert.Equal(new Vector2(300, 100), child.Position);

			tween.MoveBackOrForth();
			ViewerHost.Frames(15);
			Assert.InRange(e.Offset.x, 101f, 299f);
			tween.MoveBackOrForth();
			Assert.True(ViewerHost.RunUntil(() => finished == 2, 17));
			Assert.Equal(new Vector2(300, 100), e.Offset);
			Assert.Equal(101, child.RyGUIdepth);
		}

		/// <summary>The start's tool bar, shown once a scene is loaded.</summary>
		static ToolGUI_Logic ToolBar()
		{
			ViewerHost.StartWithScene(new PlaySceneSpec());
			return App.Instance.m_RyGUI_Logic.m_ToolGUI_Logic;
		}

		[Fact]
		public void ToolBarButtonsSlideTheirPopupsInAndOut()
		{
			ToolGUI_Logic tool = ToolBar();
			foreach (Popup_Logic logic in new Popup_Logic[] { tool.m_PopUp_CameraSettings_Logic, tool.m_Popup_Settings_Logic, tool.m_Popup_DebugWindow_Logic })
			{
				RyGUIpopup popup = logic.m_Popup;
				Assert.False(popup.IsOpen);
				Click(logic.m_ControlingButton);
				Assert.True(popup.IsOpen);
				Assert.Equal(100, popup.RyGUIdepth);
				ViewerHost.Frames(50);
				Assert.Equal(tool.m_Position_Popups_Shown, popup.Position);
				Click(logic.m_ControlingButton);
				ViewerHost.Frames(50);
				Assert.Equal(logic.m_Popup_TweenInOut.m_Position_Hidden, popup.Position);
				Assert.False(popup.IsOpen || popup.Visible);
				Assert.Equal(0, popup.RyGUIdepth);
			}
		}

		[Fact]
		public void ShowHideButtonSlidesTheToolMenuAndTheCameraControlsOutAndBack()
		{
			ToolGUI_Logic tool = ToolBar();
			UserCameraCtrl_Logic cam = App.Instance.m_RyGUI_Logic.m_UserCameraCtrl_Logic;
			Vector2 shown = cam.m_UserCameraControl_Group.Position;
			Click(tool.m_ShowHideGUI_Button);
			Assert.False(tool.m_ShowHideGUI_Button.ToggleState);
			ViewerHost.Frames(20);
			Assert.InRange(tool.m_ToolGroup.Y, -172f, 1f);
			ViewerHost.Frames(30);
			Assert.Equal(tool.m_Position_Menu_Hidden, tool.m_ToolGroup.Position);
			Assert.Equal(cam.m_Tween_BackAndForth.m_ValueBack, cam.m_UserCameraControl_Group.Offset);
			Assert.True(cam.m_UserCameraControl_Group.DisplayRect.xMax < 0f);
			// the button stays on screen at the foot of the hidden bar
			Assert.True(tool.m_ShowHideGUI_Button.Y > 0f);
			Click(tool.m_ShowHideGUI_Button);
			ViewerHost.Frames(50);
			Assert.Equal(tool.m_Position_Menu_Shown, tool.m_ToolGroup.Position);
			Assert.Equal(shown, cam.m_UserCameraControl_Group.Position);
		}
	}
}
