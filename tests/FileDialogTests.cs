using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The WinForms open dialog on an X display (an own Xvfb when DISPLAY is unset), answered with xdotool.</summary>
	public class FileDialogTests
	{
		static Process s_Xvfb;

		static FileDialogTests()
		{
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				return;
			// Xvfb tells its display number on fd 3 and is stopped once this process is gone.
			string sh = "Xvfb -displayfd 3 -nolisten tcp 3>&1 >/dev/null 2>&1 & while kill -0 " + Process.GetCurrentProcess().Id + "; do sleep 1; done; kill $!";
			s_Xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"" + sh + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + s_Xvfb.StandardOutput.ReadLine());
		}

		static string Xdo(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("timeout", "20 xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using (Process p = Process.Start(psi))
			{
				p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output.Trim();
			}
		}

		/// <summary>Runs call on its own thread; the dialog it opens gets text and Return, or Escape when text is null.
		/// The window is found by the title's ASCII start: xdotool matches no other characters in names.</summary>
		static void Answer(string title, string text, ThreadStart call)
		{
			Thread t = new Thread(call) { IsBackground = true };
			t.Start();
			// A search fails at once (BadWindow) when a window goes away meanwhile: it is tried again.
			string win = "";
			for (Stopwatch w = Stopwatch.StartNew(); win == "" && w.ElapsedMilliseconds < 20000; )
				win = Xdo("search --sync --onlyvisible --name \"^" + Regex.Replace(title, "[^ -~].*", "") + "\"");
			win = win.Substring(win.LastIndexOf('\n') + 1);	// the newest window is listed last
			Assert.True(win != "", "no dialog \"" + title + "\"");
			if (text != null)
				Xdo("type --window " + win + " \"" + text + "\"");
			Xdo("key --window " + win + (text != null ? " Return" : " Escape"));
			Assert.True(t.Join(20000), "the dialog did not close");
		}

		[Fact]
		public void WrapperReturnsChosenPathAndEmptyOnCancel()
		{
			string file = Path.Combine(ViewerHost.TempDir(), "chosen.play");
			File.WriteAllBytes(file, new byte[1]);
			ViewerToolGuiAdds.Wrapper wrapper = new ViewerToolGuiAdds.Wrapper();
			string chosen = null, cancelled = null;
			Answer("Select a .play file", file, () => chosen = wrapper.OpenWindowsFileDialog("Select a .play file", "Play File", "play"));
			Answer("Select a .play file", null, () => cancelled = wrapper.OpenWindowsFileDialog("Select a .play file", "Play File", "play"));
			Assert.Equal(file, chosen);
			Assert.Equal("", cancelled);
		}

		// A left click at c (GUI space, y down).
		static void ClickAt(Vector2 c)
		{
			Input.mousePosition = new Vector3(c.x, Screen.height - c.y, 0f);
			Event.Enqueue(new Event { type = EventType.MouseDown, mousePosition = c });
			Event.Enqueue(new Event { type = EventType.MouseUp, mousePosition = c });
		}

		// At the screen centre, where GuiFrame draws the open button while no scene is loaded.
		static void ClickOpenButton()
		{
			ClickAt(new Vector2(Screen.width / 2, Screen.height / 2));
		}

		[Fact]
		public void OpenButtonShowsDialogAndLoadsChosenSceneButNothingOnCancel()
		{
			App app = ViewerHost.StartInitialized();
			string file = Path.Combine(ViewerHost.TempDir(), "scene.play");
			PlayWriter.Write(file, new PlaySceneSpec());
			string title = RyLocaManager.Instance.GetLocaText("TXID_DLG_CHOOSE_PLAYFILE", true);

			ClickOpenButton();
			Answer(title, null, () => ViewerHost.Frames(2));
			Assert.Equal(SceneImporter.EnStatus.NONE, app.Importer.State);

			ClickOpenButton();
			Answer(title, file, () => ViewerHost.Frames(2));
			Assert.NotEqual(SceneImporter.EnStatus.NONE, app.Importer.State);
			Assert.Equal(file, app.Importer.SceneInfo.strSceneFile);
		}

		[Fact]
		public void ToolBarOpensASecondSceneAndTheOperationsMenuOpensTheDialog()
		{
			App app = ViewerHost.StartWithScene(new PlaySceneSpec());
			string second = ViewerHost.WriteScene(new PlaySceneSpec { SceneName = "second" });
			ClickAt(app.m_RyGUI_Logic.m_ToolGUI_Logic.m_OpenFile_Button.DisplayRect.center);
			Answer("Select a .play file", second, () => ViewerHost.Frames(3));
			Assert.True(ViewerHost.RunUntil(() => app.Importer.State == SceneImporter.EnStatus.LOADED && app.Importer.SceneInfo.strSceneName == "second"));

			// SceneOpWnd's Open File, at the top of its box at the right
			ClickAt(new Vector2(Screen.width - 200, 50));
			Answer("Select a .play file", null, () => ViewerHost.Frames(2));
			Assert.Equal(second, app.Importer.SceneInfo.strSceneFile);
		}
	}
}
