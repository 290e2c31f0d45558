/*
 * Draws a scrollable statistics window for the loaded scene, reading the importer's SceneInfo on
 * each GUI pass, and reports whether the mouse is over it. Update keeps a half-second frame
 * counter. OnGUI clears the mouse-over flag on repaint, lays out the box, tests the mouse against
 * it and fills the scroll view through DrawInfoLines. Other code can read MouseOverGui to tell
 * whether the pointer is over this window.
 */
using UnityEngine;

public class SceneInfoWnd : MonoBehaviour
{
	public GUISkin		m_Skin;

	private Vector2		m_InfoScrollPos= Vector2.zero;
	private int			m_FpsCnt = 0;
	private int			m_Fps = 0;
	private float		m_fFpsCheck = 0;
    /// <summary>
    /// Recomputed on each repaint event: OnGUI clears it first and CheckGuiMouseOver then sets it.
    /// </summary>
    private bool        m_bMouseOverGui = false;
	
	public bool			MouseOverGui
	{
		// A disabled component never reports the mouse as over it. Without this check the last
		// flag would linger, because OnGUI stops running while disabled.
		get{ return ( m_bMouseOverGui && enabled );}
	}

	void Start()
    {
		m_fFpsCheck = 0;
	}
	
	void Update()
	{
		m_fFpsCheck -= Time.deltaTime;
		// Same half-second window as the frame counter: the frame count times 2 gives frames per
		// second, and an overshoot beyond 0.5 s restarts the timer at 0.5 s.
		if(m_fFpsCheck < 0)
		{
			if(m_fFpsCheck < -0.5f)
				m_fFpsCheck = 0.5f;
			else
				m_fFpsCheck += 0.5f;
			m_Fps = m_FpsCnt * 2;
			m_FpsCnt = 0;
		}
		m_FpsCnt++;
	}

	void OnGUI()
    {
		GUI.skin = m_Skin;

        if (Event.current.type == EventType.repaint)
        {
            m_bMouseOverGui = false;
        }

		InfoWnd();
    }

    void CheckGuiMouseOver()
    {
        // GetLastRect only holds real layout rectangles during repaint, so the test is limited to
        // that event. The rect and mousePosition are both in the current area's coordinates.
        if (Event.current.type == EventType.repaint)
        {
            if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
            {
                m_bMouseOverGui = true;
            }
        }
    }
	
	void InfoWnd()
	{
		int iBoxWdt = 350;
		// Capped at 400 px, but shrinks on short screens so the window, which starts at y = 40,
		// stays on screen; e.g. a 300 px screen height gives 260.
		int iBoxHgt = Mathf.Min(400, Screen.height - 40);

        int iBorderSize = 15;
        // IMS mode puts the window 10 px from the left edge, otherwise 10 px from the right; e.g.
        // on a 1920 px wide screen, x = 1920 - 350 - 10 = 1560.
        int boxX = App.Instance.IsIMSMode ? 10 : Screen.width - iBoxWdt - 10; 

        GUI.depth = 150;
		GUILayout.BeginArea(new Rect(boxX,40, iBoxWdt, iBoxHgt));

		GUILayout.Box(string.Empty, GUILayout.Width(iBoxWdt), GUILayout.Height(iBoxHgt));

        // Called right after the Box so that GetLastRect refers to the box background covering the
        // whole window.
        CheckGuiMouseOver();
		
		// gui-box left and top edges = 15 -- right and bottom edges = 15
		GUILayout.BeginArea(new Rect(iBorderSize/2, iBorderSize/2, iBoxWdt - iBorderSize, iBoxHgt - iBorderSize));
		
		GUILayout.BeginVertical();

		/// scroll view
		m_InfoScrollPos = GUILayout.BeginScrollView(m_InfoScrollPos, false, false, GUILayout.Width(iBoxWdt - iBorderSize));
		
		DrawInfoLines();
		
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		
		GUI.enabled = true;
        
		GUILayout.EndArea();
		GUILayout.EndArea();
	}

    void DrawInfoLines()
    {
		SceneImporter.SceneInf	infBuffer = App.Instance.Importer.SceneInfo;
		// The style's font size is saved here, forced to 12 for these lines and restored at the
		// end, so other drawing with the same style keeps its size.
		int fontSizeBuffer = m_Skin.customStyles[0].fontSize;
		
		m_Skin.customStyles[0].fontSize = 12;

		if(Camera.main != null)
		{
			// Shows the rendering path the main camera actually uses, deferred or forward.
			GUILayout.Label(string.Format("Fps: {0} ({1})", m_Fps, (Camera.main.actualRenderingPath == RenderingPath.DeferredShading ? "deferred" : "forw.")), m_Skin.customStyles[0]);
		}
		
		GUILayout.Space(5);
		GUILayout.Label(string.Format("scenePolyCount: {0}",	infBuffer.iScenePolys), m_Skin.customStyles[0]);
		
		GUILayout.Space(20);
		GUILayout.Label(string.Format("sceneName: {0}",			infBuffer.strSceneName), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("sceneFile: {0} {1}",		infBuffer.strSceneFile, (infBuffer.bIPad2Export ? "(iPad2Export)" : string.Empty)), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("fileVersion: {0}",		infBuffer.iFileVersion), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("preview files: {0}",		infBuffer.iPreviewFiles), m_Skin.customStyles[0]);
		// The exporter version is stored times 1000, so 1234 is shown as v1.234.
		GUILayout.Label(string.Format("exportedWith: v{0:0.000} (build: {1} / {2})", infBuffer.iFileCreatedWithExporterVersion / 1000.0f, infBuffer.iFileCreatedWithExporterBuildNr, infBuffer.bFileCreatedWith64Version ? "64bit" : "32bit"), m_Skin.customStyles[0]);
		// Saved percentage is 100 minus the compressed size as a percentage of the uncompressed
		// size; e.g. 300000 of 1000000 bytes gives 100 - 30 = 70%.
		int iCompressPercent = (100 - (int)(((float)infBuffer.uiCompressedSize*100)/((float)infBuffer.uiUncompressedSize)));
		GUILayout.Label(string.Format("fileSize (compr./uncompr):\n    {0} kb / {1} kb (rate: {2}%)",	infBuffer.uiCompressedSize/1024, infBuffer.uiUncompressedSize/1024, iCompressPercent), m_Skin.customStyles[0]);

		GUILayout.Space(15);
		GUILayout.Label(string.Format("download-time: {0:0.0} s", infBuffer.fDownloadTime), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("creation-time: {0:0.0} s", infBuffer.fOpenTime), m_Skin.customStyles[0]);

		GUILayout.Space(15);
		GUILayout.Label(string.Format("objectCount: {0}",			infBuffer.iObjectCount), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("problematicObjectCount: {0}",infBuffer.iObjectsProblematic), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("cameraCount: {0}",			infBuffer.iCameraCount), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("lightSrcCount: {0}",			infBuffer.iLightSrcCount), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("objectsWithCubemapCount: {0}", infBuffer.iObjectsWithCubeMap), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("planarMirrowObjectCount: {0}", infBuffer.iPlanarMirrowObjCnt), m_Skin.customStyles[0]); 
		GUILayout.Label(string.Format("planarMirrowsRendered: {0}",	MirrorReflection.ms_Rendered), m_Skin.customStyles[0]);
		
		GUILayout.Space(15);
		GUILayout.Label(string.Format("textureCount: {0}",	infBuffer.iTextureCount), m_Skin.customStyles[0]);
		// Integer division truncates to whole megabytes, so anything under 1 MB shows as 0. The
		// mesh size below uses float division to show two decimals.
		GUILayout.Label(string.Format("used textureSize: {0} mb",		(infBuffer.iTextureSize/1024/1024)), m_Skin.customStyles[0]);
		
		GUILayout.Label(string.Format("lightmapCount: {0}",		infBuffer.iLightmapCount), m_Skin.customStyles[0]);
		// Lightmap details appear only when the scene has at least one lightmap.
		if(infBuffer.iLightmapCount > 0)
		{
			GUILayout.Label(string.Format("lightmapSize: {0} mb",					(infBuffer.iLightmapSize/1024/1024)), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("lightmapSurfaceArea: {0:0.00} m²",		infBuffer.fLightmapRenderedSurfaceArea), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("(sceneSurfaceArea: {0:0.00} m²)",      infBuffer.fSceneSurfaceArea), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("lightmapRender pixelPerMeter: {0}",		infBuffer.iLightmapRenderedPixelPerMeter), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("lightmapRender sampleCount: {0} ({1})",infBuffer.iLightmapRenderedSamples, (infBuffer.bLightmapRenderedAO ? "using AO" : "no AO")), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("lightmapFormat: {0}",					infBuffer.LightmapImageFormat), m_Skin.customStyles[0]);
			
			GUILayout.Label(string.Format("objectsDoubleLightmapped: {0}",	infBuffer.iObjectsDoubleLm), m_Skin.customStyles[0]);
			GUILayout.Label(string.Format("doubleLmTextureSize: {0} mb",					(infBuffer.iSizeUsedForDoubleLm/1024/1024)), m_Skin.customStyles[0]);
		}

		GUILayout.Space(15);
		GUILayout.Label(string.Format("materialCount: {0}", infBuffer.iMaterialCount), m_Skin.customStyles[0]);

		GUILayout.Space(15);
		GUILayout.Label(string.Format("meshCount (shared): {0}",	infBuffer.iMeshCountShared), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("meshCount (scene.): {0}",	infBuffer.iMeshCountScene), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("meshPolyCount: {0}",			infBuffer.iMeshPolys), m_Skin.customStyles[0]);
		GUILayout.Label(string.Format("meshSize: {0:0.00} mb",	(infBuffer.iMeshSize/1024.0f/1024)), m_Skin.customStyles[0]);

		GUILayout.Space(30);
		// The product label on the version line depends on whether the viewer tool is running.
		if(App.Instance.IsViewerTool)
		{
			GUILayout.Label(string.Format("ZalbeNia-ViewerTool: V{0}", Version.VersionStr), m_Skin.customStyles[0]);
		}
		else
		{
			GUILayout.Label(string.Format("ZalbeNia: V{0}", Version.VersionStr), m_Skin.customStyles[0]);
		}
		GUILayout.Label("(c) Northwind Software 2012-2014", m_Skin.customStyles[0]);

		m_Skin.customStyles[0].fontSize = fontSizeBuffer;
    }
}
