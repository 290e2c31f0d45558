/*
 * Runs the viewer in this process through ViewerHost and checks three things: the scene info
 * windows after a scene load, the F12 log view in a dev build, and the 2D overlay and debug
 * renderers. Each test starts a fresh engine, runs frames, and captures the console around the
 * frames under test, so an exception logged during them fails the test. App.DEV_BUILD and
 * Application.persistentDataPath are static, so the tests that set them restore both in finally;
 * ViewerHost's assembly attribute turns off parallel test runs, so that shared state is never used
 * by two tests at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class InfoWindowTests
	{
		/// <summary>
		/// The key is down for exactly one frame, so code that polls it during that frame sees it;
		/// the release only shows in the next frame a caller runs.
		/// </summary>
		static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			ViewerHost.Frames(1);
			Input.SetKey(key, false);
		}

		[Fact]
		public void InfoWindowsShowTheLoadedScenesFigures()
		{
			App app = ViewerHost.StartWithScene(new PlaySceneSpec());
			// the start's IMGUI windows at the right, and the debug popup's scroll view (RySceneInfoWnd)
			SceneInfoWnd info = (SceneInfoWnd)UnityEngine.Object.FindObjectOfType(typeof(SceneInfoWnd));
			SceneOpWnd op = (SceneOpWnd)UnityEngine.Object.FindObjectOfType(typeof(SceneOpWnd));
			app.m_RyGUI_Logic.m_ToolGUI_Logic.m_Popup_DebugWindow_Logic.OpenPopup();
			// Input.mousePosition has y up, so Screen.height - 100 lies 100 pixels below the top:
			// the point is 100 pixels in from the top right corner, and both windows must cover it
			// for the MouseOverGui check below.
			Input.mousePosition = new Vector3(Screen.width - 100, Screen.height - 100, 0f);
			string log = ViewerHost.CaptureLog(() => ViewerHost.Frames(3));
			Assert.DoesNotContain("Exception", log);
			Assert.True(info.MouseOverGui && op.MouseOverGui);
			// These figures are those of the default PlaySceneSpec as written by WriteScene and
			// read back by the importer.
			SceneImporter.SceneInf scene = app.Importer.SceneInfo;
			Assert.Equal("test scene", scene.strSceneName);
			Assert.Equal(1026, scene.iFileVersion);
			Assert.Equal(2, scene.iTextureCount);
			Assert.Equal(2, scene.iMaterialCount);
			Assert.Equal(1, scene.iCameraCount);
			Assert.Equal(1, scene.iLightSrcCount);
		}

		[Fact]
		public void F12InADevBuildShowsTheLastLogLines()
		{
			// Set before the start so the dev build's behaviour is active from App.Init on;
			// persistentDataPath gets a fresh folder so anything written under it stays apart from
			// other tests.
			App.DEV_BUILD = true;
			Application.persistentDataPath = ViewerHost.TempDir();
			try
			{
				App app = ViewerHost.StartInitialized();
				for (int i = 0; i < 25; i++)
					Debug.Log("line " + i);
				string log = ViewerHost.CaptureLog(() => { PressKey(KeyCode.F12); ViewerHost.Frames(2); });
				Assert.True(app.ShowLog);
				Assert.DoesNotContain("Exception", log);
				// LOG is a private instance field read by reflection; renaming it or changing its
				// type breaks this test.
				RingBuffer<string> lines = (RingBuffer<string>)typeof(App).GetField("LOG", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app);
				Assert.Equal(20, lines.Used);
				Assert.Equal("line 6", lines.GetAt(0));
				Assert.Equal("bShowLog: True", lines.GetAt(19));
			}
			finally
			{
				App.DEV_BUILD = false;
				Application.persistentDataPath = null;
			}
		}

		[Fact]
		public void DebugAndScreenRenderersTakeLinesRectsAndText()
		{
			App.DEV_BUILD = true;
			Application.persistentDataPath = ViewerHost.TempDir();
			try
			{
				App app = ViewerHost.StartWithScene(new PlaySceneSpec());
				// Both renderers sit on a camera in the scene, with their materials assigned.
				GameObject go = new GameObject("OverlayCamera");
				// The object stays inactive while components are added and materials assigned, so
				// both are in place when the components activate at SetActive(true).
				go.SetActive(false);
				Camera cam = go.AddComponent<Camera>();
				Material mat = new Material(Shader.Find("Diffuse"));
				Renderer2d r2d = go.AddComponent<Renderer2d>();
				r2d.m_matTx = r2d.m_matLine = mat;
				go.AddComponent<DebugRenderer>();
				go.SetActive(true);
				// Only 'A' and 'B' have glyphs, so the '?' drawn and measured below takes the
				// missing glyph path.
				BitmapFont font = new BitmapFont { m_fSize = 16f, m_fBase = 12f, m_Mat = mat, m_TX = new Texture2D(64, 16) };
				font.m_aChars = new[] {
					new BitmapFont.CharInfo { id = 'A', rect = new Rect(0, 0, 10, 14), xadvance = 11 },
					new BitmapFont.CharInfo { id = 'B', rect = new Rect(10, 0, 9, 14), xadvance = 10 } };
				string log = ViewerHost.CaptureLog(() =>
				{
					PressKey(KeyCode.F11);	// debug mode: the scene controller queues the scene's bounding box
					r2d.DrawRect(new Vector3(10, 10), new Vector3(100, 50), Color.red);
					r2d.DrawRect(new Vector3(10, 10), new Vector3(100, 50), Color.red, 3);
					r2d.DrawCircle(new Vector3(200, 200), 50, Color.green, 2);
					r2d.DrawText(font, "AB?", 32, new Vector3(20, 300), Color.white, true);
					cam.Render();
				});
				Assert.True(app.IsDebugMode);
				Assert.Contains("debug mode: True", log);
				Assert.DoesNotContain("Exception", log);
				// Glyphs advance by their xadvance, a missing one by the font size, all scaled 32/16.
				Assert.Equal(new Vector2(22 + 20 + 32, 28), r2d.GetTextBounds(font, "AB?", 32));

				// A rect turned by 90 degrees about its top left corner: its top edge runs down from there (GL's y is up).
				r2d.DrawRect(new Vector3(100, 100), new Vector3(40, 20), Color.red, 1, 90f, new Vector2(100, 100));
				// m_DrawCmds is private; taking index 0 as this rect's top edge relies on the list
				// holding nothing from before cam.Render.
				List<Renderer2d.DrawCmd> cmds = (List<Renderer2d.DrawCmd>)typeof(Renderer2d).GetField("m_DrawCmds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r2d);
				Renderer2d.Line top = (Renderer2d.Line)cmds[0];
				// Positions are flipped into GL's y-up space with the camera's pixel height: the
				// corner at (100, 100) becomes (100, h - 100), and the 40 long top edge turned 90
				// degrees ends 40 lower, at (100, h - 140).
				float h = cam.pixelRect.height;
				Assert.Equal(new Vector2(100, h - 100), new Vector2(top.a.x, top.a.y));
				Assert.Equal(new Vector2(100, h - 140), new Vector2(top.b.x, top.b.y));

				// While the camera is off nothing is queued, and no material is made for it either.
				cam.enabled = false;
				// Calls are repeated three times, so any material made per call would show in the
				// before and after counts.
				int materials = UnityEngine.Object.FindObjectsOfType(typeof(Material)).Length;
				for (int i = 0; i < 3; i++)
				{
					r2d.DrawText(font, "AB", 16, new Vector3(20, 300), Color.white);
					r2d.DrawTexture(new Vector3(0, 0), new Vector2(8, 8), font.TX, mat, 0f, Vector2.zero);
				}
				Assert.Equal(materials, UnityEngine.Object.FindObjectsOfType(typeof(Material)).Length);
			}
			finally
			{
				App.DEV_BUILD = false;
				Application.persistentDataPath = null;
			}
		}
	}
}
