/*
 * Checks viewer startup. A normal start logs app and GUI initialisation, loads localisation and
 * leaves the importer idle. A truncated loca.xml next to a temporary data folder is logged as a
 * parse failure, and the app stays uninitialised even after 30 frames.
 */
using System;
using System.IO;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartReadsAppXmlAndLocaThenInitialisesAppAndGui()
		{
			App app = null;
			string log = ViewerHost.CaptureLog(() => app = ViewerHost.StartInitialized());
			Assert.Contains("App init...", log);
			Assert.Contains("GUI Initialized", log);
			Assert.True(RyLocaManager.Instance.IsLoaded);
			Assert.Equal(SceneImporter.EnStatus.NONE, app.Importer.State);
		}

		[Fact]
		public void BrokenLocaXmlIsReportedAndInitWaits()
		{
			string dir = ViewerHost.TempDir();
			File.Copy(Path.Combine(ViewerHost.Dir, "app.xml"), Path.Combine(dir, "app.xml"));
			// The XML stops after an opening element, so it cannot be parsed.
			File.WriteAllText(Path.Combine(dir, "loca.xml"), "<Loca><Language code=\"de-DE\">");
			Application.dataPath = dir + "/Viewer_Data";
			try
			{
				App app = null;
				string log = ViewerHost.CaptureLog(() => { app = ViewerHost.Start(); ViewerHost.Frames(30); });
				Assert.False(app.IsAppInit);
				Assert.DoesNotContain("App init...", log);
				Assert.Contains("failed to parse loca.xml!", log);
			}
			finally { Application.dataPath = null; }
		}
	}
}
