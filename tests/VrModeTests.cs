/*
 * Tests the IMS and OVR viewing modes, first by running Viewer.exe as its own process with a mode
 * switch and a screenshot-and-quit request. It then tests them in process by initialising
 * IMSManager with the shipped ims_config.xml or edited copies. InitIms points Application.dataPath
 * at a temp folder holding the chosen config only while Init runs, so the config is read from
 * beside that data folder. The asserts cover camera viewports, aspects, fields of view, eye
 * offsets, controller wiring and the errors logged for each kind of bad config.
 */
using System.IO;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class VrModeTests
	{
		/// <summary>Runs Viewer.exe in the given mode on a small scene until its screenshot quits it.</summary>
		static string RunMode(string mode)
		{
			string dir = ViewerHost.TempDir();
			string play = Path.Combine(dir, "s.play"), png = Path.Combine(dir, "shot.png");
			PlayWriter.Write(play, new PlaySceneSpec());
			string log;
			// The process must exit with code 0 within the bound and must have written the
			// screenshot. The log is used as the failure message.
			Assert.Equal(0, ViewerHost.RunProcess(out log, 30000, mode, "-sceneFile", play, "-screenshotAndQuit", png));
			Assert.True(File.Exists(png), log);
			Assert.DoesNotContain("Exception", log);
			return log;
		}

		[Fact]
		public void ImsModeReadsItsConfigAndRendersThroughTheImsCameras()
		{
			string log = RunMode("-ims");
			Assert.Contains("init IMS", log);
			Assert.DoesNotContain("Could not find file", log);	// GuiFrame read bg.png and projector_bg.png
			Assert.Contains("use IS_camera_control: False", log);
			Assert.Contains("IMS initialized.", log);
			Assert.Contains("set vsync to: 1", log);
			// The main camera is now the IMS main camera, on the left half of the 1024 x 768 display.
			Assert.Contains("PrepareViewportDepShaderAttr (512/768)", log);
			Assert.Contains("SetGUImode to: IMS", log);
		}

		[Fact]
		public void OvrModeSwitchesToTheOvrCameras()
		{
			string log = RunMode("-ovr");
			Assert.Contains("init OVR", log);
			Assert.Contains("SetCameraToStart", log);
			Assert.Contains("SetGUImode to: OVR", log);
		}

		/// <summary>A fresh scene whose IMSManager reads the given config ("": none; null: the one shipped beside the program).</summary>
		static IMSManager InitIms(string config, out string log)
		{
			App app = ViewerHost.Start();
			IMSManager ims = app.IMS_ROOT.GetComponent<IMSManager>();
			// Null leaves dataPath alone, so the shipped config is read. An empty string creates
			// the folder without a file, so the config is missing.
			if (config != null)
			{
				string dir = ViewerHost.TempDir();
				if (config != "")
					File.WriteAllText(Path.Combine(dir, "ims_config.xml"), config);
				Application.dataPath = dir + "/Viewer_Data";
			}
			// The IMS root is activated before Init. dataPath is reset even when Init throws.
			try { log = ViewerHost.CaptureLog(() => { app.IMS_ROOT.SetActive(true); ims.Init(); }); }
			finally { Application.dataPath = null; }
			return ims;
		}

		[Fact]
		public void ShippedImsConfigSetsUpTheRig()
		{
			string log;
			IMSManager ims = InitIms(null, out log);
			Assert.True(ims.IsInit, log);
			Camera main = ims.GBJ_CAM_MAIN.camera, left = ims.GBJ_CAM_LEFT.camera, right = ims.GBJ_CAM_RIGHT.camera;
			// On the 1024 x 768 display the main viewport is 0.5 wide, and 0.5 * 1024 / 768 gives
			// the configured aspect 0.6667.
			Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), main.rect);
			Assert.Equal(new Rect(0.75f, 0f, 0.25f, 1f), right.rect);
			Assert.Equal(0.6667f, main.aspect, 4);
			Assert.Equal(0.3333f, left.aspect, 4);
			Assert.Equal(60f, main.fieldOfView);	// not given: the default
			Assert.Equal(45f, right.fieldOfView);
			// The two eyes sit 0.03 to each side of their parent.
			Assert.Equal(new Vector3(-0.03f, 0f, 0f), left.transform.localPosition);
			Assert.Equal(new Vector3(0.03f, 0f, 0f), right.transform.localPosition);
			Assert.True(main.enabled && left.targetTexture == null);
			GameObject root = ims.gameObject;
			Assert.True(Helper.FindChild(root, "origin/head/ctrl").GetComponent<SimpleKeyMouseCtrl>().enabled);
			Assert.False(Helper.FindChild(root, "origin").GetComponent<SimpleKeyMouseCtrl>().enabled);
			Assert.False(root.GetComponentInChildren<IS_camera_control>().enabled);
			Assert.Equal(1.7f, Helper.FindChild(root, "origin/head").transform.position.y, 4);
			Assert.Equal(1, ims.VSYNC);
		}

		[Fact]
		public void NegativeAspectIsDerivedFromTheConfiguredViewport()
		{
			string log;
			string config = File.ReadAllText(Path.Combine(ViewerHost.Dir, "ims_config.xml")).Replace("aspect=\"0.6667\"", "aspect=\"-1\"").Replace("aspect=\"0.3333\"", "aspect=\"-1\"");
			IMSManager ims = InitIms(config, out log);
			Assert.True(ims.IsInit, log);
			// vp_w * 1024 / (vp_h * 768) of each camera's own viewport
			Assert.Equal(0.6667f, ims.GBJ_CAM_MAIN.camera.aspect, 4);
			Assert.Equal(0.3333f, ims.GBJ_CAM_LEFT.camera.aspect, 4);
			Assert.Equal(0.3333f, ims.GBJ_CAM_RIGHT.camera.aspect, 4);
		}

		[Fact]
		public void ImsRigControllerMovesWithTheKeys()
		{
			string log;
			IMSManager ims = InitIms(null, out log);
			Transform ctrl = Helper.FindChild(ims.gameObject, "origin/head/ctrl").transform;
			Vector3 start = ctrl.position;
			Input.SetKey(KeyCode.W, true);
			ViewerHost.Frames(60);		// one second at 6 * 0.7 units per second
			Input.SetKey(KeyCode.W, false);
			// One second at 4.2 units per second gives a distance of 4.2.
			Assert.Equal(4.2f, Vector3.Distance(start, ctrl.position), 2);
			Input.SetKey(KeyCode.RightArrow, true);
			ViewerHost.Frames(60);		// 90 * 0.7 degrees per second
			Input.SetKey(KeyCode.RightArrow, false);
			// One second at 63 degrees per second turns the controller 63 degrees from the rig's
			// forward.
			Assert.Equal(63f, Vector3.Angle(ims.transform.forward, ctrl.forward), 1);
		}

		[Fact]
		public void BlitLeftEyeRendersTheLeftEyeToATextureAndTurnsTheMainCameraOff()
		{
			string log;
			string config = File.ReadAllText(Path.Combine(ViewerHost.Dir, "ims_config.xml")).Replace("blitLeftEye=\"0\"", "blitLeftEye=\"1\"");
			IMSManager ims = InitIms(config, out log);
			Assert.True(ims.IsInit, log);
			Camera left = ims.GBJ_CAM_LEFT.camera;
			Assert.False(ims.GBJ_CAM_MAIN.camera.enabled);
			// The texture is the left viewport's size: 0.25 * 1024 = 256 wide and the full 768
			// high. The camera then draws its whole rect into it.
			Assert.Equal(256, left.targetTexture.width);
			Assert.Equal(768, left.targetTexture.height);
			Assert.Equal(new Rect(0f, 0f, 1f, 1f), left.rect);
		}

		[Fact]
		public void MissingOrBrokenImsConfigLeavesImsUninitialised()
		{
			string shipped = File.ReadAllText(Path.Combine(ViewerHost.Dir, "ims_config.xml"));
			// Each case pairs the config text with the log fragment its failure must produce. An
			// empty text writes no file at all.
			string[][] cases =
			{
				new[] { "", "Could not find file" },
				new[] { "<Config><Display", "failed to load ims_config.xml!" },
				new[] { "<Settings/>", "failed to load ims_config.xml!" },
				new[] { shipped.Replace("vsync=\"1\"", "vsync=\"on\""), "error reading attribute 'vsync'!" },
				new[] { shipped.Replace(" offset_z=\"0\"/>\n\t\t<Right", "/>\n\t\t<Right"), "attribute 'offset_z' not found in Left!" },
				new[] { shipped.Replace("<Misc eye_height=\"1.7\"/>", ""), "node 'Misc' not found!" },
			};
			foreach (string[] c in cases)
			{
				string log;
				IMSManager ims = InitIms(c[0], out log);
				// The config text is the failure message, so a failing case names itself.
				Assert.False(ims.IsInit, c[0]);
				Assert.Contains(c[1], log);
			}
		}
	}
}
