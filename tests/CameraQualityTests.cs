/*
 * Drives the viewer frame by frame through ViewerHost while setting keys, mouse buttons and axes
 * on Input, then checks the camera's pose and what the tool-bar popups change. It covers keyboard,
 * mouse and button control of the camera, attach, follow, on-foot walking, sensitivity, collision
 * and reset. It also covers quality levels with their mirror, post-effect and shadow settings,
 * automatic quality steps, the fps overlay, debug keys, window mode and file association. Unless
 * captureFramerate is changed, the expected numbers assume 1/60 s per frame: 60 frames are one
 * second and 30 are half a second. Hold and Mouse clear what they set before returning, so one
 * step does not carry into the next.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CameraQualityTests
	{
		static readonly Vector3 StartPos = new Vector3(0f, 1f, -5f);	// the start camera of PlaySceneSpec

		/// <summary>Starts the viewer, loads the scene and waits out the camera's 1 s standby after loading.</summary>
		static App Load(PlaySceneSpec spec)
		{
			App app = ViewerHost.StartWithScene(spec);
			// At 1/60 s per frame, 61 frames just exceed that second.
			ViewerHost.Frames(61);
			return app;
		}

		static void Hold(KeyCode key, int frames)
		{
			Input.SetKey(key, true);
			ViewerHost.Frames(frames);
			Input.SetKey(key, false);
		}

		static void Mouse(int button, string axis, float value, int frames)
		{
			// The axis is set before the frames and zeroed after them, so the motion lasts exactly
			// that many frames. A button of −1 gives axis input with no button held, as the wheel
			// case uses.
			Input.SetAxis(axis, value);
			if (button >= 0)
				Input.SetMouseButton(button, true);
			ViewerHost.Frames(frames);
			Input.SetMouseButton(button, false);
			Input.SetAxis(axis, 0f);
		}

		/// <summary>Presses an element where the start placed it.</summary>
		static void Press(RyGUIelement e, int frames = 1)
		{
			ViewerHost.Press(e.DisplayRect.center, frames);
		}

		/// <summary>Clicks a slider at the given fraction of its length.</summary>
		static void Slide(RyGUIslider slider, float fraction)
		{
			Rect r = slider.DisplayRect;
			// The press lands at x + width × fraction on the slider's vertical centre. For
			// example, 1.3/1.4 on the 0.1..1.5 range gives 0.1 + 1.3 = 1.4.
			ViewerHost.Press(new Vector2(r.x + r.width * fraction, r.center.y));
		}

		/// <summary>Opens a tool-bar popup with its button and lets it slide in.</summary>
		static T Open<T>(T popup) where T : Popup_Logic
		{
			Press(popup.m_ControlingButton);
			// 50 frames let the popup finish sliding in before its elements are pressed at their
			// display rects.
			ViewerHost.Frames(50);
			Assert.True(popup.m_Popup.IsOpen);
			return popup;
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void ArrowKeysTurnAndWasdMoveTheCameraFromTheStartCamera()
		{
			App app = Load(new PlaySceneSpec());
			Transform cam = app.DefaultCamera.transform;
			Near(StartPos, cam.position);
			// 63 deg/s and 4.2 units/s at the default sensitivity 0.7
			Hold(KeyCode.RightArrow, 60);
			Hold(KeyCode.UpArrow, 60);
			Hold(KeyCode.W, 60);
			Hold(KeyCode.D, 60);
			// The camera first yaws 63° about world up, then pitches about its right axis after
			// that yaw. The angle is negative because in Unity a positive turn about right tilts
			// the view down.
			Quaternion rot = Quaternion.AngleAxis(-63f, Quaternion.AngleAxis(63f, Vector3.up) * Vector3.right) * Quaternion.AngleAxis(63f, Vector3.up);
			Near(rot * Vector3.forward, cam.forward);
			// W then D each move 4.2 along the turned forward and right, which is rot applied to
			// (4.2, 0, 4.2).
			Near(StartPos + rot * new Vector3(4.2f, 0f, 4.2f), cam.position);
			Hold(KeyCode.S, 60);
			Hold(KeyCode.A, 60);
			Near(StartPos, cam.position);
			// only one key acts per frame: turning wins over moving
			Input.SetKey(KeyCode.W, true);
			Hold(KeyCode.DownArrow, 60);
			Hold(KeyCode.LeftArrow, 60);
			Input.SetKey(KeyCode.W, false);
			Near(StartPos, cam.position);
			// The down and left turns undo the up and right ones, and the held W never moved the
			// camera, so the view returns to +z.
			Near(Vector3.forward, cam.forward);
		}

		[Fact]
		public void MouseButtonsTurnAndPanAndTheWheelMovesForward()
		{
			App app = Load(new PlaySceneSpec());
			UserCamera uc = app.DefaultCamera;
			Transform cam = uc.transform;
			Mouse(1, "Mouse X", 0.2f, 30);		// right button: 0.2 * 250 * 0.7 deg/s for 0.5 s
			Near(Quaternion.AngleAxis(17.5f, Vector3.up) * Vector3.forward, cam.forward);
			Mouse(0, "Mouse X", -0.2f, 30);		// left button off the GUI turns as well
			Near(Vector3.forward, cam.forward);
			Mouse(2, "Mouse Y", 1f, 30);		// middle button pans: 7 * 0.7 units/s
			Near(StartPos + new Vector3(0f, -2.45f, 0f), cam.position);
			Mouse(-1, "Mouse ScrollWheel", 0.1f, 30);
			// After the left-button turn the view faces +z again, so the wheel's 1.75 over half a
			// second lands on z alone.
			Near(StartPos + new Vector3(0f, -2.45f, 1.75f), cam.position);
			// follow mode reads the same mouse axes
			uc.Bhv = UserCamera.EnBhv.FOLLOW;
			Mouse(1, "Mouse X", 0.2f, 30);
			Assert.Equal(200f, uc.RotY, 2);
		}

		[Fact]
		public void HoldToMoveButtonsDriveTheCamera()
		{
			App app = Load(new PlaySceneSpec());
			UserCameraCtrl_Logic ctrl = app.m_RyGUI_Logic.m_UserCameraCtrl_Logic;
			Transform cam = app.DefaultCamera.transform;
			var cases = new[]
			{
				Tuple.Create(ctrl.m_BtnCamMoveForward, Vector3.forward), Tuple.Create(ctrl.m_BtnCamMoveBackward, Vector3.back),
				Tuple.Create(ctrl.m_BtnCamMoveLeft, Vector3.left), Tuple.Create(ctrl.m_BtnCamMoveRight, Vector3.right),
				Tuple.Create(ctrl.m_BtnCamMoveUp, Vector3.up), Tuple.Create(ctrl.m_BtnCamMoveDown, Vector3.down),
				Tuple.Create(ctrl.m_BtnCamRotateLeft, Vector3.left), Tuple.Create(ctrl.m_BtnCamRotateRight, Vector3.right),
				Tuple.Create(ctrl.m_BtnCamRotateUp, Vector3.up), Tuple.Create(ctrl.m_BtnCamRotateDown, Vector3.down),
			};
			foreach (var c in cases)
			{
				// Each case starts from the start camera so earlier presses do not add up.
				app.Controller.SetCameraToStart();
				Vector3 pos = cam.position, fwd = cam.forward;
				Press(c.Item1, 30);
				// a move shifts the camera that way, a turn swings its view that way
				Vector3 change = cam.position - pos + cam.forward - fwd;
				Assert.True(Vector3.Dot(change.normalized, c.Item2) > 0.9f, c.Item1.name + ": " + change);
			}
		}

		[Fact]
		public void AttachAndFollowTrackTheTargetSetInManualMode()
		{
			App app = Load(new PlaySceneSpec());
			UserCamera uc = app.DefaultCamera;
			Transform cube = GameObject.Find("root/cube_(nid_2)").transform;
			uc.SetTarget(cube.gameObject);
			ViewerHost.Frames(2);		// still in manual mode with input on
			uc.Bhv = UserCamera.EnBhv.ATTACH;
			// Over 3 s of frames give the camera time to reach the cube's position.
			ViewerHost.Frames(200);
			Near(cube.position, uc.transform.position);
			// follow: 3 units from the target's ground point lifted by 1
			uc.Bhv = UserCamera.EnBhv.FOLLOW;
			ViewerHost.Frames(200);
			Assert.Equal(3f, (uc.transform.position - new Vector3(cube.position.x, 1f, cube.position.z)).magnitude, 2);
		}

		[Fact]
		public void FreeFlyMoverPitchesItsCameraWithoutRollAfterTheBodyYawed()
		{
			// Starts the engine without loading a scene, because the mover is built by hand below.
			ViewerHost.StartInitialized();
			GameObject body = new GameObject("mover");
			body.AddComponent<CharacterController>();
			GameObject eye = new GameObject("eye");
			eye.transform.parent = body.transform;
			eye.AddComponent<Camera>();
			MoverCtrl mover = body.AddComponent<MoverCtrl>();
			mover.PER_PEDES = false;
			// Init runs after the controller, the child camera and the flag are in place.
			mover.Init();
			Mouse(1, "Mouse X", 1f, 30);		// 250 * 0.7 deg/s for 0.5 s
			Mouse(1, "Mouse Y", 1f, 10);		// 200 * 0.7 deg/s for 1/6 s
			// Yaw lands on the body: 250 × 0.7 × 0.5 = 87.5°.
			Assert.Equal(87.5f, Vector3.Angle(Vector3.forward, body.transform.forward), 1);
			Assert.Equal(0f, eye.transform.right.y, 3);
			// Pitch lands on the child camera: 200 × 0.7 / 6 ≈ 23.3°. The level right vector
			// checked above shows the body's yaw did not become roll.
			Assert.Equal(23.3f, Vector3.Angle(body.transform.forward, eye.transform.forward), 1);
		}

		[Fact]
		public void OnFootModeWalksThroughTheCharacterController()
		{
			App app = Load(new PlaySceneSpec());
			Popup_CameraSettings_Logic popup = Open(app.m_RyGUI_Logic.m_ToolGUI_Logic.m_PopUp_CameraSettings_Logic);
			UserCamera uc = app.DefaultCamera;
			// The walking body is the camera's parent, and its CharacterController stays disabled
			// outside on-foot mode.
			CharacterController body = uc.transform.parent.GetComponent<CharacterController>();
			Assert.False(body.enabled);
			Press(popup.m_OnFoot_ToggleButton);
			Assert.Equal(UserCamera.EnBhv.EGO, uc.Bhv);
			Assert.True(body.enabled);
			Assert.True(uc.EnableCollision);
			// While walking, collision is on and its toggle cannot be changed.
			Assert.False(popup.m_ObjectCollision_ToggleButton.Enabled);
			// no floor is hit, so the body stands eye height + 0.2 above the scene's lowest point (-0.5)
			Near(new Vector3(0f, 1.3f, -5f), body.transform.position);
			Hold(KeyCode.W, 60);
			// In one second z goes from −5 to −0.8, which is 4.2 of walking, and y goes from 1.3
			// to 0.3, which is 1 unit of sinking.
			Near(new Vector3(0f, 0.3f, -0.8f), body.transform.position);	// walks 4.2, sinks 1 unit/s
			Hold(KeyCode.W, 60);
			// In the next second z gains another 4.2, but y stops at −0.5 instead of reaching
			// −0.7.
			Near(new Vector3(0f, -0.5f, 3.4f), body.transform.position);	// not below the floor
			Near(body.transform.position + Vector3.up * UserCamera.EYE_HEIGHT, uc.transform.position);
			Mouse(1, "Mouse Y", 1f, 60);		// looking up stops at 80 degrees
			// The angle between the camera's up and world up equals its pitch, so 80 shows the
			// limit. A positive forward y shows the camera tilted up rather than down.
			Assert.Equal(80f, Vector3.Angle(uc.transform.up, Vector3.up), 1);
			Assert.True(uc.transform.forward.y > 0f);
			Press(popup.m_OnFoot_ToggleButton);
			Assert.Equal(UserCamera.EnBhv.MANUAL, uc.Bhv);
			Assert.False(body.enabled);
			Assert.True(popup.m_ObjectCollision_ToggleButton.Enabled);
		}

		[Fact]
		public void CameraSettingsPopupSetsSensitivityCollisionAndResetsTheCamera()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Nodes[4].Rotation = new[] { 0f, 0.7071068f, 0f, 0.7071068f };	// the start camera looks along +x
			// Puts a camera not marked main ahead of the main one in node order. The reset below
			// must still return to the main one.
			spec.Nodes.Insert(4, new PlayNode { Id = 6, ParentId = 1, Name = "other", Camera = new PlayCamera { Main = false }, Position = new[] { 5f, 1f, 5f } });
			App app = Load(spec);
			Popup_CameraSettings_Logic popup = Open(app.m_RyGUI_Logic.m_ToolGUI_Logic.m_PopUp_CameraSettings_Logic);
			UserCamera uc = app.DefaultCamera;
			Slide(popup.m_CameraSensibility_Slider, 1.3f / 1.4f);	// 1.4 on the range 0.1 .. 1.5
			Assert.Equal(1.4f, uc.Sensibility, 4);
			Hold(KeyCode.W, 60);
			// 4.2 units/s at sensitivity 0.7 is 6 per unit of sensitivity, so 1.4 gives 8.4 along
			// the start camera's +x.
			Near(StartPos + new Vector3(8.4f, 0f, 0f), uc.transform.position);
			Press(popup.m_ObjectCollision_ToggleButton);
			Assert.True(uc.EnableCollision);
			Press(popup.m_ObjectCollision_ToggleButton);
			Assert.False(uc.EnableCollision);
			// A half-second turn gives the reset something to undo besides the move.
			Hold(KeyCode.LeftArrow, 30);
			Press(popup.m_ResetCamera_Button);		// back to the camera marked main
			Near(StartPos, uc.transform.position);
			Near(Vector3.right, uc.transform.forward);
		}

		[Fact]
		public void QualitySliderSetsLevelMirrorsPostEffectsAndShadows()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Nodes[2].Tag = 1;		// the floor is a planar mirror
			App app = Load(spec);
			Camera cam = app.MainCameras[0];
			// The deferred path lets antialiasing switch on at the top levels, as the forward-path
			// case at the end shows.
			cam.renderingPath = RenderingPath.DeferredLighting;
			MirrorReflection mirror = (MirrorReflection)UnityEngine.Object.FindObjectOfType(typeof(MirrorReflection));
			Light shadowSun = GameObject.Find("_defaultLights/default_sun_light_shadow").light;
			ValueSet quality = app.m_RyGUI_Logic.m_ToolGUI_Logic.m_Popup_Settings_Logic.m_GraphicQuality_Slider.ControledValueSet;
			// Expected TxLevelMod per level. Index 0 is never checked because level 0 disables the
			// mirror.
			int[] txLevelMod = { 0, -2, -1, 0, 1, 1 };
			for (int lvl = 0; lvl <= 5; lvl++)
			{
				// Adding 0.3 puts the value between levels, where rounding and truncating both
				// give lvl.
				quality.currentValue = lvl + 0.3f;
				Assert.Equal(lvl, QualitySettings.GetQualityLevel());
				Assert.Equal(lvl > 0, mirror.enabled);
				Assert.Same(lvl > 0 ? mirror.ReflMaterial : mirror.FallbackMaterial, mirror.renderer.sharedMaterial);
				if (lvl > 0)
					Assert.Equal(txLevelMod[lvl], mirror.TxLevelMod);
				// The mirror's range grows by 2 per level: 1 at level 0 and 11 at level 5.
				Assert.Equal(1f + 2f * lvl, mirror.MAX_DISTANCE);
				Assert.Equal(lvl >= 4, cam.GetComponent<AntialiasingAsPostEffect>().enabled);
				Assert.Equal(lvl >= 4, cam.GetComponent<SSAOEffect>().enabled);
				Assert.Equal(lvl == 5, shadowSun.enabled);
			}
			Assert.False(app.Controller.AutoAdjustQLevel);		// a manual choice ends the automatic one
			cam.renderingPath = RenderingPath.Forward;			// antialiasing needs the deferred path
			app.SetGfxQuality(5);
			Assert.False(cam.GetComponent<AntialiasingAsPostEffect>().enabled);
		}

		[Fact]
		public void QualityStepsDownWhileTheSceneRunsBelow20Fps()
		{
			App app = Load(new PlaySceneSpec());
			// Each frame now advances 0.1 s of game time, a steady 10 fps.
			Time.captureFramerate = 10;
			// 2 s left of the 3 s wait after loading, then 3 s of counting: 10 fps, one level down
			Assert.True(ViewerHost.RunUntil(() => QualitySettings.GetQualityLevel() == 4, 55));
			Assert.True(app.Controller.QLevelAdjusted);
			// each further step: 5 s wait, 3 s of counting
			Assert.True(ViewerHost.RunUntil(() => QualitySettings.GetQualityLevel() == 0, 4 * 85));
			Assert.False(app.Controller.AutoAdjustQLevel);
			Time.captureFramerate = 0;
			// 600 frames at the normal rate, 10 s, show the level is not raised again once
			// automatic adjustment is off.
			ViewerHost.Frames(600);
			Assert.Equal(0, QualitySettings.GetQualityLevel());
		}

		[Fact]
		public void FpsOverlayDebugKeysAndLightmapHighlight()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Textures.Add(new PlayTexture { Id = 3, IsLightmap = true, Width = 1, Height = 1, Data = new byte[3] });
			spec.LightmapIds.Add(3);
			// Setting both ids selects the two-sided shader checked below.
			spec.Nodes[1].LightmapId = spec.Nodes[1].LightmapIdBS = 3;	// the cube gets a two-sided lightmap
			App app = Load(spec);
			Renderer cube = GameObject.Find("root/cube_(nid_2)").renderer;
			Assert.Equal("play/play_lm_uni_ds", cube.sharedMaterial.shader.name);
			Assert.False(app.MainCameras[0].GetComponent<SSAOEffect>().enabled);	// no SSAO over lightmaps
			Hold(KeyCode.F4, 1);
			ViewerHost.Frames(30);
			Assert.True(app.ShowFps);
			// The host's steady 1/60 s frames make the shown rate exactly 60.
			Assert.Equal(60, app.Fps);
			Hold(KeyCode.F4, 1);
			Hold(KeyCode.F4, 1);
			// Three presses in all leave the overlay hidden, so F4 steps through more than on and
			// off.
			Assert.False(app.ShowFps);
			Hold(KeyCode.F11, 1);		// debug keys only in a dev build
			Assert.False(app.IsDebugMode);
			// A static flag, restored in finally so other tests run without the debug keys.
			App.DEV_BUILD = true;
			try
			{
				Hold(KeyCode.F11, 1);
				Hold(KeyCode.F12, 1);
				Assert.True(app.IsDebugMode);
				Assert.True(app.ShowLog);
				Input.SetKey(KeyCode.LeftControl, true);
				Hold(KeyCode.K, 1);
				// Ctrl+K tints the lightmapped cube green, and a second press restores white.
				Assert.Equal(new Color(0, 1, 0, 1), cube.sharedMaterial.GetColor("_HLColor"));
				Hold(KeyCode.K, 1);
				Assert.Equal(Color.white, cube.sharedMaterial.GetColor("_HLColor"));
			}
			finally
			{
				App.DEV_BUILD = false;
			}
		}

		[Fact]
		public void SettingsPopupSetsQualitySwitchesWindowModeLogoAndKeepsDesktopGuiScale()
		{
			App app = Load(new PlaySceneSpec());
			Popup_Settings_Logic popup = Open(app.m_RyGUI_Logic.m_ToolGUI_Logic.m_Popup_Settings_Logic);
			Slide(popup.m_GraphicQuality_Slider, 0.1f);		// 0.5 of 0 .. 5 rounds to level 1
			Assert.Equal(1, QualitySettings.GetQualityLevel());
			Assert.False(Screen.fullScreen);
			Press(popup.m_SetWindowMode_Button);
			Assert.True(Screen.fullScreen);
			// In full screen the button offers windowed mode, and back in windowed mode it shows
			// the full-screen text.
			Assert.Equal("TXID_TXT_WINDOWED", popup.m_SetWindowMode_Button.LocaKey);
			Press(popup.m_SetWindowMode_Button);
			Assert.False(Screen.fullScreen);
			Assert.Equal(RyLocaManager.Instance.GetLocaText("TXID_TXT_FULLSCREEN"), popup.m_SetWindowMode_Button.LocaText);
			// The logo state is read first, so the toggle is checked against whatever state the
			// start produced.
			bool logo = app.GuiFrame.ShowLogo;
			Press(popup.m_ShowLogo_Button);
			Assert.Equal(!logo, app.GuiFrame.ShowLogo);
			Assert.Equal(!logo, popup.m_ShowLogo_Button.ToggleState);
			// on a desktop the GUI scale range is 100..100 %: nothing to apply
			Slide(popup.m_GUIscale_Slider, 1f);
			Press(popup.m_GUIscale_ButtonApply);
			Assert.Equal(1f, RyGUImanager.Instance.GUIscaleFactor);
			Assert.False(popup.m_GUIscale_ButtonApply.Enabled);
			Assert.EndsWith(" 100 %", popup.m_GUIscale_ButtonApply.LocaText);
		}

		[Fact]
		public void AssociatePlayFilesWritesTheRegistryKeys()
		{
			// Mono keeps HKEY_CLASSES_ROOT under MONO_REGISTRY_PATH and HKEY_CURRENT_USER under ~/.mono/registry.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", ViewerHost.TempDir());
			string userStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry");
			// Remembered so the finally block deletes the user store only if this test created it.
			bool hadUserStore = Directory.Exists(userStore);
			try
			{
				App app = Load(new PlaySceneSpec());
				Press(Open(app.m_RyGUI_Logic.m_ToolGUI_Logic.m_Popup_Settings_Logic).m_AssociatePlayFiles_Button);
				// The registry values use backslash paths, so dataPath's parent is converted
				// before comparing.
				string dir = Path.GetDirectoryName(Application.dataPath).Replace("/", "\\");
				foreach (string ext in new[] { ".play", ".bytes" })
				{
					Assert.Equal("Palette Play File", Registry.ClassesRoot.OpenSubKey(ext).GetValue(""));
					Assert.Equal("\"" + dir + "\\PalettePLAYSceneViewer.exe\" -sceneFile \"%L\"", Registry.ClassesRoot.OpenSubKey(ext + "\\Shell\\Open\\command").GetValue(""));
					Assert.Equal(dir + "\\icon.ico", Registry.ClassesRoot.OpenSubKey(ext + "\\DefaultIcon").GetValue(""));
					// Removes each extension's keys so the temporary store holds none afterwards.
					Registry.ClassesRoot.DeleteSubKeyTree(ext);
				}
			}
			finally
			{
				if (!hadUserStore && Directory.Exists(userStore))
					Directory.Delete(userStore, true);
			}
		}
	}
}
