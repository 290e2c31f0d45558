using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The unattended runs: Viewer.exe -sceneFile scene.play -screenshotAndQuit P [options].</summary>
	public class CaptureTests
	{
		static readonly System.Drawing.Color Background = System.Drawing.Color.FromArgb(255, 49, 77, 121);  // the capture camera's colour

		/// <summary>Writes the scene into a new folder and runs the viewer on it with P = folder/shot.png.</summary>
		static int Run(PlaySceneSpec spec, out string dir, out string output, int timeoutMs, params string[] options)
		{
			dir = ViewerHost.TempDir();
			string scene = Path.Combine(dir, "scene.play");
			if (spec != null)
				PlayWriter.Write(scene, spec);
			string[] args = new string[options.Length + 4];
			new[] { "-sceneFile", scene, "-screenshotAndQuit", Path.Combine(dir, "shot.png") }.CopyTo(args, 0);
			options.CopyTo(args, 4);
			return ViewerHost.RunProcess(out output, timeoutMs, args);
		}

		/// <summary>Size, whether it has alpha, and the one colour every pixel holds (asserted).</summary>
		static void AssertPng(string path, int w, int h, bool alpha, System.Drawing.Color colour)
		{
			using (Bitmap bmp = new Bitmap(path))
			{
				Assert.Equal(new Size(w, h), bmp.Size);
				Assert.Equal(alpha, System.Drawing.Image.IsAlphaPixelFormat(bmp.PixelFormat));
				for (int y = 0; y < h; y++)
					for (int x = 0; x < w; x++)
						Assert.Equal(colour.ToArgb(), bmp.GetPixel(x, y).ToArgb());
			}
		}

		/// <summary>The default scene, its cube reflective and moved, with one pregenerated cubemap set of 2x2 faces.</summary>
		static PlaySceneSpec CubemapScene()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Materials[0].Shininess = 0.5f;
			spec.Nodes[1].Position = new[] { 4f, 1f, 0f };
			spec.Nodes[1].Scale = new[] { 2f, 2f, 2f };
			PlayCubemapSet set = new PlayCubemapSet { TxSize = 2, Pos = new[] { 1f, 2f, 3f } };
			for (int i = 0; i < 24; i++)
			{
				byte[] px = new byte[12];
				for (int p = 0; p < 4; p++)
				{
					px[p * 3] = (byte)(i * 10);
					px[p * 3 + 1] = 100;
					px[p * 3 + 2] = (byte)(255 - i);
				}
				spec.Textures.Add(new PlayTexture { Id = 10 + i, Width = 2, Height = 2, Bpp = 24, Linear = true, Data = px });
				set.TextureIds[i] = 10 + i;
			}
			spec.CubemapSets.Add(set);
			return spec;
		}

		[Fact]
		public void ScreenshotRunWritesTheCaptureAndTheStatusFileThenQuits()
		{
			string status = Path.Combine(ViewerHost.Dir, "Viewer_Data", "status.log");
			File.Delete(status);
			string dir, output;
			// the width is out of range and keeps its default, the height applies; -hide finds no window
			int rc = Run(new PlaySceneSpec(), out dir, out output, 60000, "-resolution=2049x120", "-writeStatusFileOnQuit", "-hide");
			Assert.True(rc == 0, output);
			Assert.Contains("error reading resolution w from cmd line", output);
			AssertPng(Path.Combine(dir, "shot.png"), 1024, 120, false, Background);
			Assert.Equal(new byte[] { 4, (byte)'d', (byte)'o', (byte)'n', (byte)'e' }, File.ReadAllBytes(status));
		}

		[Fact]
		public void OrthoPairWithDumpsWritesBothShotsSceneInfoAndCubemaps()
		{
			string dir, output;
			int rc = Run(CubemapScene(), out dir, out output, 60000, "-orthoTop2", "-resolution=200x100", "-resolution2=64x48",
				"-secShotIncl=30", "-secShotRotY=20", "-bgColFirstShot=FF000080", "-autoCrop", "-dumpSceneInfo", "-dumpCubemaps");
			Assert.True(rc == 0, output);
			Assert.Contains("colFirstShotBg: RGBA(1.000, 0.000, 0.000, 0.502)", output);
			Assert.Contains("fDegIncl: 30\nfRotY: 20", output.Replace("\r", ""));
			// nothing is drawn, so the alpha mask leaves every pixel transparent and the crop keeps the full size
			AssertPng(Path.Combine(dir, "shot.png"), 200, 100, true, System.Drawing.Color.FromArgb(0));
			AssertPng(Path.Combine(dir, "shot-1.png"), 64, 48, true, System.Drawing.Color.FromArgb(0));

			// bounds of the 4x4 floor at y -0.5 and the cube of side 2 at (4, 1, 0)
			XmlDocument xml = new XmlDocument();
			xml.Load(Path.Combine(dir, "sceneInfo.xml"));
			XmlElement bounds = (XmlElement)xml.SelectSingleNode("/root/Scene/Bounds");
			float[] expected = { 7f, 2.5f, 4f, 1.5f, 0.75f, 0f };
			string[] names = { "size_x", "size_y", "size_z", "center_x", "center_y", "center_z" };
			for (int i = 0; i < names.Length; i++)
				Assert.Equal(expected[i], float.Parse(bounds.GetAttribute(names[i]), CultureInfo.InvariantCulture), 4);

			using (BinaryReader info = new BinaryReader(File.OpenRead(Path.Combine(dir, "cubemapInfo.bin"))))
			{
				Assert.Equal(1, info.ReadInt32());
				Assert.Equal(new[] { 1f, 2f, 3f }, new[] { info.ReadSingle(), info.ReadSingle(), info.ReadSingle() });
				Assert.Equal(info.BaseStream.Length, info.BaseStream.Position);
			}
			for (int i = 0; i < 24; i++)
				AssertPng(Path.Combine(dir, string.Format("cubemap_0_{0}_{1}.png", i / 6, i % 6)), 2, 2, false, System.Drawing.Color.FromArgb(255, i * 10, 100, 255 - i));
		}

		[Fact]
		public void FailedImportQuitsAndABadColourStopsInit()
		{
			string dir, output;
			// no scene file: the import fails and the screenshot run ends by itself
			Assert.Equal(0, Run(null, out dir, out output, 60000));
			Assert.Contains("calling Application.Quit()!", output);
			Assert.False(File.Exists(Path.Combine(dir, "shot.png")));

			// a colour that is not hex throws out of Init before the scene is loaded: the run waits for ever
			Assert.Equal(-1, Run(new PlaySceneSpec(), out dir, out output, 8000, "-bgColFirstShot=red"));
			Assert.Contains("FormatException", output);
			Assert.DoesNotContain("load from disk", output);
			Assert.False(File.Exists(Path.Combine(dir, "shot.png")));
		}

		/// <summary>The file-writing capture, called twice (as for the second shot) while the main camera has a skybox.</summary>
		[Fact]
		public void RepeatedCaptureKeepsOneSkyboxOnTheCaptureCamera()
		{
			App app = ViewerHost.StartWithScene(new PlaySceneSpec());
			Material sky = new Material(Shader.Find("Diffuse"));
			app.MainCameras[0].gameObject.AddComponent<Skybox>().material = sky;
			string dir = ViewerHost.TempDir();
			app.Controller.CaptureScene(Path.Combine(dir, "a.png"), 64, 48);
			app.Controller.CaptureScene(Path.Combine(dir, "b.png"), 32, 24);
			AssertPng(Path.Combine(dir, "b.png"), 32, 24, false, Background);
			Skybox[] boxes = app.Controller.m_CaptureCamera.GetComponents<Skybox>();
			Assert.Single(boxes);
			Assert.Same(sky, boxes[0].material);
		}

		/// <summary>RenderOffScreen (R switches it on) sits on a camera; destroying that camera frees its texture and material.</summary>
		[Fact]
		public void OffScreenTargetIsFreedWithItsCamera()
		{
			ViewerHost.StartInitialized();
			GameObject go = new GameObject("OffScreenCamera");
			go.AddComponent<Camera>();
			RenderOffScreen ros = go.AddComponent<RenderOffScreen>();
			ros.m_BltMatTmpl = new Material(Shader.Find("Diffuse"));
			Input.SetKey(KeyCode.R, true);
			ViewerHost.Frames(1);
			Input.SetKey(KeyCode.R, false);
			RenderTexture rt = ros.m_RenderTexture;
			Assert.True(rt != null && go.camera.targetTexture == rt);
			int materials = UnityEngine.Object.FindObjectsOfType(typeof(Material)).Length;
			UnityEngine.Object.Destroy(go);
			ViewerHost.Frames(1);
			Assert.True(rt == null);
			Assert.Equal(materials - 1, UnityEngine.Object.FindObjectsOfType(typeof(Material)).Length);
		}

		[Fact]
		public void ImporterOptionsDefaultCubemapAndMinAlphaTakeEffect()
		{
			App app = ViewerHost.StartInitialized();
			app.Importer.UseDefaultCubemap = true;  // what -useDefaultCubemap and -minAlpha=40 set
			SceneImporter.MinAlpha = 40;
			try
			{
				string scene = Path.Combine(ViewerHost.TempDir(), "scene.play");
				PlaySceneSpec spec = CubemapScene();
				spec.Materials[1].Diffuse = new[] { 1f, 1f, 1f, 0.05f };
				PlayWriter.Write(scene, spec);
				app.LoadPlayScene(scene);
				Assert.True(ViewerHost.RunUntil(() => app.Importer.State == SceneImporter.EnStatus.LOADED, 2000), app.Importer.ErrorDetail);
			}
			finally { SceneImporter.MinAlpha = 0; }
			Assert.Same(app.Importer.DEFAULT_CUBMAP, GameObject.Find("root/cube_(nid_2)").renderer.sharedMaterial.GetTexture("_Cube"));
			Assert.Equal(40f / 255f, GameObject.Find("root/floor_(nid_3)").renderer.sharedMaterial.GetColor("_Color").a, 5);
		}
	}
}
