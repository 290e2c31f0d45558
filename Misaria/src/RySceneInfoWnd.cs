/*
 * Scroll view that shows a frame rate and statistics of the loaded scene. Update counts frames and
 * turns the count into frames per second every half second. DrawScrollView places DrawInfoLines
 * inside the view's area and scroll view, and InfoWnd lays the same lines out in a fixed box
 * instead. DrawInfoLines draws only while playing with the importer in the LOADED state. It uses a
 * private copy of a named style, sets that copy's font size to 12 for the lines and restores it
 * afterwards.
 */
using UnityEngine;

/// <summary>
/// Ry scene info wnd.
/// </summary>
public class RySceneInfoWnd : RyGUIscrollView
{
	/// <summary>
	/// Frames counted since the last half-second sample.
	/// </summary>
	private int			m_FpsCnt			= 0;
	private	int			m_Fps				= 0;
	/// <summary>
	/// Seconds left until the next sample, counted down in Update.
	/// </summary>
	private	float		m_fFpsCheck			= 0;
    private GUIStyle	m_customStyle		= null;
	public string		m_CustomStyleName	= string.Empty;
	
	public override void Start()
	{
		m_fFpsCheck		= 0.0f;
        // Copies the looked-up style so the width stretch and the font size changes stay out of
        // the shared style.
        m_customStyle	= new GUIStyle(Misaria.RyGUIhelper.GetGuiStyle(ref m_CustomStyleName, this));
        m_customStyle.stretchWidth = true;
	}

	public override void Update()
	{
		base.Update();

		m_fFpsCheck -= Time.deltaTime;
		// Each sample covers half a second, so doubling the count gives frames per second: 31
		// frames give 62. A small overshoot carries into the next period (-0.02 becomes 0.48), but
		// past -0.5, after a long stall, the timer restarts at 0.5.
		if (m_fFpsCheck<0.0f)
		{
			if (m_fFpsCheck<-0.5f)	m_fFpsCheck=0.5f;
			else					m_fFpsCheck+=0.5f;		
			m_Fps=m_FpsCnt*2; m_FpsCnt=0;
		}
		// The count is raised after the check, so the frame that triggers a sample falls into the
		// next period.
		m_FpsCnt++;
	}

	protected override void DrawScrollView()
	{
        // Draw Gui-Window
        GUILayout.BeginArea(m_displayRect);
        // Begin the ScrollView
        Vector2 newScrollPosition	= (e.type == EventType.Layout) ? m_ScrollPosition + m_ScrollVelocity : m_ScrollPosition;
        newScrollPosition			= GUILayout.BeginScrollView(newScrollPosition);
        
		// Keeps the position returned by BeginScrollView, which includes the user's own scrolling.
		if (m_ScrollPosition!=newScrollPosition)
			m_ScrollPosition		= newScrollPosition;
		
		DrawInfoLines();
		
        GUILayout.EndScrollView();
        GUILayout.EndArea();
	}

	private void InfoWnd()
	{
        int sx = 350;
        // The box is 350 wide and at most 400 high, leaving 40 pixels for the top offset: a
        // 420-pixel screen gives 380.
        int sy = Mathf.Min(400,Screen.height-40);

        int boder = 15;
        // Left-aligned in IMS mode, otherwise right-aligned with a 10-pixel margin: on a
        // 1920-pixel screen x is 1560.
        int posx = (App.Instance.IsIMSMode) ? 10 : Screen.width - sx - 10;

        GUI.depth = 150;
        GUILayout.BeginArea(new Rect(posx, 40, sx, sy));
        GUILayout.Box(string.Empty, GUILayout.Width(sx), GUILayout.Height(sy));
        // The inner area is inset by half the border, 7 pixels after integer division, and is 15
        // pixels smaller than the box.
        GUILayout.BeginArea(new Rect(boder/2, boder/2, sx-boder, sy-boder));
        GUILayout.BeginVertical();

		DrawInfoLines();
		
        GUILayout.EndScrollView();
        GUILayout.EndVertical();
        GUI.enabled = true;
        GUILayout.EndArea();
        GUILayout.EndArea();
	}

	
	private void DrawInfoLines()
	{	
		if(Application.isPlaying && App.Instance.Importer.State == SceneImporter.EnStatus.LOADED)
        {
        	SceneImporter.SceneInf info= App.Instance.Importer.SceneInfo;
			// The style is reused on every draw, so its font size is saved here and restored after
			// the last line.
			int oldFontSize			= m_customStyle.fontSize;
			m_customStyle.fontSize	= 12;

      if (Camera.main != null)
			GUILayout.Label(string.Format("Fps: {0} ({1})", m_Fps, Camera.main.actualRenderingPath == RenderingPath.DeferredLighting ? "deferred" : "forw."), m_customStyle);

            GUILayout.Space(5);
            GUILayout.Label(string.Format("scenePolyCount: {0}"		, info.iScenePolys),m_customStyle);
            GUILayout.Space(20);
        	GUILayout.Label(string.Format("sceneName: {0}"			, info.strSceneName),m_customStyle);
            GUILayout.Label(string.Format("sceneFile: {0} {1}"      , info.strSceneFile, (info.bIPad2Export ? "(iPad2Export)" : string.Empty)), m_customStyle);
            GUILayout.Label(string.Format("fileVersion: {0}"        , info.iFileVersion),m_customStyle);
            GUILayout.Label(string.Format("preview files: {0}"		, info.iPreviewFiles),m_customStyle);
            // The exporter version is stored in thousandths: 1234 shows as v1.234.
            GUILayout.Label(string.Format("exportedWith: v{0:0.000} (build: {1} / {2})", (float) info.iFileCreatedWithExporterVersion / 1000 , info.iFileCreatedWithExporterBuildNr, info.bFileCreatedWith64Version ? "64bit" : "32bit"),m_customStyle);
	       	// The rate is the percentage saved: 300 compressed from 1000 gives 100 - 30 = 70.
	       	int cRatio = 100 - (int)(((float)info.uiCompressedSize * 100) / (float)info.uiUncompressedSize);
            // Sizes are shown in kb by integer division, dropping any remainder.
            GUILayout.Label(string.Format("fileSize (compr./uncompr):\n    {0} kb / {1} kb (rate: {2}%)"      , info.uiCompressedSize / 1024 , info.uiUncompressedSize / 1024 , cRatio),m_customStyle);
         	
            GUILayout.Space(15);
        	GUILayout.Label(string.Format("download-time: {0:0.0} s" , info.fDownloadTime),m_customStyle);		
        	GUILayout.Label(string.Format("creation-time: {0:0.0} s"	, info.fOpenTime),m_customStyle);
            GUILayout.Space(15);
            GUILayout.Label(string.Format("objectCount: {0}"		, info.iObjectCount), m_customStyle);
            GUILayout.Label(string.Format("problematicObjectCount: {0}"		, info.iObjectsProblematic), m_customStyle);
            GUILayout.Label(string.Format("cameraCount: {0}"		, info.iCameraCount),m_customStyle);
            GUILayout.Label(string.Format("lightSrcCount: {0}"		, info.iLightSrcCount),m_customStyle);
            GUILayout.Label(string.Format("objectsWithCubemapCount: {0}",	info.iObjectsWithCubeMap),m_customStyle);
			GUILayout.Label(string.Format("planarMirrowObjectCount: {0}",	info.iPlanarMirrowObjCnt),m_customStyle);
            GUILayout.Label(string.Format("planarMirrowsRendered: {0}",	MirrorReflection.ms_Rendered),m_customStyle);
        	GUILayout.Space(15);
			GUILayout.Label(string.Format("textureCount: {0}"		, info.iTextureCount),m_customStyle);
			// Bytes become mb by integer division: 5,500,000 bytes shows as 5.
			GUILayout.Label(string.Format("used textureSize: {0} mb", info.iTextureSize / 1024/1024),m_customStyle);
        	GUILayout.Label(string.Format("lightmapCount: {0}"		, info.iLightmapCount),m_customStyle);
			// Lightmap details appear only when the scene has at least one lightmap.
			if (info.iLightmapCount > 0)
			{
				GUILayout.Label(string.Format("lightmapSize: {0} mb"	, info.iLightmapSize / 1024/1024),m_customStyle);
				GUILayout.Label(string.Format("lightmapSurfaceArea: {0:0.00} m\xB2"			, info.fLightmapRenderedSurfaceArea),m_customStyle);
				GUILayout.Label(string.Format("(sceneSurfaceArea: {0:0.00} m\xB2)"			, info.fSceneSurfaceArea),m_customStyle);
				GUILayout.Label(string.Format("lightmapRender pixelPerMeter: {0}"			, info.iLightmapRenderedPixelPerMeter),m_customStyle);
				GUILayout.Label(string.Format("lightmapRender sampleCount: {0} ({1})"		, info.iLightmapRenderedSamples, info.bLightmapRenderedAO ? "using AO" : "no AO"),m_customStyle);
				GUILayout.Label(string.Format("lightmapFormat: {0}"                     , info.LightmapImageFormat),m_customStyle);
				GUILayout.Label(string.Format("objectsDoubleLightmapped: {0}"               , info.iObjectsDoubleLm),m_customStyle);
				GUILayout.Label(string.Format("doubleLmTextureSize: {0} mb"                 , info.iSizeUsedForDoubleLm / 1024 / 1024),m_customStyle);

			}
			GUILayout.Space(15);
			GUILayout.Label(string.Format("materialCount: {0}"		, info.iMaterialCount),m_customStyle);
        	GUILayout.Space(15);	
        	GUILayout.Label(string.Format("meshCount (shared): {0}"	    , info.iMeshCountShared),m_customStyle);
        	GUILayout.Label(string.Format("meshCount (scene.): {0}"	    , info.iMeshCountScene),m_customStyle);
	     	GUILayout.Label(string.Format("meshPolyCount: {0}"	, info.iMeshPolys),m_customStyle);
        	// Float division keeps the fraction for the two-decimal format, unlike the integer
        	// sizes above.
        	GUILayout.Label(string.Format("meshSize: {0:0.00} mb"	, info.iMeshSize/1024f/1024f),m_customStyle);
			GUILayout.Space(30);
			if (App.Instance.IsViewerTool)
			{
				GUILayout.Label(string.Format("Play-ViewerTool: V{0}", Version.VersionStr), m_customStyle);
			}
			else
			{
				GUILayout.Label(string.Format("PLAY: V{0}", Version.VersionStr), m_customStyle);
				
			}
            GUILayout.Label(string.Format("(c) Example Software 2012-2014"), m_customStyle);
			m_customStyle.fontSize				= oldFontSize;
        }
	}
}
