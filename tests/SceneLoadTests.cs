/*
 * Loads play scenes end to end and checks the result. Each test builds a PlaySceneSpec, writes it
 * to a file with ViewerHost.WriteScene and loads it through the App. It then checks the importer's
 * State, Error and SceneInfo, and the GameObjects created under /root. Load starts an initialised
 * viewer, calls LoadPlayScene and runs frames until the importer ends in LOADED or ERR, and it
 * returns the captured log so tests can also check logged messages. Node looks objects up by
 * absolute path, so it only finds objects under the loaded /root node.
 */
using System;
using System.IO;
using System.Threading;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SceneLoadTests
	{
		/// <summary>Starts the viewer, loads the file through App.LoadPlayScene and runs frames until the import ends.</summary>
		static App Load(string path, out string log)
		{
			App app = ViewerHost.StartInitialized();
			log = ViewerHost.CaptureLog(() =>
			{
				app.LoadPlayScene(path);
				// RunUntil returning false fails the test here. ERR counts as an end as well as
				// LOADED, so the broken-file tests can share this helper and then check the error.
				Assert.True(ViewerHost.RunUntil(() => app.Importer.State == SceneImporter.EnStatus.LOADED || app.Importer.State == SceneImporter.EnStatus.ERR));
			});
			return app;
		}

		static GameObject Node(string name)
		{
			// Node names carry their id suffix, such as cube_(nid_2). GameObject.Find returns null
			// when no object matches, and several tests assert exactly that for removed nodes.
			return GameObject.Find("/root/" + name);
		}

		[Fact]
		public void PolyCountsCountTrianglesNotIndices()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Meshes[1] = PlayMesh.Cube(2, 1f);	// the floor becomes a second box
			// Adds a third box as mesh 3 and gives it node 6 under node 1, so the scene holds
			// three boxes.
			spec.Meshes.Add(PlayMesh.Cube(3, 1f));
			spec.Nodes.Add(new PlayNode { Id = 6, ParentId = 1, Name = "box3", MeshId = 3, MaterialId = 1 });
			SceneImporter.SceneInf info = ViewerHost.StartWithScene(spec).Importer.SceneInfo;
			// Each box has 36 indices, which is 12 triangles, so three boxes give 36 triangles.
			// Summing indices instead of triangles would give 108, which is what these asserts
			// rule out.
			Assert.Equal(36, info.iScenePolys);
			Assert.Equal(36, info.iMeshPolys);
		}

		[Fact]
		public void StartLoadsPlaySceneWithItsObjectsAndCallsPrepareAndReady()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Textures[0].Linear = true;          // a raw texture that is not linear is made unreadable by Apply
			string log;
			App app = Load(ViewerHost.WriteScene(spec), out log);
			SceneImporter imp = app.Importer;
			Assert.Equal(SceneImporter.EnError.NONE, imp.Error);
			Assert.Equal(SceneImporter.EnStatus.LOADED, imp.State);

			GameObject cube = Node("cube_(nid_2)");
			Assert.Equal(24, cube.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			// 36 indices make 12 triangles, two for each of the cube's six faces.
			Assert.Equal(36, cube.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
			Material mat = cube.renderer.sharedMaterial;
			// StartsWith is used because the copied material's name may carry text after this
			// prefix.
			Assert.StartsWith("cube_mat_cpy", mat.name);
			Texture2D raw = (Texture2D)mat.GetTexture("_MainTex");
			Assert.Equal(Color.red, raw.GetPixel(0, 1));        // first pixel in the file is the top left one
			Assert.Equal(Color.white, raw.GetPixel(0, 0));
			Texture2D png = (Texture2D)Node("floor_(nid_3)").renderer.sharedMaterial.GetTexture("_MainTex");
			// Comparing as Color32 avoids float rounding: the stored green byte 128 reads back as
			// roughly 0.502.
			Assert.Equal(new Color32(0, 128, 0, 255), (Color32)png.GetPixel(0, 1));
			Assert.Equal(-0.5f, Node("floor_(nid_3)").transform.position.y);
			Light light = Node("light_(nid_4)").GetComponent<Light>();
			Assert.Equal(LightType.Point, light.type);
			Assert.Equal(new Vector3(2f, 3f, -2f), light.transform.position);

			// the camera node is taken into CamList and, having no children, removed
			Assert.Single(imp.CamList);
			Assert.Equal(new Vector3(0f, 1f, -5f), imp.CamList[0].pos);
			Assert.Null(Node("camera_(nid_5)"));
			// OnScenePrepare put the user camera on the file's camera, OnSceneReady coloured the theme
			Assert.Equal(new Vector3(0f, 1f, -5f), Camera.main.transform.position);
			Assert.Contains("OnSceneReady", log);
			// The background theme colour is taken from the importer's ColGuiBg, so the test
			// compares against that value rather than a literal.
			Assert.Equal(imp.ColGuiBg, RyGUImanager.Instance.Themer.ThemeColor_Background);
			Assert.Equal(new Color(0.9f, 0.8f, 0.7f, 1f), RyGUImanager.Instance.Themer.ThemeColor_Foreground);
		}

		[Fact]
		public void SecondFileReplacesFirstAndWebLoadRefusesOtherPaths()
		{
			string log;
			App app = Load(ViewerHost.WriteScene(new PlaySceneSpec()), out log);
			PlaySceneSpec second = new PlaySceneSpec { SceneName = "second" };
			// Drops the node at index 2, the floor, so the second scene can be told apart by its
			// missing floor.
			second.Nodes.RemoveAt(2);
			string path = ViewerHost.WriteScene(second);

			// A path with a different extension is refused. The importer stays LOADED and still
			// reports the first scene's name.
			app.Web_LoadPaletteScene(Path.ChangeExtension(path, ".txt"));
			Assert.Equal(SceneImporter.EnStatus.LOADED, app.Importer.State);
			Assert.Equal("test scene", app.Importer.SceneInfo.strSceneName);

			app.Web_LoadPaletteScene(path);
			Assert.True(ViewerHost.RunUntil(() => app.Importer.State == SceneImporter.EnStatus.LOADED));
			Assert.Equal("second", app.Importer.SceneInfo.strSceneName);
			// Exactly one object named root exists, so the first scene's hierarchy was destroyed
			// and not kept beside the new one.
			Assert.Single(((GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject))), go => go.name == "root");
			Assert.NotNull(Node("cube_(nid_2)"));
			Assert.Null(Node("floor_(nid_3)"));
		}

		/// <summary>Deflate (method 1) is unpacked on a worker thread; before 1017 nodes are read recursively.</summary>
		[Theory]
		[InlineData(1, 1026)]
		[InlineData(0, 1016)]
		public void CompressionAndVersionBranchesLoadTheSameScene(int compression, int version)
		{
			string log;
			App app = Load(ViewerHost.WriteScene(new PlaySceneSpec { Compression = compression, Version = version }), out log);
			Assert.Equal(SceneImporter.EnStatus.LOADED, app.Importer.State);
			Assert.Equal(version, app.Importer.SceneInfo.iFileVersion);
			// Only the deflate branch logs "decompressing", so the log shows which branch ran.
			Assert.Equal(compression == 1, log.Contains("decompressing"));
			// The file has cube, floor, light and camera under root. The camera is moved into
			// CamList and removed, which leaves 3 children.
			Assert.Equal(3, GameObject.Find("/root").transform.childCount);
			Assert.Equal(4, Node("floor_(nid_3)").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
			Assert.Single(app.Importer.CamList);
		}

		/// <summary>A reflective object without a pregenerated cubemap: one is rendered and blurred on two threads, and the load waits for both.</summary>
		[Fact]
		public void GeneratedCubemapBlurEndsEveryLoad()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			// A nonzero shininess makes the cube's material reflective, which starts the cubemap
			// generation described above.
			spec.Materials[0].Shininess = 0.5f;
			string path = ViewerHost.WriteScene(spec);
			App app = ViewerHost.StartInitialized();
			Screen.SetResolution(64, 64, false);	// the smallest cubemap (32), whose blur threads end soonest
			try
			{
				// Five loads in a row check that each load waits for its own blur threads and that
				// no earlier load's threads block a later one.
				for (int i = 0; i < 5; i++)
				{
					app.LoadPlayScene(path);
					// The sleep gives the blur threads real time between frames. The bound keeps a
					// hung load from stalling the test.
					Assert.True(ViewerHost.RunUntil(() => { Thread.Sleep(2); return app.Importer.State == SceneImporter.EnStatus.LOADED; }, 2000), "load " + i);
				}
			}
			finally { Screen.SetResolution(1024, 768, false); }
		}

		[Fact]
		public void MeshNodeWithoutMaterialLoads()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			// MaterialId 0 leaves the mesh node without a material. The renderer's sharedMaterial
			// is then null and no exception is logged.
			spec.Nodes[1].MaterialId = 0;
			string log;
			App app = Load(ViewerHost.WriteScene(spec), out log);
			Assert.Equal(SceneImporter.EnStatus.LOADED, app.Importer.State);
			Assert.Null(Node("cube_(nid_2)").renderer.sharedMaterial);
			Assert.DoesNotContain("Exception", log);
		}

		/// <summary>The cloth turnover shown after a load (a web player's transition) swings the handle back from 0 on each run.</summary>
		[Fact]
		public void ClothTurnoverSwingsAgainOnItsSecondRun()
		{
			App app = ViewerHost.StartInitialized();
			// The effect's object references are filled with bare GameObjects so InitFx has a
			// cloth, lights, ground and handle to move.
			ClothFxTurnover fx = app.Importer.m_ClothFxTurnover.GetComponent<ClothFxTurnover>();
			fx.m_Cloth = new GameObject("Cloth");
			fx.m_Cloth.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			fx.m_Cloth.AddComponent<InteractiveCloth>();
			fx.m_Holder = new GameObject("Holder");
			fx.m_Light = new GameObject("Light");
			fx.m_LightBack = new GameObject("LightBack");
			fx.m_Ground = new GameObject("Ground");
			fx.m_Handle = new GameObject("Handle");
			// Two runs, because the second InitFx must restart the swing from its start position
			// rather than continue from where the first run ended.
			for (int run = 0; run < 2; run++)
			{
				fx.InitFx();
				// Read after InitFx, so z0 is the handle's start position for this run.
				float z0 = fx.m_Handle.transform.localPosition.z;
				ViewerHost.Frames(30);
				Assert.True(fx.m_Handle.transform.localPosition.z < z0, "run " + run);	// the swing goes back first
				ViewerHost.Frames(200);
				// ExitFx ends the run so the next InitFx starts from a stopped effect.
				fx.ExitFx();
			}
		}

		/// <summary>
		/// Maps each kind of broken file to the error the importer must report. The kinds are
		/// applied to the spec or the written file below.
		/// </summary>
		public static TheoryData<string, SceneImporter.EnError> Broken = new TheoryData<string, SceneImporter.EnError>
		{
			{ "missing", SceneImporter.EnError.FILE_NOT_FOUND },
			{ "footprint", SceneImporter.EnError.INVALID_FILE },
			{ "version", SceneImporter.EnError.NONCOMPATIBLE_VERSION },
			{ "marker111", SceneImporter.EnError.INVALID_FILE },
			{ "checkmark", SceneImporter.EnError.CORRUPT_FILE },
			{ "truncated", SceneImporter.EnError.CORRUPT_FILE },
			{ "truncatedDeflate", SceneImporter.EnError.CORRUPT_FILE },
			{ "material", SceneImporter.EnError.CORRUPT_FILE },
		};

		[Theory]
		[MemberData(nameof(Broken))]
		public void BrokenFileEndsInErrWithTheImportersErrorAndALoggedReason(string kind, SceneImporter.EnError expected)
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			switch (kind)
			{
				case "footprint": spec.Footprint = 0x12345678; break;
				case "version": spec.Version = SceneImporter.WEBPACKAGE_COMP_VERSION_MAX + 1; break;
				case "marker111": spec.Marker111 = 112; break;
				case "checkmark": spec.CorruptCheckMark = PlaySection.Meshes; break;
				// Deflate with no other change, and the truncation below then cuts the compressed
				// data short.
				case "truncatedDeflate": spec.Compression = 1; break;
				case "material": spec.Nodes[1].MaterialId = 9; break;
			}
			string path = ViewerHost.WriteScene(spec);
			// The file is deleted after it is written, so the path is valid but nothing is there.
			if (kind == "missing")
				File.Delete(path);
			// Both truncated kinds cut the last 16 bytes off the file.
			if (kind.StartsWith("truncated"))
				PlayWriter.TruncateFile(path, (int)new FileInfo(path).Length - 16);

			string log;
			App app = Load(path, out log);
			Assert.Equal(SceneImporter.EnStatus.ERR, app.Importer.State);
			Assert.Equal(expected, app.Importer.Error);
			// The importer's ErrorDetail must also appear in the log, so every failure leaves a
			// logged reason.
			Assert.Contains(app.Importer.ErrorDetail, log);
		}
	}
}
