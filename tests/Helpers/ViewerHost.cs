using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Helpers
{
	/// <summary>Starts the viewer through the example host, in this process or as Viewer.exe under mono.</summary>
	public static class ViewerHost
	{
		public static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		/// <summary>A fresh engine with the host's scene; returns the App.</summary>
		public static App Start()
		{
			Engine.Reset();
			return Program.BuildScene();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.RunFrame();
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Engine.RunFrame();
			}
			return condition();
		}

		/// <summary>Moves the mouse to p (GUI space, y down), holds the button there for some frames and releases it.</summary>
		public static void Press(Vector2 p, int frames = 1, int button = 0)
		{
			Input.mousePosition = new Vector3(p.x, Screen.height - p.y, 0f);
			Frames(1);
			Input.SetMouseButton(button, true);
			Event.Enqueue(new Event { type = EventType.MouseDown, button = button, mousePosition = p });
			Frames(frames);
			Input.SetMouseButton(button, false);
			Event.Enqueue(new Event { type = EventType.MouseUp, button = button, mousePosition = p });
			Frames(1);
		}

		/// <summary>Starts the viewer and runs frames until App.Init has run.</summary>
		public static App StartInitialized()
		{
			App app = Start();
			Assert.True(RunUntil(() => app.IsAppInit, 20), "App.Init did not run");
			return app;
		}

		/// <summary>Writes the scene into a new temporary folder; returns the file's path.</summary>
		public static string WriteScene(PlaySceneSpec spec)
		{
			string path = Path.Combine(TempDir(), "scene.play");
			PlayWriter.Write(path, spec);
			return path;
		}

		/// <summary>Starts the viewer and loads the scene through App.LoadPlayScene until it is LOADED.</summary>
		public static App StartWithScene(PlaySceneSpec spec, int maxFrames = 600)
		{
			string path = WriteScene(spec);
			App app = StartInitialized();
			app.LoadPlayScene(path);
			Assert.True(RunUntil(() => app.Importer.State == SceneImporter.EnStatus.LOADED, maxFrames), "scene not loaded");
			return app;
		}

		/// <summary>What the run prints (the stand-in's Debug.Log writes to the console).</summary>
		public static string CaptureLog(Action run)
		{
			TextWriter old = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try { run(); }
			finally { Console.SetOut(old); }
			return log.ToString();
		}

		/// <summary>Runs Viewer.exe under mono with the given options; returns its exit code and output.</summary>
		public static int RunProcess(out string output, int timeoutMs, params string[] args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "Viewer.exe " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
			{
				WorkingDirectory = Dir,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (Process p = Process.Start(psi))
			{
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> outp = p.StandardOutput.ReadToEndAsync();
				bool bExited = p.WaitForExit(timeoutMs);
				if (!bExited)
					p.Kill();
				output = outp.Result + err.Result;
				return bExited ? p.ExitCode : -1;
			}
		}

		/// <summary>A new empty folder for a test's files.</summary>
		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
