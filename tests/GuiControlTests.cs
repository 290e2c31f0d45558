/*
 * Checks two RyGUI controls: a toggle button that flips on the press and can drop every listener
 * at once, and a text input field whose typed edits reach a subclass override and whose code
 * assignments pass its validations first.
 */
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Buttons and text fields driven as in GuiFrameworkTests.</summary>
	public class GuiControlTests : GuiTest
	{
		/// <summary>A field that counts its own edits, as a subclass in the scene would.</summary>
		public class EditCountingField : RyGUItextInputField
		{
			/// <summary>
			/// Counts each call of OnTextEdited; typing "ab" gives one per character.
			/// </summary>
			public int m_Edits;
			protected override void OnTextEdited() { m_Edits++; }
		}

		[Fact]
		public void ToggleOnClickFlipsOnceAndRemoveAllDetachesEveryListener()
		{
			RyGUIbutton b = Make<RyGUIbutton>(100, 100, 60, 20);
			b.IsToggle = true;
			// With toggling not on release, the press flips the state, so the release after it
			// must leave it set.
			b.IsToggledOnRelease = false;
			Move(b.DisplayRect.center);
			Send(EventType.MouseDown);
			Assert.True(b.ToggleState);
			Send(EventType.MouseUp);
			Assert.True(b.ToggleState);

			int doubleClicks = 0, pressed = 0;
			b.ButtonDoubleClicked += x => doubleClicks++;
			b.ButtonPressed += x => pressed++;
			// Both listeners are removed at once, so two clicks and a held press raise neither.
			b.RemoveEventlisteners();
			Click(b);
			Click(b);
			ViewerHost.Press(b.DisplayRect.center, 3);
			Assert.Equal("0 0", doubleClicks + " " + pressed);
		}

		[Fact]
		public void TextFieldEditsReachTheSubclassAndCodeAssignmentsAreValidatedFirst()
		{
			RyGUItextInputField early = Make<RyGUItextInputField>(100, 200, 200, 20);
			early.Visible = false;
			ViewerHost.Frames(1);
			// Set while the field is hidden and not yet drawn; the text must still show once it is
			// visible.
			Assert.True(early.SetInputText("set before drawing"));
			early.Visible = true;
			ViewerHost.Frames(1);
			Assert.Equal("set before drawing", early.TextEditor.content.text);

			EditCountingField f = Make<EditCountingField>(100, 100, 200, 20);
			RyTextInputValidation_MinChars min = ScriptableObject.CreateInstance<RyTextInputValidation_MinChars>();
			min.m_MinChars = 3;
			f.AddTextInputValidation(min);
			Click(f);
			Type("ab");
			Assert.Equal(2, f.m_Edits);
			Assert.False(f.IsValidInputText);
			// "abcd" meets the three-character minimum and is taken; "x" fails it, so Text keeps
			// "abcd".
			f.InputText = "abcd";
			Assert.Equal("abcd", f.Text);
			f.InputText = "x";
			Assert.Equal("abcd", f.Text);
		}
	}
}
