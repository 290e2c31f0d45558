/*
 * Sets up a main camera and a left/right camera pair, the window resolution, the input
 * controllers, the head height and a label colour from an XML file in streaming assets. Init adds
 * a FileDownloader and subscribes OnConfigFileLoaded, and a finished download is handed to
 * LoadConfigFromStream. That method reads Config/Display, Config/Cameras (Main, Left, Right),
 * Config/Input and Config/Misc in that order and stops at the first failed required read, keeping
 * whatever it already applied and leaving IsInit false. When blitLeftEye is nonzero, the left
 * camera renders into a RenderTexture, and Draw, which must run during OnGUI, paints that texture
 * back onto the screen.
 */
using System.IO;
using UnityEngine;


public class IMSManager:MonoBehaviour
{
	/// <summary>
	/// Inspector-assigned objects whose camera components are reconfigured from the Cameras node.
	/// </summary>
	public GameObject GBJ_CAM_MAIN;
	public GameObject GBJ_CAM_LEFT;
	public GameObject GBJ_CAM_RIGHT;
	/// <summary>
	/// Its red, green and blue are overwritten from the Misc node, and alpha keeps its value.
	/// </summary>
	public Color COL_TXT_MM = Color.black;
	/// <summary>
	/// Overwritten by the required vsync attribute of the Display node.
	/// </summary>
	public int VSYNC = 1;
	
	
	/// <summary>
	/// True only once LoadConfigFromStream has run to its end.
	/// </summary>
	public bool IsInit{get{return m_bInit;}}
	
	
	
	public void Init()
	{
		var dstrUrlConfig = App.FormURI(cstrNameConfig, App.EnLocation.STREAMINGASSETS); // !!! only use streaming assets for ims
		// Each call adds a new FileDownloader to this object, which reports its state changes to
		// OnConfigFileLoaded.
		FileDownloader downloader = this.gameObject.AddComponent<FileDownloader>();
		downloader.StateChanged += new FileDownloader.DlgStateChanged(OnConfigFileLoaded);
		downloader.LoadFile(dstrUrlConfig);
	}
	
	
	void Update()
	{	


	}

		
	
	public void	OnConfigFileLoaded (byte[] bytes, WWW www, FileDownloader loader)
	{
		// The handler fires on every state change, and only a finished download is parsed.
		if (!loader.IsDone)
			return;
		MemoryStream assetStream = new MemoryStream(bytes);
	
		// A failed load only logs, and IsInit stays false.
		if (!LoadConfigFromStream(assetStream))
			Debug.LogError("failed to load ims_config.xml!");
	}
		
	
		
	bool LoadConfigFromStream(MemoryStream assetStream)
	{
		RyXmlDocument xmlDoc = RyXmlDocument.Load(assetStream);
		if (xmlDoc==null)
			return false;
		
		RyXmlNode	nodeCfg = xmlDoc.Root;
		if (nodeCfg==null || nodeCfg.Name!="Config")
			return false;
		
		
		// ----------------------------------------------------------
		// read displayConfig
		// ----------------------------------------------------------
		RyXmlNode nodeDisplay = RyXml.FindNode(nodeCfg.Childs, "Display");
		if (nodeDisplay==null)
			return false;
		
		
		// These defaults hold only until the attribute reads below, and a failed read aborts the
		// whole load.
		int nWidth	=	800;
		int nHeight	=	600;
		if (!RyXml.XmlGetAttr(nodeDisplay, "width", true, ref nWidth))
			return false;
		if (!RyXml.XmlGetAttr(nodeDisplay, "height", true, ref nHeight))
			return false;
		
		if (!RyXml.XmlGetAttr(nodeDisplay, "vsync", true, ref VSYNC))
			return false;
		
		// In the editor, the Game view's current size replaces the configured size for the aspect
		// math and for SetResolution.
		if (Application.isEditor)
		{
			nWidth =Screen.width;
			nHeight=Screen.height;
		}
			
			
		
		// ----------------------------------------------------------
		// read cameraConfig
		// ----------------------------------------------------------
		RyXmlNode nodeCams = RyXml.FindNode(nodeCfg.Childs, "Cameras");
		if (nodeCams==null)
			return false;
	
		RyXmlNode nodeCamM = RyXml.FindNode(nodeCams.Childs, "Main");
		if (nodeCamM==null)
			return false;
		
		float fAspect = -1f;
		if (!RyXml.XmlGetAttr(nodeCamM, "aspect", true, ref fAspect))
			return false;
		
		float fFOV = 60;
		// Optional, so 60 stays when the attribute is absent.
		RyXml.XmlGetAttr(nodeCamM, "fov", false, ref fFOV);
		
		// A negative aspect means "derive from the viewport", so the configured viewport is applied
		// first. For example, a rect of width 0.5 and height 1 at 1920x1080 gives
		// 0.5*1920/(1*1080) = 0.889.
		ApplyViewport(GBJ_CAM_MAIN.camera, nodeCamM);
		if (fAspect<0f)
		{
			Rect rv = GBJ_CAM_MAIN.camera.rect;		
			fAspect = rv.width * (float)nWidth / (rv.height * (float)nHeight);					
		}
		

		
		int nBlitLeft = 0;
		// Read from the Main node but governs the left camera, and it stays 0 if the read fails.
		RyXml.XmlGetAttr(nodeCamM, "blitLeftEye", true, ref nBlitLeft);
		
		GBJ_CAM_MAIN.camera.aspect = fAspect;
		GBJ_CAM_MAIN.camera.fieldOfView = fFOV;
		

		
		// ----------------------------------------------------------
		RyXmlNode nodeCamL = RyXml.FindNode(nodeCams.Childs, "Left");
		if (nodeCamL==null)
			return false;
		
		// Reset so the main camera's aspect does not carry over into the left camera.
		fAspect = -1f;
		if (!RyXml.XmlGetAttr(nodeCamL, "aspect", true, ref fAspect))
			return false;
		

		
		ApplyViewport(GBJ_CAM_LEFT.camera, nodeCamL);
		if (fAspect<0f)
		{
			Rect rv = GBJ_CAM_LEFT.camera.rect;		
			fAspect = rv.width * (float)nWidth / (rv.height * (float)nHeight);					
		}
	
	
		fFOV = 60;
		RyXml.XmlGetAttr(nodeCamL, "fov", false, ref fFOV);
		
		
		GBJ_CAM_LEFT.camera.fieldOfView = fFOV;
		GBJ_CAM_LEFT.camera.aspect = fAspect;
		
		Vector3 voffL = Vector3.zero;
		if (!RyXml.XmlGetAttr(nodeCamL, "offset", true, ref voffL))
			return false;

		// Local position, so the offset is relative to the eye's parent.
		GBJ_CAM_LEFT.transform.localPosition = voffL;
		
		// ----------------------------------------------------------
		// create rendertexture and disable left pass, if specified in config
		if (nBlitLeft!=0)
		{
			// A 1920 pixel width with a viewport width of 0.5 gives a 960 pixel texture, and the
			// 24 is the depth buffer's bit count.
			int nTransWidth	=(int)(nWidth*GBJ_CAM_LEFT.camera.rect.width);
			int nTransHeight=(int)(nHeight*GBJ_CAM_LEFT.camera.rect.height);
			
			GBJ_CAM_LEFT.camera.targetTexture = new RenderTexture(nTransWidth, nTransHeight, 24);
			// The original viewport is kept for Draw, because the camera now fills the whole
			// texture.
			m_rcVpLeft = GBJ_CAM_LEFT.camera.rect;
			GBJ_CAM_LEFT.camera.rect = new Rect(0f,0f,1f,1f); // reset viewport
			
			// Its rect is still read by Draw to place the blitted image.
			GBJ_CAM_MAIN.camera.enabled = false; // disable
		}
		
		
		// ----------------------------------------------------------
		RyXmlNode nodeCamR = RyXml.FindNode(nodeCams.Childs, "Right");
		if (nodeCamR==null)
			return false;
		
		fAspect = -1f;
		if (!RyXml.XmlGetAttr(nodeCamR, "aspect", true, ref fAspect))
			return false;

		ApplyViewport(GBJ_CAM_RIGHT.camera, nodeCamR);
		if (fAspect<0f)
		{
			Rect rv = GBJ_CAM_RIGHT.camera.rect;		
			fAspect = rv.width * (float)nWidth / (rv.height * (float)nHeight);					
		}
		
		fFOV = 60;
		RyXml.XmlGetAttr(nodeCamR, "fov", false, ref fFOV);

		GBJ_CAM_RIGHT.camera.fieldOfView = fFOV;
		GBJ_CAM_RIGHT.camera.aspect = fAspect;
		
		Vector3 voffR = Vector3.zero;
		if (!RyXml.XmlGetAttr(nodeCamR, "offset", true, ref voffR))
			return false;

		GBJ_CAM_RIGHT.transform.localPosition = voffR;

		// ----------------------------------------------------------
		// read Input
		// ----------------------------------------------------------
		RyXmlNode nodeInput = RyXml.FindNode(nodeCfg.Childs, "Input");
		if (nodeInput==null)
			return false;
		
		// Nonzero enables the controller under origin/head/ctrl and disables the one on origin,
		// and zero does the reverse, so one of them runs when both exist.
		var nUse= 1;
		if (!RyXml.XmlGetAttr(nodeInput, "useDefaultKeyMouse", true, ref nUse))
			return false;
		
		var skm = Helper.FindChild(this.gameObject, "origin/head/ctrl").GetComponentInChildren<SimpleKeyMouseCtrl>();
		if (skm!=null)
			skm.enabled = nUse!=0;
		skm = Helper.FindChild(this.gameObject, "origin").GetComponent<SimpleKeyMouseCtrl>();
		if (skm!=null)
			skm.enabled =nUse==0;
			
		var nUseCamctrl= 1;
		if (!RyXml.XmlGetAttr(nodeInput, "useIS_camera_control", true, ref nUseCamctrl))
			return false;
		
		// Found anywhere below this object, and left untouched when absent.
		var isctrl = this.gameObject.GetComponentInChildren<IS_camera_control>();	
		{
			if (isctrl!=null)
			{
				isctrl.enabled = nUseCamctrl!=0;
				Debug.Log("use IS_camera_control: "+isctrl.enabled);
			}
		}
		
		// ----------------------------------------------------------
		// read Misc
		// ----------------------------------------------------------
		RyXmlNode nodeMisc = RyXml.FindNode(nodeCfg.Childs, "Misc");
		if (nodeMisc==null)
			return false;
		
		var eyeHeight = 0f;
		if (!RyXml.XmlGetAttr(nodeMisc, "eye_height", true, ref eyeHeight))
			return false;
		
		var frtCol = 0f;
		// The optional reads share frtCol, so a missing channel takes the previous channel's
		// value, and red falls back to 0.
		RyXml.XmlGetAttr(nodeMisc, "mm_label_col_r", false, ref frtCol);
		COL_TXT_MM.r =frtCol;
		RyXml.XmlGetAttr(nodeMisc, "mm_label_col_g", false, ref frtCol);
		COL_TXT_MM.g =frtCol;
		RyXml.XmlGetAttr(nodeMisc, "mm_label_col_b", false, ref frtCol);
		COL_TXT_MM.b =frtCol;		
		
		var goH = Helper.FindChild(this.gameObject, "origin/head");
		// World position, so eye_height is an absolute height, not one relative to origin.
		var v3 = goH.transform.position;
		v3.y = eyeHeight;
		goH.transform.position = v3;
		
		
		Debug.Log("set resolution to: "+nWidth+" / "+nHeight);
		// The false keeps the window out of fullscreen.
		Screen.SetResolution(nWidth,nHeight,false);
		App.Instance.Controller.SetTargetDisplaySize(nWidth, nHeight); // !!!

		
		Debug.Log(cstrNameConfig+" loaded successfully!");
		
		m_bInit = true;
		Debug.Log("IMS initialized.");
		return true;
	}
	
	
	/// <summary>
	/// Copies the vp_x, vp_y, vp_w and vp_h attributes into the camera's normalized viewport rect.
	/// If any of them is missing, it returns early and the camera keeps its current rect.
	/// </summary>
	void ApplyViewport(Camera	cam, RyXmlNode nodeCam)
	{
		// ----------------------------------------------------------
		// load viewport params to apply to scene cam
		// both left and right cam need the same viewport params
		float vpX = 0;
		float vpY = 0;
		float vpW = 0;
		float vpH = 0;
		if (!RyXml.XmlGetAttr(nodeCam, "vp_x", true, ref vpX))
			return;
		if (!RyXml.XmlGetAttr(nodeCam, "vp_y", true, ref vpY))
			return;		
		if (!RyXml.XmlGetAttr(nodeCam, "vp_w", true, ref vpW))
			return;
		if (!RyXml.XmlGetAttr(nodeCam, "vp_h", true, ref vpH))
			return;
		
		// make sure vp params are appropriate for using with IS cameras
		cam.rect = new Rect(vpX, vpY, vpW, vpH);
	}
	
	
	
	public void Draw()
	{
		// A null texture means blitting is off, so the cameras draw directly.
		if (GBJ_CAM_LEFT.camera.targetTexture==null)
			return;
		
		var w=(float)Screen.width;
		var h=(float)Screen.height;
		// Viewports count y from the bottom, GUI rects from the top.
		var rcDest0		= new Rect(GBJ_CAM_MAIN.camera.rect.x*w,(1f-GBJ_CAM_MAIN.camera.rect.yMax)*h ,GBJ_CAM_MAIN.camera.rect.width*w ,GBJ_CAM_MAIN.camera.rect.height*h);
		var rcDest		= new Rect(m_rcVpLeft.x*w,(1f-m_rcVpLeft.yMax)*h ,m_rcVpLeft.width*w ,m_rcVpLeft.height*h);
		
		// The same left texture is stretched into the disabled main camera's area and then into
		// the left camera's original area.
		GUI.DrawTexture(rcDest0, GBJ_CAM_LEFT.camera.targetTexture, ScaleMode.StretchToFill, false);
		
		
		GUI.DrawTexture(rcDest, GBJ_CAM_LEFT.camera.targetTexture, ScaleMode.StretchToFill, false);
	}
	
	
	
	private bool m_bInit;
	const string cstrNameConfig = "ims_config.xml";
	/// <summary>
	/// Full screen until blitting stores the left camera's configured viewport.
	/// </summary>
	private Rect m_rcVpLeft = new Rect(0,0,1f,1f);
}
