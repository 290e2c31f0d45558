/*
 * Drives the viewer's lifetime as a singleton MonoBehaviour. Awake logs the environment, reads the
 * VR mode from the command line and requests app.xml; Start picks the default, IMS or OVR camera
 * rig; Update calls Init only once localisation is loaded, app.xml has been handled and an IMS
 * manager, if used, is ready. Init collects the main cameras, applies graphics quality, parses the
 * native command line into capture settings and loads the first scene through the SceneImporter.
 * When the importer reports a ready scene, a 60-frame countdown in Update starts the screenshot
 * coroutine in capture mode, and that coroutine sets a quit flag which the next Update acts on.
 * Static helpers build file locations for streaming assets, user data and temporary files, and
 * OnGUI draws the GUI frame, the FPS overlay and the developer log.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;

public class App : MonoBehaviour
{
    /// <summary>
    /// Gates the developer logger, the F11 and F12 toggles, the five-finger debug toggle and the
    /// per-frame camera line in the debug panel.
    /// </summary>
    public static bool DEV_BUILD = false;
    /// <summary>
    /// Set in Awake and cleared in OnApplicationQuit; OnSceneReady reads IsScreenShotMode through
    /// it.
    /// </summary>
    public static App Instance = null;
    
    public static string REPOSITORY_DEV = "http://203.0.113.10:88/";
    public static string CAT_URL_TEST = string.Empty;

    /// <summary>
    /// Six fixed debug lines written by SetLog and drawn at the bottom left by DrawLog while the
    /// log is shown; slot 1 gets the mirror count and slot 3 the current camera.
    /// </summary>
    private string[] DBG_WND = new string[6];
    /// <summary>
    /// Receives every message that passes HandleLog; DrawLog shows its Used entries from the top,
    /// 20 px apart. It is created with room for 20.
    /// </summary>
    private RingBuffer<string> LOG = new RingBuffer<string>(20);

    public bool RELEASEMODE_IN_EDITOR = false;
    public EnVRMode SIMULATE_VR_IN_EDITOR = EnVRMode.NONE;
    /// <summary>
    /// Scene file path relative to the current directory, loaded by Init only when running in the
    /// editor; empty selects the bundled teapot test scene.
    /// </summary>
    public string EDITOR_LOAD_FILE = string.Empty;

    public ShaderList SHADER_LIST;
    public GUISkin m_Skin;
    public GUISkin m_DbgLayout;
    public GUISkin m_SkinUC;
    public GUISkin m_SkinCustUC;
    public GuiMain_Logic m_RyGUI_Logic = null;

    public GameObject IMS_ROOT;
    public GameObject OVR_ROOT;

    EnVRMode m_eVRMode = EnVRMode.NONE;
   
    bool m_bShowLog = false;

    public enum EnVRMode
    {
        NONE = 0,
        IMS,
        OVR,
    }

    public bool IsAppInit { get { return m_bAppInit; } }
    public bool ShowLog { get { return m_bShowLog; } }

    bool m_bDebugMode = false;
    public bool IsDebugMode { get { return m_bDebugMode; } set { m_bDebugMode = value; } }

    /// <summary>
    /// m_iShowFps counts F4 presses; modulo 3 it cycles through hidden (0), FPS (1) and FPS plus
    /// vsync count (2). For example, four presses give 1 and show FPS.
    /// </summary>
    public bool ShowFps { get { return (0 != ( m_iShowFps % 3 )); } }
    public bool IsViewerTool { get { return IsNativeApp; } }
    public GuiFrame GuiFrame { get { return m_GUI; } }
    public SceneImporter Importer { get { return m_Importer; } }
    public SceneController Controller { get { return m_Controller; } }

    GuiFrame m_GUI = new GuiFrame();
    MirrorReflection[] m_ReflectionPlanes;


    SceneImporter m_Importer;
    SceneController m_Controller;
    /// <summary>
    /// Starts at 1 and drops to 0 in the first Update, which may then already call Init; a larger
    /// value would delay Init by that many frames.
    /// </summary>
    int m_iWaitingForInit = 1;

    bool m_bMakeScreenShotAndQuit = false;
    /// <summary>
    /// Settings for the unattended capture run, filled from the command line in Init and read by
    /// CaptureSceneCo and OnSceneReady. The W/H sizes are for the first shot; the Sec sizes and
    /// angles are for the optional second top view. Defaults stay when an argument is missing or
    /// fails to parse.
    /// </summary>
    public class Capture
    {
        public bool bOrthographicTopView = false;
        public bool bAddOrthographicTopView = false;
        public bool bAutoCrop = false;
        public bool bDumpCubemaps = false;
        public bool bDumpSceneInfo = false;

        public int iCaptureW = 1024;
        public int iCaptureH = 768;
        public int iCaptureSecW = 256;
        public int iCaptureSecH = 256;
        /// <summary>
        /// Full PNG path with forward slashes; strPathOnly is its folder including the trailing
        /// slash, and stays empty if the path has no slash.
        /// </summary>
        public string strPath = string.Empty;
        public string strPathOnly = string.Empty;

        public int iSecShotIncl = 45;
        public int iSecShotRotY = 45;

        public Color colFirstShotBg = new Color(1f, 1f, 1f, 0f);
        public Color colSecShotBg = new Color(1f, 1f, 1f, 1f);
        public bool bHide = false;
        public int iMinAlpha = 0;
    }
    Capture m_Capture = new Capture();
    string m_strLoadedSceneFile = string.Empty;
    string m_strOutFile = string.Empty;
    /// <summary>
    /// Seconds left until CheckHide runs again while the hide flag is set; Init sets it to 1 and
    /// Update counts it down.
    /// </summary>
    float m_fHideCheck = -1f;

    public bool IsScreenShotMode { get { return m_bMakeScreenShotAndQuit; } }

    bool m_bRestoreWithoutLm = false;
    public bool IsRestoreWithoutLmMode { get { return m_bRestoreWithoutLm; } }

    public EnVRMode VRMode { get { return m_eVRMode; } }
    /// <summary>
    /// Each VR mode counts only in the viewer tool and only with its root object assigned, so a
    /// -ims argument without IMS_ROOT leaves the normal camera path in use.
    /// </summary>
    public bool IsIMSMode { get { return m_eVRMode == EnVRMode.IMS && this.IsViewerTool && IMS_ROOT != null; } }
    public bool IsOVRMode { get { return m_eVRMode == EnVRMode.OVR && this.IsViewerTool && OVR_ROOT != null; } }
    public bool IsVRModeActive { get { return (IsOVRMode || IsIMSMode); } }

    Camera[] m_MainCams;
    public Camera[] MainCameras { get { return m_MainCams; } }

    UserCamera m_DefaultCam;
    public UserCamera DefaultCamera { get { return m_DefaultCam; } }

    bool m_bAppInit = false;
    /// <summary>
    /// Frames left before DoPostReadyActions; OnSceneReady sets 60 and Update counts down, firing
    /// exactly when the value reaches 0.
    /// </summary>
    int m_Ready = 0;

    /// <summary>
    /// FPS counting: m_FpsCnt counts Update calls, m_fFpsCheck counts down half-second windows, and
    /// m_Fps holds the last window's count doubled.
    /// </summary>
    int m_FpsCnt = 0;
    int m_Fps = 0;
    float m_fFpsCheck = 0f;
    int m_iShowFps = 0;

    /// <summary>
    /// Set once app.xml has been handled, whether or not it loaded, so a missing file cannot hold
    /// Init back.
    /// </summary>
    bool m_bAppXmlProcessed = false;

    /// <summary>
    /// Once set, each Update only writes the optional status file and asks the application to quit.
    /// </summary>
    bool m_bQuit = false;
    bool m_bWriteStatusFileOnQuit = false;

    public string OutFile { get { return m_strOutFile; } }
    public Capture CaptureParams { get { return m_Capture; } }
    public int Fps { get { return m_Fps; } }

    IMSManager m_ImsMgr;
    public IMSManager ImsMgr { get { return m_ImsMgr; } }

    AppUserSettings m_AppUserSettings = new AppUserSettings();
    public AppUserSettings AppUserSettings { get { return m_AppUserSettings; } }

    DevLogger m_DevLogger = null;

    /// <summary>
    /// Selects the base folder in _FormURI; STREAMINGASSETS is the default for FormURI.
    /// </summary>
    public enum EnLocation
    {
        STREAMINGASSETS = 0,
        USERDATA,
        TMP,
    }


    /// <summary>
    /// Parsed as (editor &amp;&amp; scene ends with _web) ? false : !web player, so the editor
    /// behaves like the web build when it runs a scene whose name ends in _web.
    /// </summary>
    public static bool IsNativeApp { get { return Application.isEditor && Application.loadedLevelName.EndsWith("_web") ? false : !Application.isWebPlayer; } }
    public static bool IsMobileApp { get { return Misaria.MobileHelper.IsMobileDevice; } }
    
    public bool TestShowTouchGfx
    {
        get
        {
            return Application.isEditor && Input.GetKey(KeyCode.LeftShift);
        }
    }

    public Vector2 MainScreenSize { get { return m_GUI.MainScreen.size; } }

    void Awake()
    {
        App.Instance = this;

        // The dev logger exists only in dev native builds; HandleLog, OnApplicationQuit and the
        // SND button check it for null.
        if(DEV_BUILD && App.IsNativeApp)
        { 
            m_DevLogger = new DevLogger();
            m_DevLogger.Init();
        }

        // Registered before the startup logging below, so those lines reach the LOG buffer and the
        // dev logger.
        Application.RegisterLogCallback(HandleLog);

        UnityEngine.Random.seed = (int)System.DateTime.Now.ToBinary();

        Debug.Log(string.Format("##################### {0:dd/MM/yy-HH:mm} ##########################", System.DateTime.Now));

        Debug.Log(string.Format("App started! PalettePLAY Version: {0}", Version.VersionStr));
        Debug.Log("platform: " + Application.platform );
        Debug.Log("OS: " + SystemInfo.operatingSystem );
        Debug.Log("deviceModel: " + SystemInfo.deviceModel);
        Debug.Log("deviceName: " + SystemInfo.deviceName);
        Debug.Log("deviceType: " + SystemInfo.deviceType);
        Debug.Log("IsMobile: " + Misaria.MobileHelper.IsMobileDevice);
        Debug.Log("IsNativeApp: " + IsNativeApp);
        Debug.Log("UseLocalFilesystem: " + CanUseLocalFilesystem(false));
        Debug.Log("PersistentDataPath: " + Application.persistentDataPath);
        Debug.Log("StreamingAssetsPath: " + Application.streamingAssetsPath);
        Debug.Log("SystemLanguage: " + Application.systemLanguage + " / " + Helper.LanguageToCultureCode(Application.systemLanguage));
        
        Debug.Log("GraphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
        Debug.Log("GraphicsDeviceName: " + SystemInfo.graphicsDeviceName);
        Debug.Log("GraphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
        Debug.Log("GraphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
        Debug.Log(string.Format("Screen: {0}x{1} dpi: {2}", Screen.width, Screen.height, Screen.dpi));
        Debug.Log(string.Format("CurrentResolution: {0} x {1}", Screen.currentResolution.width, Screen.currentResolution.height));

        Debug.Log("CurrentScene: " + Application.loadedLevelName);
        Debug.Log("IsViewerTool: " + IsViewerTool);

        if(!IsViewerTool)
            Debug.Log("url: " + Application.absoluteURL);

        Debug.Log(string.Format("Importer accepting file versions: {0} to {1}", SceneImporter.WEBPACKAGE_COMP_VERSION_MIN, SceneImporter.WEBPACKAGE_COMP_VERSION_MAX));
        
        // Only the first -ims or -ovr argument counts, because the loop stops there. This runs in
        // Awake so that Start can already choose the rig.
        if (!Application.isWebPlayer && IsViewerTool)
        {
            string[] args = System.Environment.GetCommandLineArgs();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "-ims")
                {
                    m_eVRMode = EnVRMode.IMS;
                    break;
                }
                else if (args[i] == "-ovr")
                {
                    m_eVRMode = EnVRMode.OVR;
                    break;
                }
            }
        }

        Debug.Log("use VR-Mode: " + m_eVRMode);
        if (IsViewerTool)
            Debug.Log("current directory: " + Directory.GetCurrentDirectory());

        RyLocaManager.Instance.Init();

        // The importer and controller must sit on this same GameObject; later code uses them
        // without null checks.
        this.m_Importer = this.GetComponent<SceneImporter>();         
        this.m_Controller = this.GetComponent<SceneController>();         

        // Started last in Awake; its callback sets the flag that Update waits for before calling
        // Init.
        LoadAppXml();             
    }

    void Start()
    {
        m_GUI.Init( m_SkinUC, m_SkinCustUC );
        
        // The main camera must carry a UserCamera, since Init and both VR inits use m_DefaultCam.
        m_DefaultCam = Camera.main.gameObject.camera.GetComponent<UserCamera>();
                
        if (IsIMSMode)
        {
            InitIMS();
            // IMS mode starts with the FPS overlay hidden.
            m_iShowFps = 0;
        }
        else if (IsOVRMode)
        {
            InitOVR();
        }

    }

    /// <summary>
    /// Runs once, from Update, after the startup conditions hold. m_bAppInit is set first so Update
    /// won't call it again; the rest of that same Update then runs the per-frame work.
    /// </summary>
    void Init()
    {
        Debug.Log("App init...");
        this.m_bAppInit = true;

        // Without VR, the default camera is the only main camera and its behaviour is set to NONE.
        // IMS takes whichever of its main, left and right cameras are enabled. OVR takes every
        // Camera found under OVR_ROOT.
        if (!IsVRModeActive)
        {
            m_MainCams = new Camera[1];
            m_MainCams[0] = m_DefaultCam.gameObject.camera;
            m_MainCams[0].GetComponent<UserCamera>().Bhv = UserCamera.EnBhv.NONE;
        }
        else if (IsIMSMode)
        {
            List<Camera> cams = new List<Camera>();
            if (m_ImsMgr.GBJ_CAM_MAIN.camera.enabled ) cams.Add(m_ImsMgr.GBJ_CAM_MAIN.camera);
            if (m_ImsMgr.GBJ_CAM_LEFT.camera.enabled) cams.Add(m_ImsMgr.GBJ_CAM_LEFT.camera);
            if (m_ImsMgr.GBJ_CAM_RIGHT.camera.enabled) cams.Add(m_ImsMgr.GBJ_CAM_RIGHT.camera);
            m_MainCams = cams.ToArray();
        }
        else if (IsOVRMode)
        {
            List<Camera> cams = new List<Camera>();
            Helper.GetComponents(OVR_ROOT, ref cams);
            m_MainCams = cams.ToArray();
        }

        // Main cameras start disabled; EnableInGameCameras turns them back on.
        EnableInGameCameras(false);

        m_Controller.Init();
        RyInput.Instance.Init();

        // Must follow the camera setup, because SetGfxQuality walks m_MainCams; level 5 is the top
        // case in its mirror settings.
        SetGfxQuality(5);

        // Exactly one of three start paths runs: the editor loads EDITOR_LOAD_FILE, the web player
        // notifies the page through ExternalCall, and the native viewer parses its command line.
        if (Application.isEditor)
        {
            string file = EDITOR_LOAD_FILE;            
            if (file == string.Empty)
                file = "unity_export/data/teapotscene_1056.play";

            m_Importer.Load(Directory.GetCurrentDirectory() + "/" + file );
        }
        else if (Application.isWebPlayer)
        {
            Application.ExternalCall("Unity_OnAppStart", "Hello from Unity!");
        }
        else
        {
            // arguments for native client (if available)
            string sceneFile = string.Empty;

            string strArgs = string.Empty;
            // Every argument is checked against every option, so order does not matter except that
            // a repeated option keeps its last value. Value options read the next argument;
            // key=value options read the text after the prefix.
            string[] args = System.Environment.GetCommandLineArgs();
            for (var i = 0; i < args.Length; i++)
                strArgs += args[i] + " ";

            Debug.Log("args: " + strArgs);
            bool bHide = false;
            for (var i = 0; i < args.Length; i++)
            {
                Debug.Log("###: " + args[i]);
                if (args[i] == "-sceneFile" && (i + 1) < args.Length)
                {
                    sceneFile = args[i + 1];
                    Debug.Log("try to load: " + sceneFile);
                }

                // Example: C:\out\shot.png becomes C:/out/shot.png with strPathOnly C:/out/. The
                // GUI is hidden so it does not appear in the capture.
                if (args[i] == "-screenshotAndQuit" && (i + 1) < args.Length)
                {
                    m_Capture.strPath = args[i + 1].Replace("\\", "/");


                    int iLast = m_Capture.strPath.LastIndexOf("/");
                    if (iLast != -1)
                    {
                        iLast++;
                        m_Capture.strPathOnly = m_Capture.strPath.Remove(iLast, m_Capture.strPath.Length - iLast);
                    }

                    m_bMakeScreenShotAndQuit = true;
                    Debug.Log("set screenshotmode!");

                    m_GUI.Show = false;
                }

                if (args[i] == "-hide")
                {
                    bHide = true;
                }

                // -orthoTop makes one top-view capture; -orthoTop2 adds a second view that uses
                // the Sec settings.
                if (args[i] == "-orthoTop")
                {
                    m_Capture.bAddOrthographicTopView = false;
                    m_Capture.bOrthographicTopView = true;
                }
                if (args[i] == "-orthoTop2")
                {
                    m_Capture.bAddOrthographicTopView = true;
                    m_Capture.bOrthographicTopView = true;
                }

                // The text after the 16-character prefix is read as hex RGBA with red in the high
                // byte: FF800000 gives red 1, green 128/255, blue 0 and alpha 0. Masking each byte
                // with 0xff keeps the channels right even when red's top bit makes the int
                // negative.
                if (args[i].StartsWith("-bgColFirstShot="))
                {
                    string t = args[i].Substring(16, args[i].Length - 16);
                    int rgba = Convert.ToInt32(t, 16);

                    m_Capture.colFirstShotBg = new Color(
                        ((rgba >> 24) & 0xff) / 255.0f,
                        ((rgba >> 16) & 0xff) / 255.0f,
                        ((rgba >> 08) & 0xff) / 255.0f,
                        ((rgba >> 00) & 0xff) / 255.0f);

                    Debug.Log("colFirstShotBg: " + m_Capture.colFirstShotBg);
                }
                // Same layout as the first-shot colour, with a 14-character prefix.
                if (args[i].StartsWith("-bgColSecShot="))
                {
                    string t = args[i].Substring(14, args[i].Length - 14);
                    int rgba = Convert.ToInt32(t, 16);

                    m_Capture.colSecShotBg = new Color(
                        ((rgba >> 24) & 0xff) / 255.0f,
                        ((rgba >> 16) & 0xff) / 255.0f,
                        ((rgba >> 08) & 0xff) / 255.0f,
                        ((rgba >> 00) & 0xff) / 255.0f);

                    Debug.Log("colSecShotBg: " + m_Capture.colSecShotBg);
                }

                // The parsed value goes to the static SceneImporter.MinAlpha, so it applies to
                // every later import.
                if (args[i].StartsWith("-minAlpha="))
                {
                    int iMinAlpha = 0;

                    string temp = args[i].Substring(10, args[i].Length - 10);
                    bool bParsed = int.TryParse(temp, out iMinAlpha);
                    if (bParsed)
                    {
                        SceneImporter.MinAlpha = iMinAlpha;
                        Debug.Log("use minAlpha for importer (" + iMinAlpha + ")");
                    }
                    else
                    {
                        Debug.Log("error reading minAlpha from cmd line");
                    }
                }
      
                // -secShotIncl= and -secShotRotY= are both 13 characters long; each value keeps
                // its default of 45 when it is not a number.
                if (args[i].StartsWith("-secShotIncl="))
                {
                    int iIncl = 0;

                    string temp = args[i].Substring(13, args[i].Length - 13);
                    bool bParsed = int.TryParse(temp, out iIncl);
                    if (bParsed)
                    {
                        m_Capture.iSecShotIncl = iIncl;
                    }
                    else
                    {
                        Debug.Log("error reading secShotIncl from cmd line");
                    }
                }
                if (args[i].StartsWith("-secShotRotY="))
                {
                    int iRotY = 0;

                    string temp = args[i].Substring(13, args[i].Length - 13);
                    bool bParsed = int.TryParse(temp, out iRotY);
                    if (bParsed)
                    {
                        m_Capture.iSecShotRotY = iRotY;
                    }
                    else
                    {
                        Debug.Log("error reading secShotRotY from cmd line");
                    }
                }

                if (args[i] == "-excludeLightmaps")
                    m_bRestoreWithoutLm = true;
                if (args[i] == "-autoCrop")
                    m_Capture.bAutoCrop = true;
                if (args[i] == "-dumpCubemaps")
                    m_Capture.bDumpCubemaps = true;
                if (args[i] == "-dumpSceneInfo")
                    m_Capture.bDumpSceneInfo = true;
                if (args[i] == "-useDefaultCubemap")
                    m_Importer.UseDefaultCubemap = true;

                if (args[i] == "-outfile" && (i + 1) < args.Length)
                {
                    m_strOutFile = args[i + 1];
                }

                if(args[i] == "-writeStatusFileOnQuit")
                {
                    m_bWriteStatusFileOnQuit = true;
                }
   
                // Example: in -resolution=800x600 the last x is at index 15, so characters 12 to
                // 14 give 800 and the rest gives 600. Each side must be 16 to 2048, or that side
                // keeps the default 1024x768 value. An argument without an x is skipped.
                if (args[i].StartsWith("-resolution="))
                {
                    int temp = 0;
                    int iOffset = args[i].LastIndexOf("x");
                    // check valid argument
                    if (iOffset < 0)
                        continue;
                    // extract first

                    string t = args[i].Substring(12, iOffset - 12);
                    Debug.Log("first:" + t);

                    bool bParsed = int.TryParse(t, out temp);
                    if (bParsed && temp >= 16 && temp <= 2048)
                    {
                        m_Capture.iCaptureW = temp;
                    }
                    else
                    {
                        Debug.Log("error reading resolution w from cmd line");
                    }

                    t = args[i].Substring(iOffset + 1);
                    Debug.Log("sec:" + t);

                    bParsed = int.TryParse(t, out temp);
                    if (bParsed && temp >= 16 && temp <= 2048)
                    {
                        m_Capture.iCaptureH = temp;
                    }
                    else
                    {
                        Debug.Log("error reading resolution h from cmd line");
                    }
                }
                // Same as -resolution but with a 13-character prefix, setting the second-shot size
                // used by -orthoTop2.
                if (args[i].StartsWith("-resolution2="))
                {

                    int iOffset = args[i].LastIndexOf("x");
                    // check valid argument
                    if (iOffset < 0)
                        continue;
                    // extract first

                    {
                        int temp2 = 0;
                        string t2 = args[i].Substring(13, iOffset - 13);
                        Debug.Log("first:" + t2);
                        bool bParsed = int.TryParse(t2, out temp2);
                        if (bParsed && temp2 >= 16 && temp2 <= 2048)
                        {
                            m_Capture.iCaptureSecW = temp2;
                        }
                        else
                        {
                            Debug.Log("error reading resolution2 w from cmd line");
                        }
                    }

                    {
                        int temp2 = 0;
                        string t2 = args[i].Substring(iOffset + 1);
                        Debug.Log("sec:" + t2);
                        bool bParsed = int.TryParse(t2, out temp2);
                        if (bParsed && temp2 >= 16 && temp2 <= 2048)
                        {
                            m_Capture.iCaptureSecH = temp2;
                        }
                        else
                        {
                            Debug.Log("error reading resolution2 h from cmd line");
                        }
                    }
                }
            }

            // CheckHide runs once now and then from Update every second, since the window may not
            // exist yet.
            m_Capture.bHide = bHide;
            m_fHideCheck = 1f;
            CheckHide();

            // An interactive, visible, non-VR viewer is forced into a 1024x768 window; capture
            // mode only leaves full screen and keeps the current size.
            if (!m_bMakeScreenShotAndQuit && !bHide && IsViewerTool && m_eVRMode == EnVRMode.NONE)
            {
                if (Screen.currentResolution.width != 1024 || Screen.currentResolution.height != 768)
                {
                    Debug.Log("switch to 1024x768");
                    Screen.SetResolution(1024,768,false);
                }
            }
            else if (m_bMakeScreenShotAndQuit && IsViewerTool && m_eVRMode == EnVRMode.NONE)
            {
                Screen.fullScreen = false;
            }


            // The scene named by -sceneFile, which is also what the file association passes, loads
            // last, after all capture options are set.
            if(sceneFile != string.Empty)
            {
                m_strLoadedSceneFile = sceneFile;
                m_Importer.Load(m_strLoadedSceneFile);
            }
        }
        
        // Runs after whichever start path was taken.
        m_AppUserSettings.Load();
        m_RyGUI_Logic.Init();

    }
    
    /// <summary>
    /// The downloader component is added to this GameObject and calls OnAppXmlLoaded when its state
    /// changes. It removes itself when done because AutoDestroy is set.
    /// </summary>
    public void LoadAppXml()
    {
        FileDownloader fl = this.gameObject.AddComponent< FileDownloader >();
        fl.StateChanged += OnAppXmlLoaded;
        fl.AutoDestroy = true;

        fl.LoadFile( FormURI("app.xml", EnLocation.STREAMINGASSETS) );
    }

    /// <summary>
    /// Searches top-level windows by exact title and hides the match through the Win32 ShowWindow
    /// call; it does nothing if no window is found yet.
    /// </summary>
    void CheckHide()
    {
        if (m_Capture.bHide)
        {
            System.IntPtr hWnd = User32DLL.FindWindow(null, "PalettePLAY-Viewer");

            if (hWnd.ToInt32() != 0)
            {
                User32DLL.ShowWindow(hWnd, 0); // SW_HIDE
            }
        }
    }

    /// <summary>
    /// Rejects paths that do not end in .play, compared in lower case, before handing them to the
    /// importer.
    /// </summary>
    public void Web_LoadPaletteScene(string strFilePath)
    {
        Debug.Log("called: Web_LoadPaletteScene(" + strFilePath + ")");
        if (!strFilePath.ToLower().EndsWith(".play"))
        {
            Debug.Log(string.Format("<{0}> seems to be not valid path to a .play file!", strFilePath));
            return;
        }

        m_Importer.Load(strFilePath);
    }

    /// <summary>
    /// An empty code is ignored, leaving the current language in place.
    /// </summary>
    public void Web_SelectLanguage(string strLanguage)
    {
        Debug.Log("--------------------------- called: Web_SelectLanguage(" + strLanguage + ")");
        if (strLanguage != string.Empty)
        {
            RyLocaManager.Instance.ChangeCountryCode(strLanguage, true);
        }
    }

    public void LoadPlayScene(string strFilePath)
    {
        m_Importer.Load(strFilePath);
    }
   
    /// <summary>
    /// Closes the dev logger before the singleton is cleared.
    /// </summary>
    void OnApplicationQuit()
    {
        Debug.Log(" - APP QUIT! -");

        if (m_DevLogger != null)
        {
            m_DevLogger.Close();
            m_DevLogger = null;
        }

        App.Instance = null;

        Debug.Log(" - DONE -");
    }

   
    void Update()
    {
        
        // The quit branch returns early, so nothing else runs once quitting has begun.
        if (m_bQuit)
        {
            if (m_bWriteStatusFileOnQuit)
            {
                // Written inside Application.dataPath and replaced on every run; BinaryWriter
                // stores the string as a length prefix followed by the text.
                string fn = UnityEngine.Application.dataPath + "/status.log";
                using (BinaryWriter writer = new BinaryWriter(File.Open(fn, FileMode.Create)))
                {
                    writer.Write("done");
                }
            }

            Debug.Log("calling Application.Quit()!");
            Application.Quit();          
            return;
        }

        // While hidden, each frame sleeps 25 ms, which caps the loop at about 40 frames per
        // second, and hiding is retried every second.
        if (IsViewerTool && m_Capture.bHide)
        {
            Thread.Sleep(25);

            m_fHideCheck -= Time.deltaTime;
            if (m_fHideCheck < 0f)
            {
                CheckHide();

                m_fHideCheck = 1f;
            }
        }

        // Init waits for localisation, the app.xml callback and the init-frame counter; in IMS
        // mode it also waits for the IMS manager.
        if (!m_bAppInit)
        {
            if (m_iWaitingForInit > 0)
                m_iWaitingForInit--;

            if (!IsIMSMode || (IsIMSMode && m_ImsMgr.IsInit))
            {
                if (RyLocaManager.Instance.IsLoaded && m_bAppXmlProcessed && m_iWaitingForInit <= 0)
                    Init();
            }
        }

        if (!m_bAppInit) return;

        RyInput.Instance.Tick();
        m_GUI.DoUpdate();

        if (DEV_BUILD && Input.GetKeyDown(KeyCode.F11))
        {
            m_bDebugMode = !m_bDebugMode;
            Debug.Log("debug mode: " + m_bDebugMode);
        }

        if (DEV_BUILD && Input.GetKeyDown(KeyCode.F12))
        {
            m_bShowLog= !m_bShowLog;
            Debug.Log("bShowLog: " + m_bShowLog);          
        }

        if (DEV_BUILD)
        {
            SetLog(3, "currentcam: " + (Camera.current ? Camera.current.gameObject.name : "<none>"));
        }

        // Toggles only on the frame the touch count rises to five or more, not while the fingers
        // stay down.
        if (IsViewerTool && DEV_BUILD && RyInput.Instance.TouchCount >= 5 && RyInput.Instance.LastTouchCount < 5)
        {
            m_bDebugMode = !m_bDebugMode;
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            ++m_iShowFps;
        }

        // A failed import in capture mode quits instead of waiting for a ready scene.
        if (m_bMakeScreenShotAndQuit && m_Importer.State == SceneImporter.EnStatus.ERR)
        {
            m_bQuit = true;
        }

        // Counts down from the 60 set by OnSceneReady. DoPostReadyActions fires once when the
        // value reaches 0 and not again until a new scene is ready.
        if (m_Ready > 0)
        {
            m_Ready--;
            if (m_Ready == 0)
                DoPostReadyActions();
        }

        UpdateFpsCounter();
    }

    /// <summary>
    /// Only capture mode in the viewer tool does anything here; the coroutine ends by setting the
    /// quit flag.
    /// </summary>
    void DoPostReadyActions()
    {
        if (m_bMakeScreenShotAndQuit && IsViewerTool)
        {
            int t = System.Environment.TickCount;
            Debug.Log("MakeScreenShotAndQuit (" + t + ")");
            StartCoroutine(CaptureSceneCo());
        }
    }

    /// <summary>
    /// Arms the 60-frame countdown and themes the GUI with the scene's colours unless capturing; in
    /// VR the importer colours are reset first. It then lets the controller react and optionally
    /// dumps cubemaps and scene info into the capture folder.
    /// </summary>
    public void OnSceneReady()
    {
        Debug.Log("OnSceneReady");
        m_Ready = 60;

        if (!Instance.IsScreenShotMode)
        {
            Debug.Log("- Colorize GUI");
            if (IsVRModeActive)
                m_Importer.ResetColors();

            RyGUImanager.Instance.Themer.SetThemeColors(m_Importer.ColGuiBg, m_Importer.ColGuiMain, m_Importer.ColGuiOutlFnt);
            RyGUImanager.Instance.Themer.ProcessTheme();
        }
        
        m_Controller.OnSceneReady();

        // strPathOnly is empty unless -screenshotAndQuit gave a path with a folder.
        if (Instance.IsViewerTool && m_Capture.bDumpCubemaps)
        {
            m_Importer.DumpCubemaps(m_Capture.strPathOnly);
        }

        if (Instance.IsViewerTool && m_Capture.bDumpSceneInfo)
        {
            m_Importer.DumpSceneInfo(m_Capture.strPathOnly);
        }
    }

    public void OnScenePrepare()
    {
        m_Controller.OnScenePrepare();
    }

    void OnGUI()
    {                 
        GUI.depth = 1000;

        // IMS output is drawn before the GUI frame, which uses m_Skin. The skin is reset
        // afterwards so the later labels use their own styles.
        if (IsIMSMode) { m_ImsMgr.Draw(); }

        GUI.skin = this.m_Skin;
        m_GUI.Draw();
        GUI.skin = null;

        if (!IsScreenShotMode)
        {
            if ((m_iShowFps % 3) == 1)
            {
                GUI.Label(new Rect(0f + 10f, Screen.height - 25, 100, 30), string.Format("Fps: {0}", Fps), m_SkinCustUC.customStyles[(int)GuiFrame.EnCustStyle.generic_overlay_msg]);
            }
            else if ((m_iShowFps % 3) == 2)
            {
                GUI.Label(new Rect(0f + 10f, Screen.height - 25, 100, 30), string.Format("Fps: {0} (vsync: {1})", Fps, QualitySettings.vSyncCount), m_SkinCustUC.customStyles[(int)GuiFrame.EnCustStyle.generic_overlay_msg]);
            }

            if (IsViewerTool)
            {
                // The version label shows while any FPS mode is on, or outside IMS while no scene
                // is loaded.
                if (this.ShowFps || ((m_Importer.State != SceneImporter.EnStatus.LOADED && !IsIMSMode)))
                {
                    GUI.Label(new Rect(0f + 10f, Screen.height - 40, 100, 30), string.Format("V{0}", Version.VersionStr), m_SkinCustUC.customStyles[(int)GuiFrame.EnCustStyle.generic_overlay_msg]);
                }
            }
        }

        DrawLog();

        // Needs m_MainCams, so it relies on Init having run. The dot product keeps only mirrors in
        // front of the camera, and y is flipped because screen points count from the bottom while
        // GUI rects count from the top.
        if (m_bShowLog && !IsIMSMode)
        {
            m_ReflectionPlanes = (MirrorReflection[])FindObjectsOfType(typeof(MirrorReflection)); 
            Vector3 vcCam = m_MainCams[0].gameObject.transform.position;
            foreach (var rfl in m_ReflectionPlanes)
            {
                if (rfl.IsVisible && Vector3.Dot(m_MainCams[0].gameObject.transform.forward, rfl.m_vcCenter - vcCam) >= 0)
                {
                    var p = m_MainCams[0].WorldToScreenPoint(rfl.m_vcCenter);
                    GUI.color = Color.blue;
                    GUI.Label(new Rect(p.x, Screen.height - p.y, 400, 40), string.Format("pixel need/act/levelShift/range: {0}/{1}/{2}", rfl.TextureSize, rfl.TxLevelMod, rfl.IsInRange));
                    GUI.color = Color.white;
                }
            }
        }   
               
        if (IsDebugMode)
        {

            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290 - 45, 40, 40), "LOG"))
            {
                m_bShowLog = !m_bShowLog;
            }

            // SND is greyed out only while a dev logger exists and cannot upload.
            GUI.enabled = (m_DevLogger == null || m_DevLogger.CanUpload);
            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290, 40, 40), "SND"))
            {
                if (m_DevLogger != null) m_DevLogger.SendLogFiles();
            }
            GUI.enabled = true;

            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290 + 45, 40, 40), "A"))
            {
                DbgTestFuncA();
            }
            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290 + 45 + 45, 40, 40), "B"))
            {
                DbgTestFuncB();
            }
            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290 + 45 + 45 + 45, 40, 40), "C"))
            {
                DbgTestFuncC();
            }
            if (GUI.Button(new Rect(Screen.width - 5 - 40, Screen.height - 290 + 45 + 45 + 45 + 40, 40, 40), "D"))
            {
                DbgTestFuncD();
            }
        }
        

        if (IsDebugMode)
        {
            GUI.Label(new Rect(Screen.width - 140, Screen.height - 25, 100, 30), string.Format("DebugMode {0}", Time.time), m_DbgLayout.customStyles[1]);
        }
    }


    /// <summary>
    /// Returns false without loading if the scene is already active; otherwise it keeps the
    /// __global object alive across the level change.
    /// </summary>
    public bool LoadScene(string scene)
    {
        if (scene == Application.loadedLevelName)
            return false;

        GameObject gblQual = GameObject.Find("__global");
        GameObject.DontDestroyOnLoad(gblQual);
        Debug.Log(string.Format(">>>> GameApp.LoadScene '{0}'", scene));
        Application.LoadLevel(scene);

        return true;
    }

    public void OnLevelWasLoaded(int level)
    {
        Debug.Log(string.Format(">>>> GameApp.OnLevelWasLoaded {0}", Application.loadedLevelName));
    }

    /// <summary>
    /// Any slot index wraps onto the six lines; for example, 9 lands in slot 3.
    /// </summary>
    public void SetLog(uint iWnd, string strMsg)
    {
        DBG_WND[iWnd % DBG_WND.Length] = strMsg;
    }

    /// <summary>
    /// Saves the style's font size, draws LOG at 14 pt and the six debug lines at 20 pt, then
    /// restores the size so other users of the skin are unaffected.
    /// </summary>
    public void DrawLog()
    {
        if (!m_bShowLog) return;

        GUI.Box(new Rect(0, 0, 700, 600), string.Empty);

        int iFontSize = m_DbgLayout.customStyles[0].fontSize;
        m_DbgLayout.customStyles[0].fontSize = 14;
        GUI.contentColor = new Color(0.0f, 0.9f, 0.1f, 1f);

        for (int i = 0; i < LOG.Used; i++)
        {
            string temp = LOG.GetAt(i);
            GUI.Label(new Rect(0f, i * 20, 1200f, 70f), temp, m_DbgLayout.customStyles[0]);
        }

        GUI.contentColor = new Color(1.0f, 1f, 1f, 1f);
        m_DbgLayout.customStyles[0].fontSize = iFontSize;

        GUI.BeginGroup(new Rect(10, Screen.height - 150 - 10, 800, 600));
        {
            float fOfsY = 0f;
            m_DbgLayout.customStyles[0].fontSize = 20;
            foreach (var s in DBG_WND)
            {
                GUI.contentColor = Color.green;
                GUI.Label(new Rect(3.0f, fOfsY + 3f, 1200f, 40f), s, m_DbgLayout.customStyles[0]);
                fOfsY += 25f;
            }

            GUI.contentColor = Color.white;
            m_DbgLayout.customStyles[0].fontSize = iFontSize;
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Sets the Unity quality level and matches the mirrors and camera effects to it. Mirrors are
    /// off at 0; from 1 up they get their reflection material and a texture level shift of -2, -1,
    /// 0, 1, 1 for levels 1 to 5. View distance is 1 + 2 × level, e.g. 11 at level 5. AA needs
    /// level 4 or more and deferred rendering; SSAO needs level 4 or more and no lightmaps. Each
    /// main camera must carry both effect components.
    /// </summary>
    public void SetGfxQuality(int iLvl)
    {
        if (QualitySettings.GetQualityLevel() != iLvl)
            QualitySettings.SetQualityLevel(iLvl);
        Debug.Log("SetGfxQuality: " + QualitySettings.GetQualityLevel() + " (" + iLvl + ")");

        if (IsIMSMode)
        {
            // Set after the level switch so that the level's own vsync count does not win in IMS
            // mode.
            QualitySettings.vSyncCount = m_ImsMgr.VSYNC;
            Debug.Log("set vsync to: " + m_ImsMgr.VSYNC);
        }

        m_ReflectionPlanes = (MirrorReflection[])FindObjectsOfType(typeof(MirrorReflection));
        foreach (var rfl in m_ReflectionPlanes)
        {
            rfl.enabled = (iLvl > 0);
            if (iLvl >= 1) 
            { 
                rfl.gameObject.renderer.material = rfl.ReflMaterial;

                if (iLvl == 5)      rfl.TxLevelMod = 1;
                else if (iLvl == 4) rfl.TxLevelMod = 1;
                else if (iLvl == 3) rfl.TxLevelMod = 0;
                else if (iLvl == 2) rfl.TxLevelMod = -1;
                else if (iLvl == 1) rfl.TxLevelMod = -2;
            }
            rfl.MAX_DISTANCE = 1f + ((float)iLvl) * 2f;
        }

        // The auto-size limits for mirror textures are reset globally on each call.
        MirrorReflection.AUTOSIZE_MIN = 256;
        MirrorReflection.AUTOSIZE_MAX = 1024;


        foreach (var cam in m_MainCams)
        {
            cam.GetComponent<AntialiasingAsPostEffect>().enabled = (iLvl >= 4 && cam.actualRenderingPath == RenderingPath.DeferredLighting);
            cam.GetComponent<SSAOEffect>().enabled = (iLvl >= 4 && !m_Importer.UsingLightmaps);
        }

        m_Controller.OnGfxQualityChanged(iLvl);
    }

    /// <summary>
    /// Hides the default camera and activates the IMS root. Start calls this before Init, so Update
    /// can wait for the manager's IsInit.
    /// </summary>
    bool InitIMS()
    {
        Debug.Log("init IMS");

        m_DefaultCam.gameObject.SetActive(false);
        IMS_ROOT.SetActive(true);

        m_ImsMgr = IMS_ROOT.GetComponent<IMSManager>();
        m_ImsMgr.Init();

        return true;
    }

    /// <summary>
    /// Also disables the CharacterController on the default camera's parent.
    /// </summary>
    bool InitOVR()
    {
        Debug.Log("init OVR");

        m_DefaultCam.gameObject.SetActive(false);
        m_DefaultCam.transform.parent.gameObject.GetComponent<CharacterController>().enabled = false;

        OVR_ROOT.SetActive(true);

        return true;
    }

    /// <summary>
    /// Works on m_MainCams, so it is only valid after Init.
    /// </summary>
    public void EnableInGameCameras(bool bEnable)
    {
        foreach (var cam in m_MainCams)
            cam.enabled = bEnable;
    }

    /// <summary>
    /// Skipped in the editor and outside the viewer tool. The first step deletes the per-user
    /// Explorer entry for the extension; its failure, e.g. when the key is absent, is only logged.
    /// The second step writes the class entries under HKEY_CLASSES_ROOT, which needs the rights to
    /// write there.
    /// </summary>
    public void AssociateFileExtension(string ext)
    {
        if (Application.isEditor || !IsViewerTool) return;

        Debug.Log("AssociateFileExtension...");

        try
        {
            string s = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + ext;
            Registry.CurrentUser.DeleteSubKeyTree(s);
        }
        catch (Exception e)
        {
            Debug.Log("failed to remove explorer file ext " + ext);
            Debug.Log(e.Message);
        }

        try
        {
            //Create Key
            string curDir = Application.dataPath.Replace("/", "\\");
            // Example: dataPath C:/App/Viewer_Data becomes C:\App\Viewer_Data and curDir becomes
            // C:\App, the folder holding the executable.
            curDir = curDir.Substring(0, curDir.LastIndexOf("\\"));

            string appPath = curDir + "\\PalettePLAYSceneViewer.exe";
            Debug.Log(appPath);

            RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext);
            key.SetValue(string.Empty, "Palette Play File");
            key.Close();

            //Create Open Method
            key = Registry.ClassesRoot.CreateSubKey(ext + "\\Shell\\Open\\command");
            // %L is replaced by the clicked file's path, which Init reads through -sceneFile.
            key.SetValue(string.Empty, "\"" + appPath + "\" -sceneFile \"%L\"");
            key.Close();

            //Create Icon
            key = Registry.ClassesRoot.CreateSubKey(ext + "\\DefaultIcon");
            key.SetValue(string.Empty, curDir + "\\icon.ico");
            key.Close();
        }
        catch (Exception e)
        {
            Debug.Log("failed to create file association");
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Counts frames in half-second windows, so 30 frames in one window gives 60 FPS. After a stall
    /// of more than half a second past the deadline, the timer restarts at 0.5 instead of trying to
    /// catch up.
    /// </summary>
    private void UpdateFpsCounter()
    {
        m_fFpsCheck -= Time.deltaTime;
        if (m_fFpsCheck < 0f)
        {
            if (m_fFpsCheck < -0.5f)
                m_fFpsCheck = 0.5f;
            else
                m_fFpsCheck += 0.5f;

            m_Fps = m_FpsCnt * 2;
            m_FpsCnt = 0;
        }
        ++m_FpsCnt;
    }

    /// <summary>
    /// Waits for the end of the frame so rendering is finished, writes the capture files and then
    /// sets m_bQuit.
    /// </summary>
    IEnumerator CaptureSceneCo()
    {
        yield return new WaitForEndOfFrame();

        if (m_Capture.bOrthographicTopView)
        {
            // The first top view uses the main size, the first-shot colour and the auto-crop flag,
            // with fixed angles 90 and 0 where the second shot takes its Sec angles.
            Texture2D tex = m_Controller.CaptureSceneOrthoTop(m_Capture.iCaptureW, m_Capture.iCaptureH, m_Capture.bAutoCrop, 90f, 0f, m_Capture.colFirstShotBg, true);
            byte[] bytes = tex.EncodeToPNG();
            File.WriteAllBytes(m_Capture.strPath, bytes);

            if (m_Capture.bAddOrthographicTopView)
            {
                // The second file name swaps the extension: C:/out/shot.png becomes
                // C:/out/shot-1.png.
                string file = m_Capture.strPath;
                var iLastDot = file.LastIndexOf(".");
                if (iLastDot != -1)
                {
                    file = m_Capture.strPath.Remove(iLastDot, file.Length - iLastDot);
                    file += "-1.png";
                }
                tex = m_Controller.CaptureSceneOrthoTop(m_Capture.iCaptureSecW, m_Capture.iCaptureSecH, false, m_Capture.iSecShotIncl, m_Capture.iSecShotRotY, m_Capture.colSecShotBg, true);
                bytes = tex.EncodeToPNG();
                File.WriteAllBytes(file, bytes);
            }
        }
        else
        {
            Debug.Log("Application.CaptureScreenshot");
            m_Controller.CaptureScene(m_Capture.strPath, m_Capture.iCaptureW, m_Capture.iCaptureH);
        }

        Debug.Log("CaptureSceneCo done... quit now");
        m_bQuit = true;
    }
   
    /// <summary>
    /// Shows the mirror render count accumulated since the previous LateUpdate, then zeroes it for
    /// the next frame.
    /// </summary>
    void LateUpdate()
    {
        if (m_bAppInit)
        {
            if(ShowLog)
                SetLog(1, "rendered mirrors: " + MirrorReflection.ms_Rendered);

            MirrorReflection.ms_Rendered = 0;
        }
    }

    /// <summary>
    /// Unity log callback registered in Awake.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (m_DevLogger != null)
        {
            m_DevLogger.AddLog(logString, stackTrace, type);
        }

        LOG.Add(logString);
    }

    /// <summary>
    /// Always returns forward slashes, which also covers Windows paths produced by Path.Combine.
    /// </summary>
    public static string FormURI(string strFile, EnLocation eLocation = EnLocation.STREAMINGASSETS)
    {
        string url = _FormURI(strFile, eLocation);

        // convert to local (forward) directory style
        return url.Replace("\\", "/");
    }

    /// <summary>
    /// With local file access, or when editing outside play mode, streaming assets come from the
    /// platform folder on mobile targets and from the folder above the data folder elsewhere. TMP
    /// maps to a tmp subfolder of persistent data, and USERDATA to persistent data itself.
    /// Otherwise Helper.FormUrl turns the name into a URL.
    /// </summary>
    private static string _FormURI(string strFile, EnLocation eLocation = EnLocation.STREAMINGASSETS)
    {
        if ((Application.isEditor && !Application.isPlaying) || CanUseLocalFilesystem(false))
        {
            if (eLocation == EnLocation.STREAMINGASSETS)
            {
                if (Misaria.MobileHelper.IsMobileTargetPlatform)
                {
                    return Path.Combine(Application.streamingAssetsPath, strFile);
                }
                else
                {
                    return Application.dataPath + "/../" + strFile;
                }
            }
            else if (eLocation == EnLocation.TMP)
            {
                return Application.persistentDataPath + "/tmp/" + strFile;
            }            
            else
            {
                return Path.Combine(Application.persistentDataPath, strFile);
            }
        }
        else
        {
            strFile = Helper.FormUrl(strFile, false);
        }

        return strFile;
    }

    public static bool IsFileFromUserspace(string strFile)
    {
        // Substring test against the persistent data path with forward slashes, so paths built by
        // FormURI match.
        return (strFile.IndexOf(Application.persistentDataPath.Replace("\\", "/")) != -1);
    }
    
    /// <summary>
    /// Android refuses when direct access in the app folder is needed. The editor running a _web
    /// scene counts as local, even though IsNativeApp is false there.
    /// </summary>
    public static bool CanUseLocalFilesystem(bool bNeedDirectFileAccessInAppFolder)
    {
        if (Misaria.MobileHelper.IsAndroid && bNeedDirectFileAccessInAppFolder) return false;
        return Application.isEditor && Application.loadedLevelName.EndsWith("_web") ? true : IsNativeApp;
    }


    void DbgTestFuncA()
    {
              
    }

    void DbgTestFuncB()
    {
    }

    void DbgTestFuncC()
    {

    }

    void DbgTestFuncD()
    {
    }

    void OnAppXmlLoaded(byte[] bytes, WWW www, FileDownloader loader)
    {

        // Set before any check, so Update can go on to Init even if the file is missing or broken.
        m_bAppXmlProcessed = true;
        if (bytes == null)
        {
            Debug.LogError("app.xml not found!");
            return;
        }

        RyXmlDocument doc = RyXmlDocument.Load(new MemoryStream(bytes));
        RyXmlNode root = (null != doc) ? doc.Root : null;
        if (null == root || root.Name != "root")
        {
            Debug.LogError("failed to parse app.xml");
            return;
        }

        Debug.Log("reading app.xml...");


        // The optional Loca node sets the default language before loca.xml is requested, so the
        // first load uses it; loca.xml is requested even without the node.
        RyXmlNode locaXml = RyXml.FindNode(root.Childs, "Loca", true);
        if (locaXml != null)
        {
            string defaultLanguage = string.Empty;
            RyXml.XmlGetAttr(locaXml, "defaultLanguage", true, ref defaultLanguage);
            RyLocaManager.Instance.ChangeCountryCode(defaultLanguage, false);
        }
        RyLocaManager.Instance.LoadFromFile(FormURI("loca.xml", EnLocation.STREAMINGASSETS), true);

        // Gui/Theme passes its node to the themer; OnSceneReady later applies the scene colours on
        // top of it.
        RyXmlNode guiNode = RyXml.FindNode(root.Childs, "Gui", true);
        if (guiNode != null)
        {
            RyGUImanager.Instance.Themer.SetThemeNode(RyXml.FindNode(guiNode.Childs, "Theme", false));
        }
    }
}
