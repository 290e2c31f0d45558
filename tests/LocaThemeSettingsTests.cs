/*
 * Checks localisation, GUI theming and user settings. The loca tests write app.xml and loca.xml
 * variants into a temporary folder and point Application.dataPath at a Viewer_Data folder under
 * it, so the viewer reads them from there; each of them resets dataPath in finally. They cover the
 * start language, switching language through Web_SelectLanguage, a retry after a failed load, and
 * each error message of LocaLoader. The theme tests check how scene GUI colours and colour strings
 * become skin and element colours, and the last two check user settings parsing, also under a
 * German culture whose decimal separator is a comma.
 */
using System;
using System.Globalization;
using System.IO;
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LocaThemeSettingsTests
	{
		static RyGUIelement Element(string name)
		{
			return RyGUImanager.Instance.Elements.Find(e => e.name == name);
		}

		[Fact]
		public void AppXmlLanguageLoadsAndSelectingAnotherPushesTextsIntoElements()
		{
			string dir = ViewerHost.TempDir();
			// A plain text replace of the quoted code switches the start language to en-US; it
			// changes nothing if app.xml has no "de-DE".
			File.WriteAllText(Path.Combine(dir, "app.xml"), File.ReadAllText(Path.Combine(ViewerHost.Dir, "app.xml")).Replace("\"de-DE\"", "\"en-US\""));
			File.Copy(Path.Combine(ViewerHost.Dir, "loca.xml"), Path.Combine(dir, "loca.xml"));
			// The viewer finds app.xml and loca.xml in the parent of dataPath, so the Viewer_Data
			// folder itself is never created.
			Application.dataPath = dir + "/Viewer_Data";
			try
			{
				App app = ViewerHost.StartInitialized();
				// the start's camera settings texts and the question's buttons
				string[] names = { "Popup_CameraSettings", "SensibilityLabel", "ObjectCollision", "OnFoot", "ResetCamera", "Yes", "No" };
				string[] en = { "Camera settings", "Camera sensitivity", "Object collisions", "Walk", "Back to start position", "Yes", "No" };
				string[] de = { "Kameraeinstellungen", "Kameraempfindlichkeit", "Objektkollisionen", "Zu Fuß", "Zur Startposition", "Ja", "Nein" };
				Assert.Equal(en, Array.ConvertAll(names, n => ((RyGUIstyledElement)Element(n)).LocaText));
				Assert.Equal("Scene loaded.", Loca.GetStr(Loca.Id.MSG_SCENE_LOADED));

				// No frames run between the switch and the checks, so the call itself must rewrite
				// the texts of elements already built.
				app.Web_SelectLanguage("de-DE");
				Assert.Equal("de-DE", RyLocaManager.Instance.CountryCode);
				Assert.Equal(de, Array.ConvertAll(names, n => ((RyGUIstyledElement)Element(n)).LocaText));
				Assert.Equal("Entpacken", Loca.GetStr(Loca.Id.INFO_CREATION_STEP_NONE, 2));
				// A missing id comes back as the id in angle brackets, not as null or empty.
				Assert.Equal("<TXT_MISSING>", RyLocaManager.Instance.GetLocaText("TXT_MISSING"));
			}
			finally { Application.dataPath = null; }
		}

		[Theory]
		[InlineData(false)]		// the app.xml's language is not in loca.xml
		[InlineData(true)]		// loca.xml cannot be read at the start
		public void AFailedLocaLoadLetsALaterLanguageChoiceLoad(bool bFileMissing)
		{
			string dir = ViewerHost.TempDir();
			File.WriteAllText(Path.Combine(dir, "app.xml"), File.ReadAllText(Path.Combine(ViewerHost.Dir, "app.xml")).Replace("\"de-DE\"", "\"fr-FR\""));
			if (!bFileMissing)
				File.Copy(Path.Combine(ViewerHost.Dir, "loca.xml"), Path.Combine(dir, "loca.xml"));
			Application.dataPath = dir + "/Viewer_Data";
			try
			{
				App app = ViewerHost.Start();
				ViewerHost.Frames(5);
				// Either way the start language cannot be loaded, so App.Init stays pending
				// through these five frames.
				Assert.False(app.IsAppInit);
				if (bFileMissing)
					File.Copy(Path.Combine(ViewerHost.Dir, "loca.xml"), Path.Combine(dir, "loca.xml"));
				app.Web_SelectLanguage("en-US");
				Assert.True(ViewerHost.RunUntil(() => app.IsAppInit, 20));
				Assert.Equal("Camera settings", ((RyGUIstyledElement)Element("Popup_CameraSettings")).LocaText);
			}
			finally { Application.dataPath = null; }
		}

		/// <summary>
		/// A valid language put ahead of a broken one in some cases below, which shows that a fault
		/// in a later language still fails the whole load.
		/// </summary>
		const string Lang = "<Language code=\"de-DE\"><Entries><LocaEntry id=\"A\"><Text>a</Text></LocaEntry></Entries></Language>";

		[Theory]
		[InlineData("<Texts>" + Lang + "</Texts>", "root node 'Loca' not found!")]
		[InlineData("<Loca></Loca>", "no languages found!")]
		[InlineData("<Loca>" + Lang + "<Language><Entries/></Language></Loca>", "missing 'code' attribute in language")]
		[InlineData("<Loca>" + Lang + "<Language code=\"en-US\"><Info/><Entries/></Language></Loca>", "missing 'entries' node")]
		[InlineData("<Loca><Language code=\"de-DE\"><Entries><LocaEntry><Text>a</Text></LocaEntry></Entries></Language></Loca>", "missing 'id' attribute in LocaEntry")]
		[InlineData("<Loca><Language code=\"de-DE\"><Entries><LocaEntry id=\"A\"><Text>a</Text></LocaEntry><LocaEntry id=\"A\"><Text>b</Text></LocaEntry></Entries></Language></Loca>", "loca id 'A' is defined twice!")]
		[InlineData("<Loca><Language code=\"de-DE\"><Entries><LocaEntry id=\"A\"/></Entries></Language></Loca>", "no text section found for id 'A'")]
		public void BadLocaDocumentFailsTheLoadWithItsMessage(string xml, string message)
		{
			LocaLoader loader = new LocaLoader();
			Assert.False(loader.Load(RyXmlDocument.LoadFromString(xml), string.Empty));
			Assert.Equal(message, loader.Err);
			// A failed load keeps no languages, not even those parsed before the fault.
			Assert.Empty(loader.Languages);
		}

		[Fact]
		public void SceneGuiColoursThemeTheSkinStylesAndTheElements()
		{
			// Three distinct colours, so each of ~B (bg), ~F (fg) and ~T (txt) maps to a value
			// that can be told apart.
			Color fg = new Color(0.9f, 0.6f, 0.3f, 1f), bg = new Color(0.2f, 0.4f, 0.6f, 0.8f), txt = new Color(0.1f, 0.7f, 0.5f, 1f);
			App app = ViewerHost.StartWithScene(new PlaySceneSpec { ColGuiMain = new[] { fg.r, fg.g, fg.b, fg.a }, ColGuiBg = new[] { bg.r, bg.g, bg.b, bg.a }, ColGuiOutlFnt = new[] { txt.r, txt.g, txt.b, txt.a } }, 300);

			// app.xml's BTN_Default: normal ~T, hover ~F, active FFFFFFFF, toggled ~B, toggled_hover ~F
			GUIStyle style = RyGUImanager.Instance.m_Skin.FindStyle("BTN_Default");
			// focused and onFocused carry the toggled and toggled_hover states named in the
			// comment above.
			Assert.Equal(new[] { txt, fg, Color.white, bg, fg }, new[] { style.normal.textColor, style.hover.textColor, style.active.textColor, style.focused.textColor, style.onFocused.textColor });
			RyGUIbutton button = (RyGUIbutton)Element("OpenFile");
			Assert.True(button.Themed);
			// The normal state's background holds three colours, here bg, fg and txt in that
			// order.
			Assert.Equal(new[] { bg, fg, txt }, button.ThemeStyle.StyleDef.GetStateDef(Misaria.EnElementGUIstate.normal).background);
		}

		[Theory]
		[InlineData("~B", 0.2f, 0.4f, 0.6f, 0.8f)]
		[InlineData("~F", 0.9f, 0.6f, 0.3f, 1f)]
		[InlineData("~T", 0.1f, 0.7f, 0.5f, 1f)]
		[InlineData("80FF3300", 1f, 0.2f, 0f, 128 / 255f)]
		[InlineData("00FF3300", 1f, 0.2f, 0f, 1f)]		// alpha 00 counts as opaque
		[InlineData("~X", 1f, 0f, 1f, 1f)]				// unknown scene colour: magenta
		[InlineData("red", 0f, 0f, 0f, 0f)]				// no hex: transparent black
		public void ColourDefinitionRules(string definition, float r, float g, float b, float a)
		{
			ViewerHost.Start();
			// Background, foreground and text in that order, the values that ~B, ~F and ~T give in
			// the cases above.
			RyGUImanager.Instance.Themer.SetThemeColors(new Color(0.2f, 0.4f, 0.6f, 0.8f), new Color(0.9f, 0.6f, 0.3f, 1f), new Color(0.1f, 0.7f, 0.5f, 1f));
			RyXmlNode styleNode = RyXmlDocument.LoadFromString("<Style name=\"S\"><State name=\"hover\"><TextColor>" + definition + "</TextColor></State></Style>").Root;
			// Hex is read as AARRGGBB: in 80FF3300, 80 gives alpha 128/255, FF red 1, 33 green
			// 51/255 = 0.2 and 00 blue 0.
			Assert.Equal(new Color(r, g, b, a), new RyGUIthemeStyleDef(styleNode).GetStateDef(Misaria.EnElementGUIstate.hover).textColor);
		}

		[Fact]
		public void UserSettingsXmlSetsTheGuiScaleEmptyResetsWrongRootKeeps()
		{
			App app = ViewerHost.StartInitialized();
			AppUserSettings settings = app.AppUserSettings;
			Assert.True(settings.ReadAppUserSettings("<root version=\"1000\"><AppUserSettings guiScaleFactor=\"1.5\"/></root>"));
			Assert.Equal(1.5f, settings.GUISCALE_FACTOR);
			Assert.Equal(1f, RyGUImanager.Instance.GUIscaleFactor);	// desktop: the manager keeps 1.0

			// A root not named root fails the read and leaves the 1.5 from before.
			Assert.False(settings.ReadAppUserSettings("<settings><AppUserSettings guiScaleFactor=\"2\"/></settings>"));
			Assert.Equal(1.5f, settings.GUISCALE_FACTOR);

			// An empty string also fails, but resets the factor to 1.
			Assert.False(settings.ReadAppUserSettings(string.Empty));
			Assert.Equal(1f, settings.GUISCALE_FACTOR);
		}

		[Fact]
		public void XmlNumbersKeepTheirDotUnderAGermanLocale()
		{
			PlaySceneSpec spec = new PlaySceneSpec();
			spec.Nodes[1].Position = new[] { 0f, 0.25f, 0f };	// the cube's top at 0.75 over the floor at -0.5
			App app = ViewerHost.StartWithScene(spec);
			CultureInfo old = CultureInfo.CurrentCulture;
			// The culture changes only after the scene load, so just the settings read and the
			// dump run under de-DE; finally restores it so later tests on this thread do not
			// inherit it.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.True(app.AppUserSettings.ReadAppUserSettings("<root version=\"1000\"><AppUserSettings guiScaleFactor=\"1.5\"/></root>"));
				Assert.Equal(1.5f, app.AppUserSettings.GUISCALE_FACTOR);
				string dir = ViewerHost.TempDir() + Path.DirectorySeparatorChar;
				app.Importer.DumpSceneInfo(dir);
				// size_y is the height from the floor at -0.5 to the cube's top at 0.75, 1.25, and
				// must keep its dot although de-DE writes 1,25.
				Assert.Contains("size_y=\"1.25\"", File.ReadAllText(dir + "sceneInfo.xml"));
			}
			finally { CultureInfo.CurrentCulture = old; }
		}
	}
}
