/*
 * Loads a packaged 3D scene from a local file or a URL, decompresses it on a worker thread, and
 * builds Unity GameObjects, meshes, materials, lights and cameras from it in stages. Load resets
 * everything through Clear and starts the LoadResource coroutine. From then on Update runs one
 * stage whenever the delay set by NextStep has run out, and each stage ends by calling NextStep
 * again. Every importer reads in sequence from the single shared MemStreamOut, so the stage order
 * must match the file layout. Textures, materials, meshes and nodes go into dictionaries keyed by
 * file id, and later stages resolve references against them. Once nodes exist, the public cubemap
 * and lightmap methods use lists filled during import, background threads blur cubemap faces, and
 * OnReady releases the per-load tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class SceneImporter : MonoBehaviour {
    /// <summary>
    /// Bit in the convert flags read by ImportHeader; ImportRest shows GuiFrame when it is set and
    /// hides it otherwise, except in screenshot mode.
    /// </summary>
    private const uint FL_ADD_GUI = 128u;
    /// <summary>
    /// Bit of the header flag word read in Import; when set, one or two background images sit
    /// between the fixed header and the payload and must be consumed before it.
    /// </summary>
    private const uint PHF_SCREENSHOT_ATTACHED = 1u;
    /// <summary>
    /// Header flag bit copied into SceneInfo.bIPad2Export; it changes nothing else during import.
    /// </summary>
    private const uint PHF_IPAD2 = 2u;
    private const uint PHF_2DDESIGNER = 4u;
    /// <summary>
    /// Header flag bit copied into SceneInfo.bMaterialExport.
    /// </summary>
    private const uint PHF_MATERIAL_EXPORT = 8u;
    /// <summary>
    /// Lower limit for diffuse alpha in 0–255 units, applied in ImportMaterials only when greater
    /// than zero; for example 51 raises any smaller positive alpha to 0.2.
    /// </summary>
    private static int MIN_ALPHA;

    /// <summary>
    /// Set by Decompress on the decode thread; while it is null, UnpackProgress reports 0.
    /// </summary>
    private RyDecoderCs.RyProgress m_RyProgress;
    private Thread m_DecodeThread;
    /// <summary>
    /// Copied from the header in Import so CoDecompress, which takes no arguments as a ThreadStart,
    /// can pass it to the decoder.
    /// </summary>
    private int m_iCompressionMethode;
    /// <summary>
    /// True when the header carries a 3×3 post transform; m_mxPostTransform holds it, and stays
    /// identity otherwise.
    /// </summary>
    private bool m_bDoPostTransform;
    private Bounds m_SceneBounds;
    /// <summary>
    /// Seconds left before Update may run the current step; NextStep sets it and every frame lowers
    /// it, so it can go below zero.
    /// </summary>
    private float m_fNextStep;
    /// <summary>
    /// True while the decode thread runs; during that time the DECOMPRESS step only copies unpack
    /// progress instead of calling Import again.
    /// </summary>
    private bool m_bStepPending;
    /// <summary>
    /// Flag word read at the start of the decompressed header; ImportRest tests FL_ADD_GUI in it.
    /// </summary>
    private uint m_uiConvertFlags;
    /// <summary>
    /// Blur share of GetProgress for older files; Update's DONE step sets it from the async blur
    /// counter.
    /// </summary>
    private float m_fBlurProgress;
    private float m_fNxtStepDur;
    /// <summary>
    /// Counts textures flagged as lightmaps in LoadTexture; these are left out of the texture
    /// statistics.
    /// </summary>
    private int m_iLightmapsCnt;
    /// <summary>
    /// Wraps the compressed bytes handed to the decoder; its Position over Length is the unpack
    /// progress.
    /// </summary>
    private MemoryStream m_memIn;
    private EnStep m_eStep;
    /// <summary>
    /// Holds the materials built in ImportMaterials, keyed by material id; nodes copy from these
    /// rather than assigning them directly. Adding a duplicate id throws ArgumentException, which
    /// Update reports as CORRUPT_FILE.
    /// </summary>
    private Dictionary<int, Material> m_dcMaterials = new Dictionary<int, Material>();
    /// <summary>
    /// Meshes keyed by mesh id, filled in ImportMeshes and resolved per node in ImportNode.
    /// </summary>
    private Dictionary<int, MeshInf> m_dcMeshes = new Dictionary<int, MeshInf>();
    /// <summary>
    /// Textures keyed by texture id. Materials, the logo, lightmaps and pregenerated cubemaps look
    /// ids up here, so it must stay filled until the lightmap methods have run; OnReady clears it.
    /// </summary>
    private Dictionary<int, TxInf> m_dcTextures = new Dictionary<int, TxInf>();
    /// <summary>
    /// Nodes keyed by node id, filled only by the flat node format, so that a later record can find
    /// its parent.
    /// </summary>
    private Dictionary<int, GameObject> m_dcNodes = new Dictionary<int, GameObject>();
    /// <summary>
    /// Camera nodes in file order; ImportRest requires at least one and stores each pose in it.
    /// </summary>
    private List<CamNode> m_dcCamNodes = new List<CamNode>();
    private Matrix4x4 m_mxPostTransform = Matrix4x4.identity;
    private float m_fAppliedMetricsFactor = 1f;
    private SceneInf m_SceneInfo = new SceneInf();
    /// <summary>
    /// Pregenerated cubemap sets read in LoadSceneSettings. When it has entries, cubemaps are
    /// filled from textures instead of being rendered, and no blur runs.
    /// </summary>
    private List<CubeMapSetGenerated> m_ListGeneratedCubemapSets = new List<CubeMapSetGenerated>();

    /// <summary>
    /// Clear replaces the instance, so a reference kept from an earlier load no longer reflects the
    /// current scene.
    /// </summary>
    public SceneInf SceneInfo {
        get {
            return this.m_SceneInfo;
        }

    }

    public GUISkin m_ColSkinPal;

    /// <summary>
    /// When true and DEFAULT_CUBMAP is set, OnReady gives every reflective object that cubemap
    /// instead of the ones computed for the scene.
    /// </summary>
    public bool UseDefaultCubemap {
        get {
            return this.m_bUseDefaultCubemap;
        }

        set {
            this.m_bUseDefaultCubemap = value;
        }

    }

    public EnStep Step {
        get {
            return this.m_eStep;
        }

    }

    /// <summary>
    /// Remaining delay of the current step; it can be negative while Update waits on other
    /// conditions.
    /// </summary>
    public float NextStepTimeout {
        get {
            return this.m_fNextStep;
        }

    }

    /// <summary>
    /// The full delay most recently passed to NextStep, so a caller can relate NextStepTimeout to
    /// it.
    /// </summary>
    public float NextStepDuration {
        get {
            return this.m_fNxtStepDur;
        }

    }

    /// <summary>
    /// True only when at least one lightmap id from the file matched a loaded texture.
    /// </summary>
    public bool UsingLightmaps {
        get {
            return this.m_SceneInfo.iLightmapCount > 0;
        }

    }

    /// <summary>
    /// Filled by ApplyLightmapsUser or ApplyLightmapsUnity with the lightmap textures in the order
    /// of m_dcLightmapsIds.
    /// </summary>
    public List<UnityEngine.Texture> m_dcLightmaps = new List<UnityEngine.Texture>();
    /// <summary>
    /// Lightmap texture ids in file order, keeping only those found in m_dcTextures; a position in
    /// this list becomes a Unity lightmap index in ApplyLightmapsUnity.
    /// </summary>
    private List<int> m_dcLightmapsIds = new List<int>();
    /// <summary>
    /// One entry per mesh node that has a resolved material and a lightmap id above zero; the
    /// lightmap methods swap materials from this list.
    /// </summary>
    private List<LightMapObj> m_GbjToLightmap = new List<LightMapObj>();

    public List<LightMapObj> LightmapObjects {
        get {
            return this.m_GbjToLightmap;
        }

    }

    /// <summary>
    /// Four cubemaps per capture position, added in the order full, low, mid, high blur;
    /// AddCubeMapAt counts on that order when it takes the last four entries.
    /// </summary>
    public List<UnityEngine.Cubemap> USED_CUBMAPS = new List<UnityEngine.Cubemap>();
    /// <summary>
    /// One entry per capture position that has objects assigned; the blur threads read it while
    /// they run, which is why Clear joins them first.
    /// </summary>
    private List<CubeMapInf> m_ListCubemaps = new List<CubeMapInf>();
    /// <summary>
    /// Nodes whose material needs a reflection cubemap: either the reflect color alpha is above
    /// 0.01 or the additional reflection is above 0.001.
    /// </summary>
    private List<GameObject> m_ListGbjsNeedCubemap = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Light GameObjects created in ImportNode; OnReady clears the list, but the lights stay in the
    /// scene.
    /// </summary>
    private List<GameObject> m_ListLights = new List<UnityEngine.GameObject>();

    public List<GameObject> ListLights {
        get {
            return this.m_ListLights;
        }

    }

    /// <summary>
    /// Set by CalcSceneBoundingBox during ImportRest; SetupCubmaps places cubemap sample points
    /// inside it.
    /// </summary>
    public Bounds SceneBounds {
        get {
            return this.m_SceneBounds;
        }

    }

    /// <summary>
    /// WWW progress clamped to 0..1; it stays 0 when loading from disk in the viewer tool.
    /// </summary>
    public float DownloadProgress {
        get {
            return Mathf.Clamp(this.m_fDownloadProgress, 0f, 1f);
        }

    }

    public float AppliedMetricsFactor {
        get {
            return this.m_fAppliedMetricsFactor;
        }

    }

    /// <summary>
    /// Static, so the value applies to every importer and to later loads; it must be set before the
    /// MATERIALS step to have any effect.
    /// </summary>
    public static int MinAlpha {
        set {
            SceneImporter.MIN_ALPHA = value;
        }

    }

    /// <summary>
    /// Value that must be the first int of the file; Import and GetImagesSectionEndPosition compare
    /// against it.
    /// </summary>
    private static int WEBPACKAGE_FOOTPRINT = 1347901778;
    /// <summary>
    /// Separator int that CheckMark expects between sections; it is compared as unsigned.
    /// </summary>
    private static uint WEBPACKAGE_CHECK_MARK = 2864434397u;
    /// <summary>
    /// Inclusive range of accepted file versions; the version constants below gate optional fields
    /// that only newer files contain.
    /// </summary>
    public static int WEBPACKAGE_COMP_VERSION_MIN = 1011;
    public static int WEBPACKAGE_COMP_VERSION_MAX = 1026;
    public static int WEBPACKAGE_VERSION_1012 = 1012;
    public static int WEBPACKAGE_VERSION_1013 = 1013;
    public static int WEBPACKAGE_VERSION_1014 = 1014;
    public static int WEBPACKAGE_VERSION_1015 = 1015;
    public static int WEBPACKAGE_VERSION_1016 = 1016;
    public static int WEBPACKAGE_VERSION_1017 = 1017;
    public static int WEBPACKAGE_VERSION_1018 = 1018;
    public static int WEBPACKAGE_VERSION_1019 = 1019;
    public static int WEBPACKAGE_VERSION_1020 = 1020;
    public static int WEBPACKAGE_VERSION_1021 = 1021;
    public static int WEBPACKAGE_VERSION_1022 = 1022;
    public static int WEBPACKAGE_VERSION_1023 = 1023;
    public static int WEBPACKAGE_VERSION_1024 = 1024;
    public static int WEBPACKAGE_VERSION_1025 = 1025;
    public static int WEBPACKAGE_VERSION_1026 = 1026;
    /// <summary>
    /// Byte offset just past the fixed header of twelve ints that Import reads;
    /// GetImagesSectionEndPosition seeks here directly.
    /// </summary>
    private static int HEADERSIZE = 48;
    /// <summary>
    /// Lets ImportMaterials pick the "_soft" alpha shader variant for soft transparent materials.
    /// </summary>
    private static bool ALLOW_SOFT_GLAS_SHADER = true;

    public List<CamNode> CamList {
        get {
            return this.m_dcCamNodes;
        }

    }

    /// <summary>
    /// Default GUI colors; ResetColors restores them on every Clear, and ImportRest overrides them
    /// for files of version 1014 and later.
    /// </summary>
    public Color DEF_COL_GUIMAIN = new Color(1f, 1f, 1f, 1f);
    public Color DEF_COL_GUIBG = new Color(0.4f, 0.4f, 0.4f, 0.7f);
    public Color DEF_COL_GUIOUTLFNT = new Color(0.6f, 0.8f, 0.8f, 1f);
    /// <summary>
    /// Must have a ClothFxTurnover component whenever TRANSITION is CLOTH_TURNOVER, because InitFx
    /// and the LAUNCH step call it.
    /// </summary>
    public GameObject m_ClothFxTurnover;
    /// <summary>
    /// Static and shared by all loads; Load sets it to NONE in screenshot mode and does not set it
    /// back.
    /// </summary>
    public static EnFxTransition TRANSITION = EnFxTransition.CLOTH_TURNOVER;
    /// <summary>
    /// Upper limit for the size of rendered cubemaps; pregenerated sets use their own size.
    /// </summary>
    private static int CUBEMAPMAX_SIZE = 256;
    /// <summary>
    /// Cubemap assigned to all reflective objects when UseDefaultCubemap is true.
    /// </summary>
    public Cubemap DEFAULT_CUBMAP;
    private bool m_bUseDefaultCubemap;
    /// <summary>
    /// Text of the last error, taken from an exception, from WWW or from Err; it can be null when a
    /// download ends without data.
    /// </summary>
    private string m_LastError;
    private EnError m_eError;
    private EnStatus m_eState;
    private float m_fDownloadProgress;
    /// <summary>
    /// The stream every importer reads from; it holds the raw file until Decompress replaces it
    /// with the decoded payload.
    /// </summary>
    private MemStreamOut m_MemFile;

    /// <summary>
    /// Progress of the background decode, measured by how far the decoder has consumed m_memIn; for
    /// example 3 MB read out of 12 MB gives 0.25.
    /// </summary>
    public float UnpackProgress {
        get {
            if (this.m_RyProgress != null) {
                float result = 0f;
                if ((this.m_memIn != null) && (this.m_memIn.Length > 0)) {
                    result = Mathf.Clamp(((float)this.m_memIn.Position) / ((float)this.m_memIn.Length), 0f, 1f);
                }
                return result;
            }
            return 0f;
        }

    }

    public string ErrorDetail {
        get {
            return this.m_LastError;
        }

    }

    public EnError Error {
        get {
            return this.m_eError;
        }

    }

    public EnStatus State {
        get {
            return this.m_eState;
        }

    }

    /// <summary>
    /// Two slots; the second stays null when the file holds only one image. OnReady destroys them
    /// unless the viewer tool is running.
    /// </summary>
    public Texture2D[] BgImages {
        get {
            return this.m_txBgImages;
        }

    }

    public LogoData Logo {
        get {
            return this.m_LogoData;
        }

    }

    /// <summary>
    /// TickCount in milliseconds when loading started; Import restarts it for uncompressed files.
    /// </summary>
    public int StartTimeLoading {
        get {
            return this.m_t1;
        }

    }

    public Color ColGuiMain {
        get {
            return this.m_ColGuiMain;
        }

    }

    public Color ColGuiBg {
        get {
            return this.m_ColGuiBg;
        }

    }

    public Color ColGuiOutlFnt {
        get {
            return this.m_ColGuiOutlFnt;
        }

    }

    private void Awake() {
    }

    private int m_t1;

    /// <summary>
    /// Resets every piece of load state so that Load can start fresh. It waits for the blur
    /// threads, destroys the previous scene root, disposes the streams and empties every table. It
    /// then unloads unused assets.
    /// </summary>
    public void Clear() {
        GameObject gbj;
        int i;
        // A previous load's blur threads still read the cubemap list and counters reset below.
        if (this.m_BlurThreadA != null) {
            this.m_BlurThreadA.Join();
        }
        if (this.m_BlurThreadB != null) {
            this.m_BlurThreadB.Join();
        }
        // ImportNode gives no id suffix to a node named "root", so the top node of the previous
        // scene can be found by this name.
        gbj = Helper.FindChild(null, "root");
        if (gbj != null) {
            Destroy(gbj);
            gbj = null;
        }
        if (this.m_memIn != null) {
            this.m_memIn.Dispose();
        }
        if (this.m_MemFile != null) {
            this.m_MemFile.Reset();
        }
        this.m_LastError = null;
        this.m_fDownloadProgress = 0f;
        this.m_eError = EnError.NONE;
        this.m_eState = EnStatus.NONE;
        this.m_MemFile = null;
        this.m_t1 = 0;
        this.m_RyProgress = null;
        this.m_iCompressionMethode = 0;
        this.m_bDoPostTransform = false;
        this.m_mxPostTransform = Matrix4x4.identity;
        this.m_fAppliedMetricsFactor = 1f;
        this.m_memIn = null;
        this.m_SceneInfo = new SceneInf();
        this.m_eStep = EnStep.NONE;
        this.m_bStepPending = false;
        this.m_uiConvertFlags = 0u;
        this.m_LogoData = null;
        this.m_fBlurProgress = 0f;
        this.m_iBlurPending = 0;
        this.m_iBlurProcessedCnt = 0;
        this.m_iTexturesToLoad = 0;
        // An index of -1 tells ImportTextures and ImportNodes to read their mark and count on the
        // next call.
        this.m_iTextureLoadIdx = -1;
        this.m_iTextureLoad_t1 = 0;
        this.m_iNodesToLoad = 0;
        this.m_iNodeLoadIdx = -1;
        this.m_iNodeLoad_t1 = 0;
        this.m_txBgImages = null;
        this.m_iLightmapsCnt = 0;
        this.m_dcMaterials.Clear();
        this.m_dcMeshes.Clear();
        this.m_dcTextures.Clear();
        this.m_dcNodes.Clear();
        this.m_dcCamNodes.Clear();
        this.m_ListGbjsNeedCubemap.Clear();
        this.m_ListCubemaps.Clear();
        this.m_dcLightmaps.Clear();
        this.m_dcLightmapsIds.Clear();
        this.m_GbjToLightmap.Clear();
        this.m_ListLights.Clear();
        this.m_ListGeneratedCubemapSets.Clear();
        this.m_bDoInitFx = false;
        this.ResetColors();
        // One slot per EnStep value; GetProgress weights these.
        for (i = 0; i < this.m_aProgress.Length; i = (i + 1)) {
            this.m_aProgress[i] = 0f;
        }
        this.USED_CUBMAPS.Clear();
        if (this.m_DecodeThread != null) {
            this.m_DecodeThread = null;
        }
        if (this.m_BlurThreadA != null) {
            this.m_BlurThreadA = null;
        }
        if (this.m_BlurThreadB != null) {
            this.m_BlurThreadB = null;
        }
        // Frees assets that are no longer referenced once the previous scene and the tables above
        // are released.
        Resources.UnloadUnusedAssets();
        Helper.MemCleanup(false);
    }

    /// <summary>
    /// Turns the given path into the input for LoadResource and starts loading. It returns false
    /// only when the path has three characters or fewer after any scheme is removed; true means the
    /// download has started, not that the scene is loaded.
    /// </summary>
    public bool Load(string strFile) {
        App app;
        app = App.Instance;
        if (app.IsScreenShotMode) {
            TRANSITION = EnFxTransition.NONE;
        }
        this.Clear();
        app.EnableInGameCameras(false);
        // Both prefixes are seven characters long, so one Remove call strips either of them.
        if ((strFile.StartsWith("http://")) || (strFile.StartsWith("file://"))) {
            strFile = strFile.Remove(0, 7);
        }
        if (strFile.Length <= 3) {
            return false;
        }
        // Backslashes become forward slashes so the URL and path checks below see one separator.
        strFile = strFile.Replace("\\", "/");
        string strInput = string.Empty;
        if (!app.IsViewerTool) {
            if (((strFile[0] != '/') && (strFile[1] == ':'))) {
                strFile = "/" + strFile;
            }
            strInput = strFile;
            if ((!strInput.StartsWith("file://")) && (!strInput.StartsWith("http://"))) {
                // In the web player a relative path is resolved against the folder of the page
                // URL. A trailing ".unity3d" file name is cut off, trailing slashes are trimmed,
                // and exactly one slash is added before strFile.
                if (Application.isWebPlayer) {
                    string strPath = Application.absoluteURL.Replace("\\", "/");
                    if (strPath.EndsWith(".unity3d")) {
                        int lastSlash = strPath.LastIndexOf("/");
                        if (lastSlash != -1) {
                            strPath = strPath.Substring(0, lastSlash);
                        }
                    }
                    while (strPath.EndsWith("/")) {
                        strPath = strPath.Remove(strPath.Length - 1, 1);
                    }
                    if (strPath.Length > 0) {
                        strPath = strPath + "/";
                    }
                    strInput = strPath + strFile;
                }
            } else {
                // Here the path still starts with a scheme, which is replaced by the first seven
                // characters of the page URL.
                strInput = strInput.Remove(0, 7);
                if (Application.absoluteURL.Length > 7) {
                    strInput = strInput.Insert(0, Application.absoluteURL.Substring(0, 7));
                }
            }
            if ((!strInput.StartsWith("file://")) && (!strInput.StartsWith("http://"))) {
                strInput = strInput.Insert(0, (((Application.isEditor) || (!Application.isWebPlayer)) ? "file://" : "http://"));
            }
        } else {
            // The viewer tool opens the file directly with File.Open, so the path keeps no scheme.
            strInput = strFile;
        }
        StartCoroutine(this.LoadResource(strInput));
        return true;
    }

    /// <summary>
    /// Coroutine for the DOWNLOAD step. In the viewer tool it reads the file synchronously;
    /// otherwise it polls WWW every 10 ms and copies the progress. On success m_MemFile holds the
    /// bytes and NextStep moves on to DECOMPRESS. On failure the state is ERR and the step stays
    /// DOWNLOAD, so Update does nothing more.
    /// </summary>
    private IEnumerator LoadResource(string path) {
        this.m_eStep = EnStep.DOWNLOAD;
        this.m_eState = EnStatus.DOWNLOAD;
        // strSceneFile is stored without its scheme, for display and statistics.
        this.m_SceneInfo.strSceneFile = path;
        if ((this.m_SceneInfo.strSceneFile.StartsWith("http://")) || (this.m_SceneInfo.strSceneFile.StartsWith("file://"))) {
            this.m_SceneInfo.strSceneFile = this.m_SceneInfo.strSceneFile.Remove(0, 7);
        }
        Debug.Log("load:" + path);
        this.m_t1 = System.Environment.TickCount;
        if (App.Instance.IsViewerTool) {
            Debug.Log("load from disk");
            try {
                BinaryReader binReader;
                byte[] buf;
                binReader = new BinaryReader(File.Open(this.m_SceneInfo.strSceneFile, FileMode.Open));
                buf = binReader.ReadBytes((int)binReader.BaseStream.Length);
                // The whole file is read into memory because every later stage reads from this
                // single stream.
                this.m_MemFile = new MemStreamOut(buf, 0, 0);
                binReader.Close();
                this.NextStep(0.25f);
            } catch (System.Exception ex) {
                this.m_LastError = ex.Message;
                this.m_eError = EnError.FILE_NOT_FOUND;
                this.m_eState = EnStatus.ERR;
                Debug.Log(ex.ToString());
            }
        } else {
            WWW www = null;
            try {
                www = new WWW(path);
            } catch (System.Exception ex) {
                this.m_LastError = ex.Message;
                this.m_eError = EnError.FILE_NOT_FOUND;
                this.m_eState = EnStatus.ERR;
                Debug.Log(ex.ToString());
            }
            // WWW can report an error right after it is constructed; this is checked before the
            // loop begins.
            if ((www != null) && ( this.m_eError == EnError.NONE ) && ( www.error != null ) ) {
                this.m_LastError = www.error;
                this.m_eError = EnError.FILE_NOT_FOUND;
                this.m_eState = EnStatus.ERR;
                Debug.Log(this.m_LastError);
            }
            if ( this.m_eError == EnError.NONE ) {
                // The loop ends when the download finishes or an error appears; the yield returns
                // control to Unity between checks.
                while ( (this.m_eError == EnError.NONE) && (!www.isDone) ) {
                    this.m_fDownloadProgress = www.progress;
                    this.m_aProgress[(int)EnStep.DOWNLOAD] = this.m_fDownloadProgress;
                    if (www.error != null) {
                        this.m_LastError = www.error;
                        this.m_eError = EnError.DOWNLOAD_FAILED;
                        this.m_eState = EnStatus.ERR;
                        Debug.Log(this.m_LastError);
                        break;
                    }
                    yield return new WaitForSeconds(0.01f);
                }
                if ( (www != null) && ( this.m_eError == EnError.NONE ) ) {
                    // A finished download without bytes counts as a failure too; m_LastError may
                    // then be null.
                    if ( ( www.error != null ) || ( www.bytes == null ) ) {
                        this.m_LastError = www.error;
                        this.m_eError = EnError.DOWNLOAD_FAILED;
                        this.m_eState = EnStatus.ERR;
                        Debug.Log(this.m_LastError);
                    }
                }
                if ( this.m_eError == EnError.NONE ) {
                    int t2;
                    Debug.Log("file load / download done! (size: " + www.bytes.Length + ")");
                    this.m_MemFile = new MemStreamOut(www.bytes, 0, 0);
                    t2 = System.Environment.TickCount;
                    // Download time in seconds, from the TickCount difference in milliseconds.
                    this.m_SceneInfo.fDownloadTime = (t2 - this.m_t1) / 1000f;
                    this.NextStep(0.25f);
                }
            }
        }
    }

    /// <summary>
    /// Reads one int and compares it, as unsigned, with WEBPACKAGE_CHECK_MARK. The int is consumed
    /// either way. On a mismatch it sets CORRUPT_FILE, and every caller stops its section.
    /// </summary>
    private bool CheckMark() {
        uint iMark;
        iMark = (uint)this.m_MemFile.ReadInt();
        if (iMark != SceneImporter.WEBPACKAGE_CHECK_MARK) {
            this.Err(EnError.CORRUPT_FILE, "check mark failed");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Records the error and switches the state to ERR. Update runs no further step while m_eError
    /// is set, and only Clear resets it.
    /// </summary>
    private void Err(EnError err, string strMsg) {
        this.m_eError = err;
        this.m_eState = EnStatus.ERR;
        Debug.Log("error importing scene: " + strMsg);
        this.m_LastError = strMsg;
    }

    private int m_iTextureLoadIdx = -1;
    private int m_iNodeLoadIdx = -1;

    /// <summary>
    /// Drives the import state machine once per frame. Each frame lowers the delay by at most 0.25
    /// s, so a single long frame cannot skip a step's delay: with a delay of 0.25 and a 2 s frame
    /// the timer reaches exactly 0, which is not below 0, and the step runs on the following frame.
    /// Exceptions thrown inside a step become errors.
    /// </summary>
    public void Update() {
        this.m_fNextStep -= Mathf.Min(Time.deltaTime, 0.25f);
        try {
            // Importers that return false have already called Err, so their return values are not
            // checked here; the error condition alone stops further steps.
            if ((this.m_fNextStep < 0f) && (this.m_eError == EnError.NONE) && (this.m_eState != EnStatus.LOADED)) {
                switch (this.m_eStep) {
                // On the first pass Import parses the file header and either starts the decode
                // thread or moves straight on to HEADER.
                case EnStep.DECOMPRESS:
                    if (!this.m_bStepPending) {
                        this.Import();
                    } else {
                        this.m_aProgress[(int)EnStep.DECOMPRESS] = this.UnpackProgress;
                    }

                    break;
                // The compressed input is no longer needed once decoding has finished, so it is
                // released before the decoded header is parsed.
                case EnStep.HEADER:
                    if (this.m_memIn != null) {
                        this.m_memIn.Close();
                        this.m_memIn.Dispose();
                    }
                    this.m_memIn = null;
                    this.m_RyProgress = null;
                    if (this.m_DecodeThread != null) {
                        this.m_DecodeThread = null;
                    }
                    Helper.MemCleanup(false);
                    Debug.Log(string.Format("time decompression: {0:0.00} s",
                        this.m_SceneInfo.fDecomprTime));
                    this.ImportHeader();
                    break;
                // Each call loads at most one texture, which spreads texture decoding across
                // frames.
                case EnStep.TEXTURES:
                    this.ImportTextures();
                    break;
                case EnStep.TEXTURES_ADD:
                    this.ImportTextures();
                    break;
                case EnStep.MATERIALS:
                    this.ImportMaterials();
                    break;
                case EnStep.MESHES:
                    this.ImportMeshes();
                    break;
                // Files of version 1017 and later store a flat node list imported in chunks; older
                // files store a tree imported in one call.
                case EnStep.NODES:
                    if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1017) {
                        this.ImportNodes();
                    } else {
                        this.ImportNodesRecursive();
                    }
                    break;
                case EnStep.REST:
                    this.ImportRest();
                    break;
                case EnStep.DONE:
                    // Waits until both blur threads have finished. The target count is cubemaps ×
                    // 3 blur levels × 6 faces; for example 2 cubemaps give 36 blurs.
                    if ((this.BLUR_ASYNC) && (this.m_iBlurPending > 0)) {
                        App.Instance.SetLog(1,
                            string.Format("cubemap-blur: {0} / {1}",
                                this.m_iBlurProcessedCnt, this.m_ListCubemaps.Count * 3 * 6));
                        this.m_fBlurProgress = Mathf.Min(1f, ((float)this.m_iBlurProcessedCnt) /
                            ((float)(this.m_ListCubemaps.Count * 3 * 6)));
                        break;
                    }
                    // The blurred pixel data is uploaded on the main thread. Pregenerated sets
                    // skip this because their blur levels came from textures.
                    if ((this.m_ListGeneratedCubemapSets.Count == 0) && (this.BLUR_ASYNC)) {
                        this.OnAsyncBlurDone();
                    }
                    this.m_fBlurProgress = 1f;
                    int t2 = System.Environment.TickCount;
                    this.m_SceneInfo.fOpenTime = (t2 - this.m_t1) / 1000f;
                    // The transition coroutine calls NextStep itself after a frame. Until then
                    // this step repeats every frame, and m_bDoInitFx keeps it from being started
                    // twice.
                    if ( ( TRANSITION != EnFxTransition.NONE) && (!App.Instance.IsViewerTool) ) {
                        if (!this.m_bDoInitFx) {
                            this.m_bDoInitFx = true;
                            this.StartCoroutine(this.InitFx());
                        }
                    } else {
                        this.NextStep(0.25f);
                    }
                    break;
                case EnStep.LAUNCH:
                    // NextStep never goes past LAUNCH, and the LOADED state stops Update from
                    // running any step again.
                    if (TRANSITION == EnFxTransition.CLOTH_TURNOVER) {
                        this.m_ClothFxTurnover.GetComponent<ClothFxTurnover>().ExitFx();
                    }
                    Debug.Log("EnStep.LAUNCH!!!!!!!!!!");
                    this.m_eState = EnStatus.LOADED;
                    this.OnReady();
                    break;
                }
            }
        } catch (ArgumentException ex) {
            Debug.Log(ex.ToString());
            this.Err(EnError.CORRUPT_FILE, ex.Message);
        } catch (System.Exception ex) {
            Debug.Log(ex.ToString());
            this.Err(EnError.UNKNOWN, ex.Message);
        }
        if (App.Instance.ShowLog) {
            this.DrawCubeMapShootPoints();
        }
    }

    /// <summary>
    /// Reads the header of any MemStreamOut without touching instance state. It returns -1 unless
    /// the footprint matches, the version is accepted and at least 1016, and the screenshot flag is
    /// set. Otherwise it returns the int stored right after the fixed header, and the stream is
    /// left just past that int.
    /// </summary>
    private int GetImagesSectionEndPosition(MemStreamOut MemFile,
        out int iFileVersion) {
        int iMark;
        int iFlags;
        iMark = MemFile.ReadInt();
        iFileVersion = MemFile.ReadInt();
        iFlags = MemFile.ReadInt();
        // Jumps over the rest of the fixed header, whatever the first three ints held.
        MemFile.Pos = SceneImporter.HEADERSIZE;
        if (iMark != SceneImporter.WEBPACKAGE_FOOTPRINT) {
            return -1;
        }
        if ((iFileVersion < SceneImporter.WEBPACKAGE_COMP_VERSION_MIN) || (iFileVersion > SceneImporter.WEBPACKAGE_COMP_VERSION_MAX)) {
            return -1;
        }
        if (iFileVersion < SceneImporter.WEBPACKAGE_VERSION_1016) {
            return -1;
        }
        if ((iFlags & SceneImporter.PHF_SCREENSHOT_ATTACHED) == 0) {
            return -1;
        }
        int iEndPos = MemFile.ReadInt();
        return iEndPos;
    }

    /// <summary>
    /// Parses the fixed header of the downloaded file and prepares the payload. All twelve header
    /// ints are read before the footprint is checked, so the position is past the header in every
    /// case. Then come the optional background images and, from version 1022, a metadata string.
    /// After that the payload is either handed to the decode thread or, if stored raw, read in
    /// place.
    /// </summary>
    private bool Import() {
        int iMark;
        int iFlags;
        int iCompressionMethod;
        iMark = this.m_MemFile.ReadInt();
        this.m_SceneInfo.iFileVersion = this.m_MemFile.ReadInt();
        iFlags = this.m_MemFile.ReadInt();
        iCompressionMethod = this.m_MemFile.ReadInt();
        this.m_SceneInfo.uiCompressedSize = (uint)this.m_MemFile.ReadInt();
        this.m_SceneInfo.uiUncompressedSize = (uint)this.m_MemFile.ReadInt();
        int iReserved = this.m_MemFile.ReadInt();
        int iReserved2 = this.m_MemFile.ReadInt();
        this.m_SceneInfo.iFileCreatedWithExporterVersion = this.m_MemFile.ReadInt();
        int iExporterVersionBuild = this.m_MemFile.ReadInt();
        // The low 31 bits are the exporter build number and the top bit marks a 64-bit exporter;
        // for example 0x80000123 gives build 291 with the flag set.
        this.m_SceneInfo.iFileCreatedWithExporterBuildNr = iExporterVersionBuild & 2147483647;
        this.m_SceneInfo.bFileCreatedWith64Version = (iExporterVersionBuild & 2147483648u) != 0;
        int iReserved3 = this.m_MemFile.ReadInt();
        int iReserved4 = this.m_MemFile.ReadInt();
        if (iMark != SceneImporter.WEBPACKAGE_FOOTPRINT) {
            this.Err(EnError.INVALID_FILE, string.Format("invalid footprint"));
            return false;
        }
        Debug.Log("file version: " + this.m_SceneInfo.iFileVersion);
        // The message shows versions in thousandths, so a file version of 1027 appears as "1.027".
        if ((this.m_SceneInfo.iFileVersion < SceneImporter.WEBPACKAGE_COMP_VERSION_MIN) || (this.m_SceneInfo.iFileVersion >
             SceneImporter.WEBPACKAGE_COMP_VERSION_MAX)) {
            this.Err(EnError.NONCOMPATIBLE_VERSION, string.Format(
                    "provided version: {0:0.000}; min/max version: {1:0.000}/{2:0.000}",
                    ((float)this.m_SceneInfo.iFileVersion) / 1000f,
                    ((float)SceneImporter.WEBPACKAGE_COMP_VERSION_MIN) /
                        1000f, ((float)SceneImporter.WEBPACKAGE_COMP_VERSION_MAX) / 1000f));
            return false;
        }
        this.m_SceneInfo.bIPad2Export = (iFlags & SceneImporter.PHF_IPAD2) != 0;
        this.m_SceneInfo.bMaterialExport = (iFlags & SceneImporter.PHF_MATERIAL_EXPORT) != 0;
        // Background images lie between the header and the payload and must be consumed here, so
        // that the payload begins at the current position.
        if (((iFlags & SceneImporter.PHF_SCREENSHOT_ATTACHED) != 0) &&
            (!this.LoadBgImageFiles(this.m_MemFile, this.m_SceneInfo.iFileVersion,
                    false))) {
            return false;
        }
        // From version 1022 a marker int that must equal 111 comes next, followed by a multibyte
        // metadata string.
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1022) {
            int iReserved5 = this.m_MemFile.ReadInt();
            if (iReserved5 != 111) {
                this.Err(EnError.INVALID_FILE,
                    string.Format("invalid bytesequence encountered! (111)"));
                return false;
            }
            this.m_SceneInfo.strMetaDataStr = this.m_MemFile.ReadMbStr();
        }
        if (iCompressionMethod != 0) {
            // The whole compressed payload must fit in the bytes that remain after the current
            // position; the cast to long lets the unsigned size be compared with the remaining
            // byte count.
            if (((long)this.m_SceneInfo.uiCompressedSize) >
                (this.m_MemFile.Size - this.m_MemFile.Pos)) {
                Debug.Log("m_SceneInfo.uiCompressedSize: " +
                    this.m_SceneInfo.uiCompressedSize);
                Debug.Log("m_MemFile.Size: " + this.m_MemFile.Size);
                Debug.Log("m_MemFile.Pos: " + this.m_MemFile.Pos);
                this.Err(EnError.CORRUPT_FILE, string.Format("file incomplete (too short)!"));
                return false;
            }
            this.m_iCompressionMethode = iCompressionMethod;
            Debug.Log("decompressing");
            // m_bStepPending is set once the thread has started, so Update only copies unpack
            // progress until CoDecompress clears it.
            this.m_DecodeThread = new Thread((ThreadStart)this.CoDecompress);
            this.m_DecodeThread.Start();
            this.m_bStepPending = true;
        } else {
            // With no compression the payload follows directly, so the importer moves on to HEADER
            // and restarts the timer for the open time.
            this.m_eState = EnStatus.OPEN;
            this.NextStep(0.25f);
            this.m_t1 = System.Environment.TickCount;
        }
        return true;
    }

    /// <summary>
    /// Reads one or two length-prefixed encoded images; any other count is an error. When bSkip is
    /// passed, or images are already loaded, the bytes are skipped by moving Pos, so the stream
    /// stays aligned without decoding anything.
    /// </summary>
    private bool LoadBgImageFiles(MemStreamOut MemFile, int iFileVersion, bool bSkip) {
        Debug.Log("LoadBgImageFiles...");
        int iReserved = MemFile.ReadInt();
        int iBgImgCnt = MemFile.ReadInt();
        if ((iBgImgCnt > 2) || (iBgImgCnt <= 0)) {
            this.Err(EnError.CORRUPT_FILE,
                string.Format("invalid background image file count!"));
            return false;
        }
        bSkip = bSkip || (this.m_txBgImages != null);
        if (!bSkip) {
            // Two slots are always allocated, even when the file holds a single image.
            this.m_txBgImages = new Texture2D[2];
        } else {
            Debug.Log("skip anew image load");
        }
        int iBgImg0Size = MemFile.ReadInt();
        // A size that is negative or larger than the bytes left is rejected before any read.
        if ((iBgImg0Size < 0) || (((long)iBgImg0Size) > (MemFile.Size - MemFile.Pos))) {
            this.Err(EnError.CORRUPT_FILE,
                string.Format("invalid background image size!"));
            return false;
        }
        if (!bSkip) {
            // The 4×4 size is only a placeholder, because LoadImage replaces size and contents
            // with the encoded image.
            this.m_txBgImages[0] = new Texture2D(4, 4, TextureFormat.RGB24, false);
            this.m_txBgImages[0].LoadImage(MemFile.ReadArray((uint)iBgImg0Size));
            Debug.Log("bg image1: " + this.m_txBgImages[0].width + "/" +
                this.m_txBgImages[0].height);
        } else {
            MemFile.Pos = (MemFile.Pos + iBgImg0Size);
        }
        if (iBgImgCnt == 2) {
            int iBgImg1Size = MemFile.ReadInt();
            if ((iBgImg1Size < 0) || (((long)iBgImg1Size) > (MemFile.Size - MemFile.Pos))) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid background image size!"));
                return false;
            }
            if (!bSkip) {
                this.m_txBgImages[1] = new Texture2D(4, 4, TextureFormat.RGB24, false);
                this.m_txBgImages[1].LoadImage(MemFile.ReadArray((uint)iBgImg1Size));
                Debug.Log("bg image2: " + this.m_txBgImages[1].width + "/" +
                    this.m_txBgImages[1].height);
            } else {
                MemFile.Pos = (MemFile.Pos + iBgImg1Size);
            }
        }
        return true;
    }

    /// <summary>
    /// Runs on the decode thread. NextStep is called before m_bStepPending is cleared: otherwise
    /// Update could see DECOMPRESS without a pending flag and call Import again. If decoding fails,
    /// Err has already set the error, so Update stops even though the step has advanced.
    /// </summary>
    private void CoDecompress() {
        bool bRes;
        int t1 = System.Environment.TickCount;
        this.m_eState = EnStatus.DECOMPRESSING;
        bRes = this.Decompress(this.m_iCompressionMethode, this.m_SceneInfo.uiCompressedSize);
        if (bRes) {
            this.m_eState = EnStatus.OPEN;
        }
        int t2 = System.Environment.TickCount;
        this.m_SceneInfo.fDecomprTime = (t2 - t1) / 1000f;
        this.NextStep(0.25f);
        this.m_bStepPending = false;
    }

    /// <summary>
    /// Copies uiCompressedSize bytes from the current position into m_memIn, decodes them into a
    /// new stream and replaces m_MemFile with the result. The decoder returns null on success, or
    /// an error text.
    /// </summary>
    private bool Decompress(int iCompressionMethode, uint uiCompressedSize) {
        RyDecoderCs.RyDecoder dec = new RyDecoderCs.RyDecoder();
        byte[] abIn = new byte[uiCompressedSize];
        System.Array.Copy(this.m_MemFile.GetBytes(), this.m_MemFile.Pos, abIn, 0, uiCompressedSize);
        this.m_memIn = new MemoryStream(abIn);
        MemoryStream memOut = new MemoryStream();
        RyDecoderCs.RyProgress prog = new RyDecoderCs.RyProgress();
        this.m_RyProgress = prog;
        uint uiUncompressedSize = 0;
        string strRes = dec.DecodeStream(iCompressionMethode, this.m_memIn, memOut, ref uiUncompressedSize,
            prog);
        if (strRes != null) {
            this.Err(EnError.DECOMPRESSION_FAILED, strRes);
            return false;
        }
        this.m_MemFile.Reset();
        this.m_MemFile = null;
        // The new stream is limited to the decoded length, because GetBuffer can return a backing
        // array longer than the data written.
        this.m_MemFile = new MemStreamOut(memOut.GetBuffer(), 0, (int)uiUncompressedSize);
        return true;
    }

    /// <summary>
    /// Marks the current step's progress as complete and moves to the next EnStep value, so the
    /// enum order is the import order. For example TEXTURES (4) becomes TEXTURES_ADD (5) with a
    /// 0.25 s delay. It does nothing once LAUNCH is reached.
    /// </summary>
    private void NextStep(float fDelay = 0.25f) {
        if (this.m_eStep >= EnStep.LAUNCH) {
            return;
        }
        int iStep = (int)this.m_eStep;
        this.m_aProgress[iStep] = 1f;
        iStep++;
        this.m_eStep = (EnStep)iStep;
        this.m_fNextStep = fDelay;
        Helper.MemCleanup(false);
        this.m_fNxtStepDur = fDelay;
        Debug.Log("nextStep: " + this.m_eStep + "  / delay: " + this.m_fNextStep);
    }

    /// <summary>
    /// Parses the header section of the payload: convert flags, scene name, optional logo, metrics
    /// factor, optional post transform, a skipped screenshot and named constants, with a check mark
    /// between the groups. Several values are read only to keep the stream position right.
    /// </summary>
    private bool ImportHeader() {
        // The decoded bytes still to be read must exactly equal the size stated in the file
        // header; for example 1000 expected and 998 left fails.
        if ( ( (long)this.m_SceneInfo.uiUncompressedSize ) != (this.m_MemFile.Size - this.m_MemFile.Pos) ) {
            this.Err(EnError.CORRUPT_FILE,
                string.Format("file incomplete (expected size missed!) (exp:{0}/prov:{1})",
                    this.m_SceneInfo.uiUncompressedSize, (this.m_MemFile.Size - this.m_MemFile.Pos)));
            return false;
        }
        if (!this.CheckMark()) {
            return false;
        }
        this.m_uiConvertFlags = (uint)this.m_MemFile.ReadInt();
        // Version 1026 and later insert twelve ints here that are read and discarded.
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1026) {
            for (int i = 0; i < 12; ++i) {
                this.m_MemFile.ReadInt();
            }
        }
        this.m_SceneInfo.strSceneName = this.m_MemFile.ReadSbStr();
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1015) {
            bool bLogo = this.m_MemFile.ReadByte() != 0;
            if (bLogo) {
                this.m_LogoData = new LogoData();
                this.m_LogoData.iTxId = this.m_MemFile.ReadInt();
                this.m_LogoData.eAnchor = (LogoData.EnAnchor)this.m_MemFile.ReadInt();
                this.m_LogoData.fOffsetX = this.m_MemFile.ReadFloat();
                this.m_LogoData.fOffsetY = this.m_MemFile.ReadFloat();
                this.m_LogoData.fScale = this.m_MemFile.ReadFloat();
                // The float between scale and transparency is read and discarded.
                this.m_MemFile.ReadFloat();
                this.m_LogoData.fTransparency = this.m_MemFile.ReadFloat();
            }
        }
        // Nine floats are skipped before the metrics factor.
        for (int i = 0; i < 9; ++i) {
            this.m_MemFile.ReadFloat();
        }
        this.m_fAppliedMetricsFactor = this.m_MemFile.ReadFloat();
        this.m_MemFile.ReadByte();
        this.m_bDoPostTransform = this.m_MemFile.ReadByte() != 0;
        this.m_mxPostTransform = Matrix4x4.identity;
        if (this.m_bDoPostTransform) {
            float fX, fY, fZ;
            // Three float triples fill the rows of the upper 3×3 block with w set to 0; the
            // transpose then turns each triple into a column. Row 3 stays (0,0,0,1) from identity.
            for (int i = 0; i < 3; ++i) {
                this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
                this.m_mxPostTransform.SetRow(i, new Vector4(fX, fY, fZ, 0f));
            }
            this.m_mxPostTransform = this.m_mxPostTransform.transpose;
        }
        if (!this.CheckMark()) {
            return false;
        }
        // The embedded screenshot is skipped; its size is checked against the bytes left first.
        uint iScreenshotSize = (uint)this.m_MemFile.ReadInt();
        if (((long)iScreenshotSize) > (this.m_MemFile.Size - this.m_MemFile.Pos)) {
            this.Err(EnError.CORRUPT_FILE, "invalid screenshot size!");
            return false;
        }
        if (iScreenshotSize > 0) {
            this.m_MemFile.ReadArray(iScreenshotSize);
        }
        if (!this.CheckMark()) {
            return false;
        }
        // Each named constant is a name followed by a typed value. Files before 1019 have no type
        // field, so everything counts as a float and is discarded. Only a string named "metadata"
        // is kept; any type other than 0 or 1 is an error.
        uint iNumSetVars = (uint)this.m_MemFile.ReadInt();
        string strName;
        for (uint iVar = 0; iVar < iNumSetVars; ++iVar) {
            strName = this.m_MemFile.ReadSbStr();
            int type = 0;
            if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1019) {
                type = this.m_MemFile.ReadInt();
            }
            switch (type) {
            case 0:
                this.m_MemFile.ReadFloat();
                break;
            case 1:
                string strVal = string.Empty;
                if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1021) {
                    strVal = this.m_MemFile.ReadMbStr();
                } else {
                    strVal = this.m_MemFile.ReadSbStr();
                }
                if (strName == "metadata") {
                    this.m_SceneInfo.strMetaDataStr = strVal;
                }
                break;
            default:
                this.Err(EnError.CORRUPT_FILE, "invalid type reading constants!");
                return false;
            }
        }
        this.NextStep(0.25f);
        return true;
    }

    /// <summary>
    /// Final import stage after the nodes. It saves every camera pose, removes camera nodes that
    /// have no children and hides the others, and fails if the file has no camera. For version 1014
    /// and later it reads GUI colors and shows or hides the GUI. Then it resolves the logo texture,
    /// computes the scene bounds and frees the input stream.
    /// </summary>
    private bool ImportRest() {
        float fBgColorR, fBgColorG, fBgColorB, fBgColorA;
        if (!this.CheckMark()) {
            return false;
        }
        if (this.m_dcCamNodes.Count > 0) {
            // Poses are stored before any camera node is destroyed, so CamList keeps positions
            // even after gbj is null.
            foreach (CamNode camNode in this.m_dcCamNodes) {
                camNode.pos = camNode.gbj.transform.position;
                camNode.rot = camNode.gbj.transform.rotation;
            }
            foreach (CamNode camNode in this.m_dcCamNodes) {
                // Camera nodes with children are deactivated, which hides their children as well;
                // CalcSceneBoundingBox then skips those children because it ignores inactive
                // objects.
                if (camNode.gbj.transform.childCount == 0) {
                    Destroy(camNode.gbj);
                    camNode.gbj = null;
                } else {
                    camNode.gbj.SetActive(false);
                }
            }
        } else {
            this.Err(EnError.CORRUPT_FILE, string.Format("no camera found!"));
            return false;
        }
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1014) {
            this.m_MemFile.ReadFloatQuadruple(out fBgColorR, out fBgColorG, out fBgColorB,
                out fBgColorA);
            this.m_ColGuiMain = new Color(fBgColorR, fBgColorG, fBgColorB, fBgColorA);
            this.m_MemFile.ReadFloatQuadruple(out fBgColorR, out fBgColorG, out fBgColorB,
                out fBgColorA);
            this.m_ColGuiBg = new Color(fBgColorR, fBgColorG, fBgColorB, fBgColorA);
            this.m_MemFile.ReadFloatQuadruple(out fBgColorR, out fBgColorG, out fBgColorB,
                out fBgColorA);
            this.m_ColGuiOutlFnt = new Color(fBgColorR, fBgColorG, fBgColorB, fBgColorA);
            // The main and background colors are raised to a minimum brightness of 0.1, while the
            // outline font color is kept as read.
            this.m_ColGuiMain = Helper.MinBrightness(0.1f, this.m_ColGuiMain);
            this.m_ColGuiBg = Helper.MinBrightness(0.1f, this.m_ColGuiBg);
            if (!this.CheckMark()) {
                return false;
            }
            if ((this.m_uiConvertFlags & SceneImporter.FL_ADD_GUI) != 0) {
                Debug.Log("show gui!");
                if (!App.Instance.IsScreenShotMode) {
                    App.Instance.GuiFrame.Show = true;
                }
            } else {
                Debug.Log("hide gui!");
                if (!App.Instance.IsScreenShotMode) {
                    App.Instance.GuiFrame.Show = false;
                }
            }
        }
        // A logo id above zero must name a texture that has already been loaded.
        if ((this.m_LogoData != null) && (this.m_LogoData.iTxId > 0)) {
            SceneImporter.TxInf txInf;
            if (!this.m_dcTextures.TryGetValue(this.m_LogoData.iTxId,
                        out txInf)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("could not resolve logo texture id:{0}!",
                        this.m_LogoData.iTxId));
                return false;
            }
            this.m_LogoData.tx = txInf.tx;
        }
        // The bounds are computed before OnDone, while the whole scene exists and before cubemap
        // placement needs them.
        this.CalcSceneBoundingBox();
        this.OnDone();
        this.NextStep(0.25f);
        return true;
    }

    /// <summary>
    /// Reads the scene settings section that follows the meshes; ImportMeshes calls it. It sets the
    /// ambient light, copies lightmap statistics, collects lightmap texture ids and, from version
    /// 1020, the pregenerated cubemap sets.
    /// </summary>
    private bool LoadSceneSettings() {
        if (!this.CheckMark()) {
            return false;
        }
        float fAmbR, fAmbG, fAmbB, fAmbA;
        this.m_MemFile.ReadFloatQuadruple(out fAmbR, out fAmbG, out fAmbB, out fAmbA);
        Color colAmb = new Color(fAmbR, fAmbG, fAmbB, fAmbA);
        this.m_SceneInfo.colAmbientDef = colAmb;
        // The ambient color applies at once; ApplyLightmapsUser later replaces it with white.
        RenderSettings.ambientLight = this.m_SceneInfo.colAmbientDef;
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1024) {
            this.m_SceneInfo.fSceneSurfaceArea = this.m_MemFile.ReadFloat();
        }
        this.m_SceneInfo.fLightmapRenderedSurfaceArea = this.m_MemFile.ReadFloat();
        this.m_SceneInfo.iLightmapRenderedSamples = this.m_MemFile.ReadInt();
        this.m_SceneInfo.iLightmapRenderedPixelPerMeter = this.m_MemFile.ReadInt();
        this.m_SceneInfo.bLightmapRenderedAO = this.m_MemFile.ReadByte() != 0;
        int iFreeVar1 = this.m_MemFile.ReadInt();
        int iFreeVar2 = this.m_MemFile.ReadInt();
        int iFreeVar3 = this.m_MemFile.ReadInt();
        int iFreeVar4 = this.m_MemFile.ReadInt();
        int iLmCnt = this.m_MemFile.ReadInt();
        // A lightmap count outside 0..240 is treated as corruption.
        if ((iLmCnt < 0) || (iLmCnt > 240)) {
            this.Err(EnError.CORRUPT_FILE,
                string.Format("invalid lightmap count of {0} encountered.", iLmCnt));
            return false;
        }
        // Ids with no matching texture are dropped silently, so iLightmapCount counts only
        // resolved ids; for example 3 ids with one unknown gives 2.
        for (int i = 0; i < iLmCnt; ++i) {
            int iLmId = this.m_MemFile.ReadInt();
            SceneImporter.TxInf txInfLm;
            if (!this.m_dcTextures.TryGetValue(iLmId, out txInfLm)) {
                continue;
            }
            this.m_dcLightmapsIds.Add(iLmId);
        }
        this.m_SceneInfo.iLightmapCount = this.m_dcLightmapsIds.Count;
        this.m_ListGeneratedCubemapSets.Clear();
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1020) {
            int iGenCubemapSetsCnt = this.m_MemFile.ReadInt();
            // Each set takes at least 112 bytes: one size int, three position floats and 24
            // texture ids, which is 28 four-byte values. The count is checked against the bytes
            // left before any set is read.
            if ((iGenCubemapSetsCnt < 0) ||
                (((long)iGenCubemapSetsCnt) * 112L > (this.m_MemFile.Size - this.m_MemFile.Pos))) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid pregenerated cubemap count of {0} encountered.", iGenCubemapSetsCnt));
                return false;
            }
            Debug.Log("pregenerated cubemap(sets): " + iGenCubemapSetsCnt);
            for (int i = 0; i < iGenCubemapSetsCnt; i++) {
                CubeMapSetGenerated cmg = new CubeMapSetGenerated();
                cmg.iTxSize = this.m_MemFile.ReadInt();
                float fX, fY, fZ;
                this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
                cmg.vcPos = new Vector3(fX, fY, fZ);
                // Twenty-four ids, in the order level × 6 + face for the four blur levels, which
                // AddCubeMapAt uses to fill the matching cubemaps.
                for (int k = 0; k < 24; k++) {
                    cmg.aTextureIds[k] = this.m_MemFile.ReadInt();
                }
                this.m_ListGeneratedCubemapSets.Add(cmg);
            }
        }
        return true;
    }

    private int m_iTexturesToLoad;
    private int m_iTextureLoad_t1;
    private int m_iNodesToLoad;
    private int m_iNodeLoad_t1;

    /// <summary>
    /// Handles both texture steps, one texture per call. The first call reads the mark and the
    /// count; each later call loads one texture and updates the step's progress. One more call
    /// after the last texture resets the index and advances, so 3 textures need 4 passes.
    /// TEXTURES_ADD exists only from version 1026 and is skipped for older files.
    /// </summary>
    private bool ImportTextures() {
        if ((this.m_eStep == EnStep.TEXTURES_ADD) && (this.m_SceneInfo.iFileVersion < WEBPACKAGE_VERSION_1026)) {
            this.NextStep(0.25f);
            return true;
        }
        if (this.m_iTextureLoadIdx < 0) {
            this.m_iTextureLoad_t1 = System.Environment.TickCount;
            if (!this.CheckMark()) {
                return false;
            }
            this.m_iTexturesToLoad = this.m_MemFile.ReadInt();
            // Up to 10000 textures are accepted per step.
            if ((this.m_iTexturesToLoad < 0) || (this.m_iTexturesToLoad > 10000)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid texture count"));
                return false;
            }
            this.m_iTextureLoadIdx = 0;
        }
        if (this.m_iTextureLoadIdx < this.m_iTexturesToLoad) {
            App.Instance.SetLog(2,
                string.Format("load texture: {0}/{1}", this.m_iTextureLoadIdx + 1,
                    this.m_iTexturesToLoad));
            SceneImporter.TxInf txi = null;
            int iNewTexId = 0;
            if (!this.LoadTexture(ref iNewTexId, ref txi)) {
                return false;
            }
            // A duplicate texture id makes Add throw, which Update reports as CORRUPT_FILE.
            this.m_dcTextures.Add(iNewTexId, txi);
            this.m_iTextureLoadIdx++;
            this.m_aProgress[(int)this.m_eStep] = ((float)this.m_iTextureLoadIdx) /
                    ((float)this.m_iTexturesToLoad);
        } else {
            // The index goes back to -1 so that TEXTURES_ADD reads its own mark and count.
            this.m_iTextureLoadIdx = -1;
            int t2 = System.Environment.TickCount;
            Debug.Log(string.Format("import {0} textures took {1:0.00}s",
                this.m_iTexturesToLoad, (((float)(t2 - this.m_iTextureLoad_t1)) /
                    1000f)));
            this.NextStep(0.25f);
        }
        return true;
    }

    /// <summary>
    /// Reads one texture record and creates a Texture2D. Encoded images (types 1 and 2) go through
    /// LoadImage; type 0 holds raw pixels read byte by byte. The format follows the bit depth: 8
    /// gives Alpha8, 24 or no alpha gives RGB24, 32 gives ARGB32, and anything else, such as 16
    /// with alpha, is an error. A 32-bit texture without alpha therefore becomes RGB24.
    /// </summary>
    private bool LoadTexture(ref int rId, ref SceneImporter.TxInf rTi) {
        rId = this.m_MemFile.ReadInt();
        bool bAlphaUsed = this.m_MemFile.ReadByte() != 0;
        int iCompressed = this.m_MemFile.ReadByte();
        bool bUseDXT = this.m_MemFile.ReadByte() != 0;
        bool bContainsAlpha = this.m_MemFile.ReadByte() != 0;
        bool bIsLightMap = this.m_MemFile.ReadByte() != 0;
        bool bLinear = false;
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1020) {
            bLinear = this.m_MemFile.ReadByte() != 0;
        }
        int iWidth = this.m_MemFile.ReadInt();
        int iHeight = this.m_MemFile.ReadInt();
        int iTgaBpp = this.m_MemFile.ReadInt();
        uint uiImageSize = (uint)this.m_MemFile.ReadInt();
        TextureFormat eFormat = TextureFormat.ARGB32;
        if (iTgaBpp == 8) {
            eFormat = TextureFormat.Alpha8;
        } else if ((iTgaBpp == 24) || (!bContainsAlpha)) {
            eFormat = TextureFormat.RGB24;
        } else if (iTgaBpp == 32) {
            eFormat = TextureFormat.ARGB32;
        } else {
            this.Err(EnError.CORRUPT_FILE,
                string.Format(
                    "invalid bpp value on texture loading! (textureId: {0})", rId));
            return false;
        }
        // Width and height must lie in 1..4096 and the stated byte size may be at most 128 MiB;
        // otherwise the texture is rejected.
        if ((iWidth > 0) && (iHeight > 0) && (iWidth <= 4096) && (iHeight <= 4096) &&
            (uiImageSize <= 134217728)) {
            Texture2D tx = null;
            if ((iCompressed == 1) || (iCompressed == 2)) {
                if (((long)uiImageSize) > (this.m_MemFile.Size - this.m_MemFile.Pos)) {
                    this.Err(EnError.CORRUPT_FILE,
                        string.Format("invalid image size on texture loading! (textureId: {0})", rId));
                    return false;
                }
                byte[] buf = this.m_MemFile.ReadArray(uiImageSize);
                // DXT5 is chosen when the texture contains alpha and DXT1 otherwise.
                if (bUseDXT) {
                    if (bContainsAlpha) {
                        eFormat = TextureFormat.DXT5;
                    } else {
                        eFormat = TextureFormat.DXT1;
                    }
                }
                tx = new Texture2D(4, 4, eFormat, bAlphaUsed);
                if (!tx.LoadImage(buf)) {
                    this.Err(EnError.CORRUPT_FILE,
                        string.Format("failed to loadtexture id: {0}", rId));
                    return false;
                }
                rTi = new SceneImporter.TxInf();
                rTi.tx = tx;
                rTi.bUsesAlpha = bContainsAlpha;
            } else if (iCompressed == 0) {
                tx = new Texture2D(iWidth, iHeight, eFormat, bAlphaUsed);
                tx.name = string.Format("tx_{0:00}", rId);
                Color[] aColPixels = new Color[iWidth * iHeight];
                byte iR = 0, iG = 0, iB = 0, iA = 0;
                // Rows are filled from the last index down. Unity stores row 0 at the bottom, so
                // the first row in the file becomes the top row of the texture.
                for (int j = (iHeight - 1); j >= 0; --j) {
                    for (int i = 0; i < iWidth; ++i) {
                        // Bytes per pixel: three color bytes for 24 and 32 bit, plus one alpha
                        // byte for 32 and 8 bit. For 8-bit data the color channels stay 0, so only
                        // alpha carries information.
                        if (iTgaBpp >= 24) {
                            iR = this.m_MemFile.ReadByte();
                            iG = this.m_MemFile.ReadByte();
                            iB = this.m_MemFile.ReadByte();
                            iA = 255;
                        }
                        if ((iTgaBpp == 32) || (iTgaBpp == 8)) {
                            iA = this.m_MemFile.ReadByte();
                        }
                        Color col = new Color((float)iR / 255f, (float)iG / 255f, (float)iB / 255f, (float)iA / 255f);
                        aColPixels[j * iWidth + i] = col;
                    }
                }
                tx.SetPixels(aColPixels, 0);
                if (bUseDXT) {
                    Debug.Log("compress raw data to dxt! id: " + rId);
                    tx.Compress(true);
                }
                // The arguments are updateMipmaps and makeNoLongerReadable, so linear textures
                // stay readable after upload.
                tx.Apply(bAlphaUsed, !bLinear);
                aColPixels = null;
                rTi = new SceneImporter.TxInf();
                rTi.tx = tx;
                rTi.bUsesAlpha = bContainsAlpha;
            } else {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid image type ({0})", iCompressed));
                return false;
            }
            // Estimated memory for statistics; for example 256×256 gives 196608 bytes as RGB24,
            // 24576 as DXT1 and 65536 as DXT5.
            int iTxSize = 0;
            if (tx.format == TextureFormat.RGB24) {
                iTxSize = (tx.width * tx.height * 3);
            } else if (tx.format == TextureFormat.ARGB32) {
                iTxSize = (tx.width * tx.height * 4);
            } else if (tx.format == TextureFormat.Alpha8) {
                iTxSize = (tx.width * tx.height * 1);
            } else if (tx.format == TextureFormat.DXT1) {
                iTxSize = (tx.width * tx.height * 3 / 8);
            } else if (tx.format == TextureFormat.DXT5) {
                iTxSize = (tx.width * tx.height * 4 / 4);
            }
            // Lightmaps are left out of the texture totals and counted separately in
            // m_iLightmapsCnt.
            if (!bIsLightMap) {
                this.m_SceneInfo.iTextureSize += iTxSize;
                this.m_SceneInfo.iTextureCount++;
            }
        } else {
            this.Err(EnError.CORRUPT_FILE,
                string.Format("invalid texture size ({0}/{1})", iWidth, iHeight));
            return false;
        }
        if (bIsLightMap) {
            this.m_iLightmapsCnt++;
        }
        return true;
    }

    /// <summary>
    /// Reads every material record in one call and builds a Material for each. The specular,
    /// fresnel, softness and alpha values from the file are turned into shader parameters, and a
    /// shader is picked from the base name with optional "_alpha" and "_soft" suffixes.
    /// </summary>
    private bool ImportMaterials() {
        int t1 = System.Environment.TickCount;
        if (!this.CheckMark()) {
            return false;
        }
        int iMatCnt = this.m_MemFile.ReadInt();
        if ((iMatCnt < 0) || (iMatCnt > 10000)) {
            this.Err(EnError.CORRUPT_FILE, string.Format("invalid material count"));
            return false;
        }
        float fR, fG, fB, fA;
        for (uint iMat = 0; iMat < iMatCnt; ++iMat) {
            int iMatId = this.m_MemFile.ReadInt();
            string strName = this.m_MemFile.ReadSbStr();
            int iTxId = this.m_MemFile.ReadInt();
            SceneImporter.TxInf txInf = null;
            // A texture id of 0 or less means the material has no color texture.
            if ((iTxId > 0) && (!this.m_dcTextures.TryGetValue(iTxId, out txInf))) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("could not resolve color texture id:{0}!", iTxId));
                return false;
            }
            // Two ints that are read and discarded.
            this.m_MemFile.ReadInt();
            this.m_MemFile.ReadInt();
            float fOffsetX = this.m_MemFile.ReadFloat();
            float fOffsetY = this.m_MemFile.ReadFloat();
            float fScaleX = this.m_MemFile.ReadFloat();
            float fScaleY = this.m_MemFile.ReadFloat();
            this.m_MemFile.ReadFloatQuadruple(out fR, out fG, out fB, out fA);
            // Diffuse alpha is kept above zero, so the MIN_ALPHA check further down can still act
            // on it.
            if (fA <= 0.0f) {
                fA = 0.01f;
            }
            Color colDiff = new Color(fR, fG, fB, fA);
            this.m_MemFile.ReadFloatQuadruple(out fR, out fG, out fB, out fA);
            Color colEmis = new Color(fR, fG, fB, fA);
            this.m_MemFile.ReadFloatQuadruple(out fR, out fG, out fB, out fA);
            Color colSpecular = new Color(fR, fG, fB, fA);
            // The mean of the specular RGB becomes its alpha and the color becomes white; for
            // example (0.3, 0.6, 0.9) gives alpha 0.6.
            colSpecular.a = (colSpecular.r + colSpecular.g + colSpecular.b) / 3f;
            colSpecular.r = 1f;
            colSpecular.g = 1f;
            colSpecular.b = 1f;
            float fSoftness = this.m_MemFile.ReadFloat();
            float fShininess = this.m_MemFile.ReadFloat();
            bool bFresnel = this.m_MemFile.ReadByte() != 0;
            bool bMetallic = this.m_MemFile.ReadByte() != 0;
            float fRotTxCoords = this.m_MemFile.ReadFloat();
            bool bAlternateX = this.m_MemFile.ReadByte() != 0;
            bool bAlternateY = this.m_MemFile.ReadByte() != 0;
            bool bMirrowVertically = this.m_MemFile.ReadByte() != 0;
            bool bNullTxMat = this.m_MemFile.ReadByte() != 0;
            // Materials marked as null-texture materials have scale and alternation reset, while
            // their offsets are kept.
            if ( bNullTxMat ) {
                fScaleX = fScaleY = 1f;
                bAlternateX = bAlternateY = false;
            }
            if (bMetallic) {
                colSpecular = new Color(1f, 1f, 1f, 1f);
            }
            float fSpecShininess = 0.01f;
            // For example MIN_ALPHA 51 raises a diffuse alpha of 0.05 to 0.2.
            if ((SceneImporter.MIN_ALPHA > 0) && (colDiff.a < (((float)SceneImporter.MIN_ALPHA) / 255f)) && (colDiff.a > 0f)) {
                colDiff.a = ((float)SceneImporter.MIN_ALPHA) / 255f;
            }
            // A material counts as transparent when its diffuse alpha is below 1 or its texture
            // uses alpha.
            bool bHasTxWithAlpha = colDiff.a < 1f || ((txInf != null) && (txInf.tx != null) && (txInf.bUsesAlpha));
            // The flag is always cleared here, so _Fresnel is always written as 0. Transparent
            // materials get diffuse alpha 0.15 and shininess 0.35 × (1 − min(1, softness)), for
            // example 0.21 at softness 0.4; opaque ones get shininess +0.1.
            if (bFresnel) {
                bFresnel = false;
                if (bHasTxWithAlpha) {
                    colDiff.a = 0.15f;
                    fShininess = 0.35f * ((0f) + ((1f) - Mathf.Min(1f, fSoftness * 1f)) * (1f));
                } else {
                    fShininess = fShininess + 0.1f;
                }
            }
            // Transparent materials with no specular and a diffuse alpha below 0.5 get full white
            // specular.
            if ( (bHasTxWithAlpha) && (colSpecular.a < 0.001f) && (colDiff.a < 0.5f)  ) {
                colSpecular.r = 1f;
                colSpecular.g = 1f;
                colSpecular.b = 1f;
                colSpecular.a = 1f;
            }
            // Softness above 0.01 is replaced by its square root f. Specular alpha is scaled by
            // 0.1 + 0.9 × (1 − f), and shader shininess becomes 0.5 − f, clamped to 0.02..1. For
            // example softness 0.25 gives f 0.5, specular ×0.55 and shininess 0.02.
            if (colSpecular.a > 0.001f) {
                float fF = (fSoftness > 0.01f ? Mathf.Sqrt(fSoftness) : 0f);
                colSpecular.a = colSpecular.a * ((0.1f) + ((Mathf.Clamp(1f - fF,
                            0f, 1f)) * (0.9f)));
                fSpecShininess = Mathf.Clamp(0.5f - fF, 0.02f, 1f);
            }
            // Later code looks for "alpha", "_soft" and "planrefl" in shader names, so these name
            // parts carry meaning.
            string strShadername = "play/play_uni";
            if (bHasTxWithAlpha) {
                strShadername += "_alpha";
            }
            if ((fSoftness > 0.2f) && (bHasTxWithAlpha) && (SceneImporter.ALLOW_SOFT_GLAS_SHADER)) {
                strShadername += "_soft";
            }
            float fAdditionalReflection = 0f;
            // Materials with almost no shininess but some specular get extra reflection of 0.1 ×
            // specular alpha, taken before the 0.85 reduction below.
            if ((fShininess < 0.001f) && (colSpecular.a > 0f)) {
                fAdditionalReflection = (0.1f * colSpecular.a);
            }
            Material mat = new Material(Shader.Find(strShadername));
            if ( bMirrowVertically ) {
                // Vertical mirroring flips the Y scale before the texture matrix is built from it.
                fScaleY *= -1f;
            }
            var mxTx = Matrix4x4.identity;
            // The translation is the offset divided by the scale, so an offset of 0.5 at scale 2
            // moves by −0.25; the rotation is the negated texture coordinate angle around Z.
            mxTx.SetTRS(new Vector3(-fOffsetX / fScaleX, -fOffsetY / fScaleY, 0f), Quaternion.Euler(0f, 0f, -fRotTxCoords), Vector3.one);
            if (txInf != null) {
                mat.SetTexture("_MainTex", txInf.tx);
            }
            colSpecular.a *= 0.85f; // little reduction 4 all.
            mat.SetMatrix("_mxTx", mxTx);
            mat.SetFloat("_alternateX", (bAlternateX) ? 1 : 0);
            mat.SetFloat("_alternateY", (bAlternateY) ? 1 : 0);
            mat.SetFloat("_txOffsetX", fOffsetX);
            mat.SetFloat("_txOffsetY", fOffsetY);
            mat.SetFloat("_txScaleX", fScaleX);
            mat.SetFloat("_txScaleY", fScaleY);
            mat.SetColor("_Color", colDiff);
            mat.SetColor("_EmissiveColor", colEmis);
            mat.SetFloat("_Softness", fSoftness);
            mat.SetColor("_SpecColor", colSpecular);
            mat.SetFloat("_Fresnel", (bFresnel) ? ((0.5f)) : ((0f)));
            mat.SetFloat("_Shininess", fSpecShininess);
            mat.SetFloat("_Albedo", 1f);
            mat.SetFloat("_AdditionalReflection", fAdditionalReflection);
            mat.SetFloat("_Metallic", (bMetallic) ? ((1f)) : ((0f)));
            mat.SetFloat("_CubemapAlbedo", 1f);
            // Metallic materials reflect their diffuse color scaled so the brightest channel is 1;
            // for example (0.4, 0.2, 0.1) becomes (1, 0.5, 0.25), and black becomes white. Alpha
            // carries the shininess.
            Color refleCol = (bMetallic) ? colDiff : new Color(1f, 1f, 1f, 1f);
            refleCol.a = fShininess;
            if (bMetallic) {
                float fMaxCol = Mathf.Max(new float[] { Mathf.Max(Mathf.Max(refleCol.r, refleCol.g), refleCol.b) });
                if (fMaxCol > 0f) {
                    refleCol.r /= fMaxCol;
                    refleCol.g /= fMaxCol;
                    refleCol.b /= fMaxCol;
                } else {
                    refleCol.r = refleCol.g = refleCol.b = 1f;
                }
            }
            mat.SetColor("_ReflectColor", refleCol);
            mat.name = strName;
            this.m_dcMaterials.Add(iMatId, mat);
            ++this.m_SceneInfo.iMaterialCount;
        }
        int t2 = System.Environment.TickCount;
        Debug.Log(string.Format("import {0} materials took {1:0.00}s", iMatCnt,
            (((float)(t2 - t1)) / 1000f)));
        this.NextStep(0.25f);
        return true;
    }

    /// <summary>
    /// Reads every mesh in one call. Each mesh has a mark, its vertex arrays (positions, normals,
    /// UVs and optional UV2), a second mark, the index list, its area and, from version 1023, flags
    /// with a third mark. LoadSceneSettings then reads the section that follows the meshes.
    /// NextStep runs even if that section fails, but Update stops on the recorded error.
    /// </summary>
    private bool ImportMeshes() {
        int t1 = System.Environment.TickCount;
        if (!this.CheckMark()) {
            return false;
        }
        int iMeshCnt = this.m_MemFile.ReadInt();
        if ((iMeshCnt < 0) || (iMeshCnt > 25000)) {
            this.Err(EnError.CORRUPT_FILE, string.Format("invalid mesh count"));
            return false;
        }
        float fX, fY, fZ;
        for (uint iMesh = 0; iMesh < iMeshCnt; ++iMesh) {
            if (!this.CheckMark()) {
                return false;
            }
            int iMeshId = this.m_MemFile.ReadInt();
            int iVertCnt = this.m_MemFile.ReadInt();
            // Up to 65000 vertices are allowed, which keeps every index inside the 16-bit range
            // used below.
            if ((iVertCnt <= 0) || (iVertCnt > 65000)) {
                this.Err(EnError.CORRUPT_FILE, string.Format("invalid mesh size"));
                return false;
            }
            Vector3[] aVertices = new Vector3[iVertCnt];
            for (int i = 0; i < iVertCnt; ++i) {
                this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
                aVertices[i] = new Vector3(fX, fY, fZ);
            }
            Vector3[] aNormals = new Vector3[iVertCnt];
            for (int i = 0; i < iVertCnt; ++i) {
                this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
                aNormals[i] = new Vector3(fX, fY, fZ);
            }
            Vector2[] aUvs = new Vector2[iVertCnt];
            for (int i = 0; i < iVertCnt; ++i) {
                fX = this.m_MemFile.ReadFloat();
                fY = this.m_MemFile.ReadFloat();
                aUvs[i] = new Vector2(fX, fY);
            }
            int uv2PresentFlag = this.m_MemFile.ReadInt();
            Vector2[] aUvs2 = null;
            if (uv2PresentFlag > 0) {
                aUvs2 = new Vector2[iVertCnt];
                for (int i = 0; i < iVertCnt; ++i) {
                    fX = this.m_MemFile.ReadFloat();
                    fY = this.m_MemFile.ReadFloat();
                    aUvs2[i] = new Vector2(fX, fY);
                }
            }
            if (!this.CheckMark()) {
                return false;
            }
            int iFaceCnt = this.m_MemFile.ReadInt();
            // This is the number of indices rather than triangles; three indices make one
            // triangle.
            if ((iFaceCnt <= 0) || (iFaceCnt > 750000)) {
                this.Err(EnError.CORRUPT_FILE, string.Format("invalid mesh indexbuffer size"));
                return false;
            }
            int[] aIndexBuffer = new int[iFaceCnt];
            if (((uint)iVertCnt) <= 65535) {
                for (int i = 0; i < iFaceCnt; ++i) {
                    // Each index is read as a short and cast to ushort so values above 32767 stay
                    // positive; for example −1 becomes 65535.
                    aIndexBuffer[i] = (ushort)this.m_MemFile.ReadShort();
                }
            }
            float fArea = this.m_MemFile.ReadFloat();
            SceneImporter.MeshInf mi = new SceneImporter.MeshInf();
            if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1023) {
                int iMeshFlags = this.m_MemFile.ReadInt();
                // Bit 0 marks a problematic mesh, bit 1 a mesh flagged as bIsModByBlender, bit 2 a
                // mesh that keeps its own UVs without texture transforms.
                mi.bIsProblematic = (iMeshFlags & 0x00000001) == 0 ? false : true;
                mi.bIsModByBlender = (iMeshFlags & 0x00000002) == 0 ? false : true;
                mi.bUseStaticUvs = (iMeshFlags & 0x00000004) == 0 ? false : true;
                if (!this.CheckMark()) {
                    return false;
                }
            }
            Mesh m = new Mesh();
            m.vertices = aVertices;
            m.normals = aNormals;
            m.uv = aUvs;
            if (aUvs2 != null) {
                m.uv2 = aUvs2;
            }
            m.triangles = aIndexBuffer;
            m.RecalculateBounds();
            m.name = string.Format("mesh_{0:000}", iMeshId);
            mi.mesh = m;
            mi.fArea = fArea;
            this.m_dcMeshes.Add(iMeshId, mi);
            this.m_SceneInfo.iMeshCountShared++;
            // Statistics: for example 300 indices give 100 polygons and 1200 bytes of index data.
            this.m_SceneInfo.iMeshPolys += m.triangles.Length / 3;
            this.m_SceneInfo.iMeshSize += m.triangles.Length * 4;
            this.m_SceneInfo.iMeshSize += m.vertices.Length * 3 * 4;
            this.m_SceneInfo.iMeshSize += m.normals.Length * 3 * 4;
            this.m_SceneInfo.iMeshSize += m.uv.Length * 2 * 4;
            if (m.uv2 != null) {
                this.m_SceneInfo.iMeshSize += m.uv2.Length * 2 * 4;
            }
            aVertices = null;
            aNormals = null;
            aUvs = null;
            aIndexBuffer = null;
        }
        LoadSceneSettings();
        int t2 = System.Environment.TickCount;
        Debug.Log(string.Format("import {0} meshes took {1:0.00}s", iMeshCnt,
            (((float)(t2 - t1)) / 1000f)));
        this.NextStep(0.25f);
        return true;
    }

    /// <summary>
    /// Imports the older tree format: one root record whose children are nested inside it, all in a
    /// single call. Nodes are not added to m_dcNodes in this mode.
    /// </summary>
    private bool ImportNodesRecursive() {
        int t1 = System.Environment.TickCount;
        if (!this.CheckMark()) {
            return false;
        }
        if (!this.ImportNode(null, true)) {
            return false;
        }
        int t2 = System.Environment.TickCount;
        Debug.Log("ImportNodes took: " + (t2 - t1) / 1000f + "s");
        this.NextStep(0.25f);
        return true;
    }

    /// <summary>
    /// Imports the flat node format in chunks of up to 50 nodes per call. Each parent has to appear
    /// before its children, because parents are looked up in m_dcNodes. For example 120 nodes take
    /// calls of 50, 50 and 20, and a fourth call advances the step.
    /// </summary>
    private bool ImportNodes() {
        if (this.m_iNodeLoadIdx < 0) {
            this.m_iNodeLoad_t1 = System.Environment.TickCount;
            if (!this.CheckMark()) {
                return false;
            }
            this.m_iNodesToLoad = this.m_MemFile.ReadInt();
            if ((this.m_iNodesToLoad < 0) || (this.m_iNodesToLoad > 100000)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid node count ({0})", this.m_iNodesToLoad));
                return false;
            }
            this.m_iNodeLoadIdx = 0;
        }
        if (this.m_iNodeLoadIdx < this.m_iNodesToLoad) {
            for (int i = 0; i < 50; ++i) {
                if (!this.ImportNode(null, false)) {
                    return false;
                }
                this.m_iNodeLoadIdx++;
                if (this.m_iNodeLoadIdx >= this.m_iNodesToLoad) {
                    break;
                }
            }
            this.m_aProgress[(int)EnStep.NODES] = ((float)this.m_iNodeLoadIdx) /
                    ((float)this.m_iNodesToLoad);
        } else {
            int t2 = System.Environment.TickCount;
            Debug.Log(string.Format("Import {0} nodes took: {1} s", this.m_iNodesToLoad,
                (((float)(t2 - this.m_iNodeLoad_t1)) / 1000f)));
            this.NextStep(0.25f);
        }
        return true;
    }

    /// <summary>
    /// Reads one node record and creates its GameObject: parent, tag flags, transform, optional
    /// camera, optional light, and an optional mesh with material and lightmap data. In recursive
    /// mode it then reads the child count and imports every child beneath it.
    /// </summary>
    private bool ImportNode(GameObject parent, bool bRecursiveMode) {
        int iNodeId;
        int iFlags;
        int iParentNodeId;
        SceneImporter.EnTag eTag;
        GameObject go;
        bool bComplDS = false;
        bool bWasDS = false;
        if (!this.CheckMark()) {
            return false;
        }
        iNodeId = this.m_MemFile.ReadInt();
        string strNodeName = this.m_MemFile.ReadSbStr();
        iParentNodeId = this.m_MemFile.ReadInt();
        // Names get the node id appended, for example "Chair" with id 12 becomes "Chair_(nid_12)".
        // "root" stays unchanged so Clear can find it.
        if (strNodeName != "root") {
            strNodeName += string.Format("_(nid_{0})", iNodeId);
        }
        go = new GameObject();
        go.name = strNodeName;
        if (!bRecursiveMode) {
            // A parent id of 0 or less makes the node top level; an id that is not yet known is an
            // error.
            if (iParentNodeId > 0) {
            if (!this.m_dcNodes.TryGetValue(iParentNodeId, out parent)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("could not parent node id ({0})", iParentNodeId));
                return false;
            }
            }
            this.m_dcNodes.Add(iNodeId, go);
        }
        if (parent != null) {
            go.transform.parent = parent.transform;
        }
        eTag = (SceneImporter.EnTag)this.m_MemFile.ReadByte();
        // Files before 1013 have no flag field, so all sixteen low bits count as set, including
        // both shadow flags; the double-sided flags are evaluated only for newer files.
        iFlags = 0xffff;
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1013) {
            iFlags = this.m_MemFile.ReadInt();
            bComplDS = (iFlags & (int)SceneImporter.EnNodeFlag.FL_THISIS_DOUBLESIDED_COMPLEMENT_LM) != 0;
            bWasDS = (iFlags & (int)SceneImporter.EnNodeFlag.FL_GENERATE_DOUBLESIDED_LIGHTMAPS) != 0;
            if (bComplDS) {
                // Unity throws if this tag is not defined in the project's tag list.
                go.tag = "LmDsComplement";
            }
            if (bWasDS) {
                this.m_SceneInfo.iObjectsDoubleLm++;
            }
        }
        if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1024) {
            int iDbgBkpOrgId = this.m_MemFile.ReadInt();
            int iDbgBkpSize = this.m_MemFile.ReadInt();
            int iFreeVar2 = this.m_MemFile.ReadInt();
            // The size read here, multiplied by 3, is added to the statistic for double-sided
            // lightmap memory.
            this.m_SceneInfo.iSizeUsedForDoubleLm += (iDbgBkpSize * 3);
        }
        // The transform is reset first; the file then gives rotation and position either in local
        // or in world space, and the scale is always local.
        bool bLocalSpace = this.m_MemFile.ReadByte() != 0;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        float fX, fY, fZ, fA;
        // The quaternion is stored in x, y, z, w order.
        this.m_MemFile.ReadFloatQuadruple(out fX, out fY, out fZ,
            out fA);
        if (bLocalSpace) {
            go.transform.localRotation = new Quaternion(fX, fY, fZ, fA);
        } else {
            go.transform.rotation = new Quaternion(fX, fY, fZ, fA);
        }
        this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
        if (bLocalSpace) {
            go.transform.localPosition = new Vector3(fX, fY, fZ);
        } else {
            go.transform.position = new Vector3(fX, fY, fZ);
        }
        this.m_MemFile.ReadFloatTriple(out fX, out fY, out fZ);
        go.transform.localScale = new Vector3(fX, fY, fZ);
        this.m_SceneInfo.iObjectCount++;
        go.isStatic = true;
        if (this.m_MemFile.ReadByte() != 0) { // has cam
            SceneImporter.CamNode cn = new SceneImporter.CamNode();
            cn.fFovY = this.m_MemFile.ReadFloat();
            cn.bMain = this.m_MemFile.ReadByte() != 0;
            cn.gbj = go;
            this.m_dcCamNodes.Add(cn);
            this.m_SceneInfo.iCameraCount++;
        }
        // The whole light record is read before the type is checked, so the stream stays aligned.
        // Type 0 becomes directional; the others become spot when the angle is above 1 and point
        // otherwise. Types above 4 are read but add no light. Intensity is clamped to 0..8, and
        // the light skips LAYER_NOLIGHING and layer 11.
        if (this.m_MemFile.ReadByte() != 0) {      // has light
            float fR, fG, fB, fAlpha;
            int iLType = this.m_MemFile.ReadInt();
            float fInt = this.m_MemFile.ReadFloat();
            float fRange = this.m_MemFile.ReadFloat();
            this.m_MemFile.ReadFloat();
            float fFov = this.m_MemFile.ReadFloat();
            this.m_MemFile.ReadFloat();
            this.m_MemFile.ReadFloatQuadruple(out fR, out fG, out fB, out fAlpha);
            if (iLType < 0) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid light type ({0})", iLType));
                return false;
            }
            if (iLType <= 4) {
                Color col = new Color(fR, fG, fB, fAlpha);
                Light ls = go.AddComponent<Light>();
                if (iLType == 0) {
                    ls.type = LightType.Directional;
                } else if (fFov > 1f) {
                    ls.type = LightType.Spot;
                } else {
                    ls.type = LightType.Point;
                }
                if (iLType > 4) {
                    this.Err(EnError.CORRUPT_FILE,
                        string.Format("invalid light type ({0})", iLType));
                    return false;
                }
                ls.intensity = Mathf.Clamp(fInt, 0f, 8f);
                ls.color = col;
                ls.shadows = LightShadows.None;
                ls.range = fRange;
                ls.spotAngle = fFov;
                ls.cullingMask &= ~(1 << Defs.LAYER_NOLIGHING);
                ls.cullingMask &= ~(1 << 11);
                this.m_ListLights.Add(go);
                this.m_SceneInfo.iLightSrcCount++;
                this.m_SceneInfo.aLightTypeCnt[iLType]++;
            }
        }
        int iMeshId = this.m_MemFile.ReadInt();
        int iMatId = this.m_MemFile.ReadInt();
        // A node with a mesh always carries a lightmap record, which is read even when the
        // material id is missing.
        if (iMeshId > 0) {
            SceneImporter.LightMapObj lmuv2 = new SceneImporter.LightMapObj();
            lmuv2.iLmId = this.m_MemFile.ReadInt();
            lmuv2.gbj = go;
            if (this.m_MemFile.ReadInt() != 0) {
                this.Err(EnError.CORRUPT_FILE,
                    "separated uv maps are no longer supported!");
                return false;
            }
            // UV2 scale and offset are present only when this byte is set; otherwise they stay
            // zero.
            if (this.m_MemFile.ReadByte() != 0) {
                lmuv2.vcUv2Scale.x = this.m_MemFile.ReadFloat();
                lmuv2.vcUv2Scale.y = this.m_MemFile.ReadFloat();
                lmuv2.vcUv2Offset.x = this.m_MemFile.ReadFloat();
                lmuv2.vcUv2Offset.y = this.m_MemFile.ReadFloat();
            }
            if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1012) {
                lmuv2.vcMapValueScale.x = this.m_MemFile.ReadFloat();
                lmuv2.vcMapValueScale.y = this.m_MemFile.ReadFloat();
                lmuv2.vcMapValueScale.z = this.m_MemFile.ReadFloat();
            }
            // From version 1025 a back-side lightmap may follow; an id of −1 means none, and then
            // nothing more is read for it.
            if (this.m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1025) {
            lmuv2.iLmIdBS = this.m_MemFile.ReadInt();
            if (lmuv2.iLmIdBS != -1) {
                if (this.m_MemFile.ReadByte() != 0) {
                    lmuv2.vcUv2ScaleBS.x = this.m_MemFile.ReadFloat();
                    lmuv2.vcUv2ScaleBS.y = this.m_MemFile.ReadFloat();
                    lmuv2.vcUv2OffsetBS.x = this.m_MemFile.ReadFloat();
                    lmuv2.vcUv2OffsetBS.y = this.m_MemFile.ReadFloat();
                }
                lmuv2.vcMapValueScaleBS.x = this.m_MemFile.ReadFloat();
                lmuv2.vcMapValueScaleBS.y = this.m_MemFile.ReadFloat();
                lmuv2.vcMapValueScaleBS.z = this.m_MemFile.ReadFloat();
            }
            }
            SceneImporter.MeshInf mi = null;
            if (!this.m_dcMeshes.TryGetValue(iMeshId, out mi)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("could not resolve mesh id ({0})", iMeshId));
                return false;
            }
            MeshFilter mf0 = go.AddComponent<MeshFilter>();
            mf0.sharedMesh = mi.mesh;
            MeshRenderer mr0 = go.AddComponent<MeshRenderer>();
            mr0.castShadows = ((iFlags & (int)SceneImporter.EnNodeFlag.FL_CAST_SHADOWS) != 0);
            mr0.receiveShadows = ((iFlags & (int)SceneImporter.EnNodeFlag.FL_RECEIVE_SHADOWS) != 0);
            // Nodes that only complement a double-sided lightmap get no collider.
            if (!bComplDS) {
                MeshCollider mc0 = go.AddComponent<MeshCollider>();
            }
            this.m_SceneInfo.iScenePolys += mi.mesh.triangles.Length / 3;
            if (mi.bIsProblematic) {
                m_SceneInfo.iObjectsProblematic++;
            }
            this.m_SceneInfo.iMeshCountScene++;
            // Every mesh node starts on the walk collision layer; the alpha and no-lighting checks
            // below can change that.
            go.layer = Defs.LAYER_WALK_COL;
            if (iMatId > 0) {
                Material mat = null;
                if (!this.m_dcMaterials.TryGetValue(iMatId, out mat)) {
                    this.Err(EnError.CORRUPT_FILE,
                        string.Format("could not resolve material id ({0})", iMatId));
                    return false;
                }
                string strMatOriginalName = mat.name;
                // Planar reflectors keep a copy of the original material as fallback and render
                // with the planar reflection shader; the MirrorReflection component holds both.
                if (eTag == SceneImporter.EnTag.TAG_HAS_PLANAR_MESH) {
                    Debug.Log("added planar refl plane: " + Helper.PathName(go));
                    Material matMainCopy = new Material(mat);
                    this.InheritShaderProperties(matMainCopy, mat);
                    Material planarMat = new Material(Shader.Find(
                            "play/play_diff_planrefl2"));
                    this.InheritShaderProperties(planarMat, mat);
                    mat = planarMat;

                    MirrorReflection mr = go.AddComponent<MirrorReflection>();
                    mr.ReflMaterial = mat;
                    mr.FallbackMaterial = matMainCopy;

                    this.m_SceneInfo.iPlanarMirrowObjCnt++;
                } else {
                    Material matCopy;
                    // For a problematic mesh flagged bIsModByBlender with a non-alpha shader, the
                    // "_ds" variant is used; for example "play/play_uni" becomes
                    // "play/play_uni_ds".
                    if ( (mi.bIsProblematic) && (mi.bIsModByBlender) && (!mat.shader.name.Contains("alpha")) ) {
                        Debug.Log(string.Format("nid: {0}; mesh is marked as problematic and was modified by blender... so use double side shader. (installed shader was: {1})",
                                iNodeId, mat.shader.name));
                        matCopy = new Material(Shader.Find(mat.shader.name + "_ds"));
                    } else {
                        matCopy = new Material(mat.shader);
                    }
                    // Each node gets its own copy of the material, so the changes made per object
                    // below (reflection, UV reset, lightmap, cubemap) touch only this node.
                    this.InheritShaderProperties(matCopy, mat);
                    mat = matCopy;
                    if (mat.HasProperty("_ReflectColor")) {
                        if (mat.GetColor("_ReflectColor").a > .01f) {
                            // A thin but large mesh has its reflection halved: smallest side below
                            // 0.05 and diagonal above 1.5, for example a 2 × 1 × 0.01 panel. The
                            // size comes from the mesh's own bounds and ignores the node scale.
                            if (mat.GetColor("_ReflectColor").a < .9f) { // reduce reflection on small objects.
                                Vector3 vcSize = mf0.sharedMesh.bounds.size;
                                float fMinSize = Algebra.Misc.Min(vcSize);
                                if ((fMinSize < 0.05f) && (vcSize.magnitude > 1.5f)) {
                                    var refleCol = mat.GetColor("_ReflectColor");
                                    refleCol.a = refleCol.a * 0.5f;
                                    mat.SetColor("_ReflectColor", refleCol);
                                }
                            }
                        }
                    }
                    mat.name = strMatOriginalName + "_cpy";
                }
                // Meshes that keep their own UVs get an identity texture transform with no offset
                // or alternation.
                if ( mi.bUseStaticUvs ) {
                    mat.SetMatrix("_mxTx", Matrix4x4.identity);
                    mat.SetFloat("_alternateX", 0f);
                    mat.SetFloat("_alternateY", 0f);
                    mat.SetFloat("_txOffsetX", 0f);
                    mat.SetFloat("_txOffsetY", 0f);
                    mat.SetFloat("_txScaleX", 1f);
                    mat.SetFloat("_txScaleY", 1f);
                }
                mr0.sharedMaterial = mat;
                if ( ( ( mat.HasProperty("_ReflectColor") ) && ( mat.GetColor("_ReflectColor").a > 0.01f ) ) || ( ( mat.HasProperty("_AdditionalReflection") ) && ( mat.GetFloat("_AdditionalReflection") > 0.001f ) ) ) {
                    this.m_ListGbjsNeedCubemap.Add(go);
                }
                if (lmuv2.iLmId > 0) {
                    this.m_GbjToLightmap.Add(lmuv2);
                }
            }
            // alpha shaders get no shadow-casting light
            bool bAlphaShader = (go.renderer.sharedMaterial != null) && go.renderer.sharedMaterial.shader.name.Contains("alpha");
            if ( bAlphaShader ) {
                go.layer = Defs.LAYER_NOSHADOWLIGHT;
            }
            // no lighting at all?
            if ( ( !mr0.receiveShadows ) && ( !mr0.castShadows ) ) {
                go.layer = Defs.LAYER_NOLIGHING;
            }
        }
        // In tree mode the child count follows the node's own data, and each child is read in full
        // before the next one.
        if (bRecursiveMode) {
            int iChildCnt = this.m_MemFile.ReadInt();
            if ((iChildCnt < 0) || (iChildCnt > 100000)) {
                this.Err(EnError.CORRUPT_FILE,
                    string.Format("invalid childnode count"));
                return false;
            }
            for (int i = 0; i < iChildCnt; ++i) {
                if (!this.ImportNode(go, bRecursiveMode)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// One pregenerated cubemap set: its face size, capture position and 24 texture ids, four blur
    /// levels of six faces each.
    /// </summary>
    private class CubeMapSetGenerated {
        public int iTxSize;
        public Vector3 vcPos = Vector3.zero;
        public int[] aTextureIds = new int[24];
    }

    /// <summary>
    /// Creates the four cubemaps (sharp and three blur levels) for one capture position and records
    /// the objects assigned to it. Rendered cubemaps take half the next power of two above the
    /// smaller camera side, clamped to 32..256: 720 gives 1024, then 512, then 256. Pregenerated
    /// sets are all checked first, then copied face by face; each source texture is destroyed and
    /// removed from the table.
    /// </summary>
    private void AddCubeMapAt(Vector3 pos, List<GameObject> lstGbjs, int cmg_idx) {
        SceneImporter.CubeMapInf ci = new SceneImporter.CubeMapInf();
        ci.vcPosTaken = pos;
        ci.gbjs = lstGbjs;
        int texSize;
        if (this.m_ListGeneratedCubemapSets.Count == 0) {
            texSize = Mathf.NextPowerOfTwo(
                          Mathf.Min((int)App.Instance.MainCameras[0].pixelRect.width,
                              (int)App.Instance.MainCameras[0].pixelRect.height)) / 2;
            texSize = Mathf.Clamp(texSize, 32,
                SceneImporter.CUBEMAPMAX_SIZE);
        } else {
            texSize = this.m_ListGeneratedCubemapSets[cmg_idx].iTxSize;
            CubeMapSetGenerated cmgCheck = this.m_ListGeneratedCubemapSets[cmg_idx];
            for (int k = 0; k < cmgCheck.aTextureIds.Length; k++) {
                SceneImporter.TxInf txiCheck;
                if ((!this.m_dcTextures.TryGetValue(cmgCheck.aTextureIds[k], out txiCheck)) || (txiCheck.tx == null)) {
                    Err(EnError.CORRUPT_FILE, string.Format("could not resolve cubemap texture id:{0}!", cmgCheck.aTextureIds[k]));
                    return;
                }
                if (cmgCheck.iTxSize != txiCheck.tx.width) {
                    Err(EnError.CORRUPT_FILE, string.Format("cubemaps have inconsistent sizes! ({0}/{1})", cmgCheck.iTxSize, txiCheck.tx.width));
                    return;
                }
            }
        }
        ci.cubeMap = new Cubemap(texSize, TextureFormat.RGB24, true);
        ci.cubeMapBlurLow = new Cubemap(texSize, TextureFormat.RGB24, true);
        ci.cubeMapBlurMid = new Cubemap(texSize, TextureFormat.RGB24, true);
        ci.cubeMapBlurHigh = new Cubemap(texSize, TextureFormat.RGB24, true);
        this.USED_CUBMAPS.Add(ci.cubeMap);
        this.USED_CUBMAPS.Add(ci.cubeMapBlurLow);
        this.USED_CUBMAPS.Add(ci.cubeMapBlurMid);
        this.USED_CUBMAPS.Add(ci.cubeMapBlurHigh);
        if (this.m_ListGeneratedCubemapSets.Count > 0) {
            Debug.Log(string.Format("load/assign pregenerated {0} cubemaps", this.m_ListGeneratedCubemapSets.Count * 4));
            CubeMapSetGenerated cmg = this.m_ListGeneratedCubemapSets[cmg_idx];
            for (int i = 0; i < 4; i++) {
                // The four cubemaps just added to USED_CUBMAPS, in the order full, low, mid, high.
                Cubemap cm = this.USED_CUBMAPS[this.USED_CUBMAPS.Count - 4 + i];
                for (int k = 0; k < 6; k++) {
                    int iTextureId = cmg.aTextureIds[i * 6 + k];
                    SceneImporter.TxInf txi;
                    if ((!this.m_dcTextures.TryGetValue(iTextureId, out txi)) || (txi.tx == null)) {
                        Err(EnError.CORRUPT_FILE, string.Format("could not resolve cubemap texture id:{0}!", iTextureId));
                        return;
                    }
                    Texture2D tex = txi.tx;
                    if (cmg.iTxSize != tex.width) {
                        Err(EnError.CORRUPT_FILE, string.Format("cubemaps have inconsistent sizes! ({0}/{1})", cmg.iTxSize, tex.width));
                        return;
                    }
                    // Face k follows the CubemapFace enum order, matching the id layout level × 6
                    // + face.
                    cm.SetPixels(tex.GetPixels(), (CubemapFace)k);
                    Destroy(tex);
                    this.m_dcTextures.Remove(iTextureId);
                }
                cm.Apply(true);
            }
        }
        this.m_ListCubemaps.Add(ci);
        // Four mip levels are assumed in the statistics; for example a 256 cubemap adds 196608 × 6
        // × 4 = 4718592 bytes.
        int iMips = 4;
        int iOneSide = (texSize) * (texSize) * (3);
        this.m_SceneInfo.iTextureSize += ((6) * (iOneSide)) * (iMips);
        this.m_SceneInfo.iTextureCount += 6 * iMips;
    }

    /// <summary>
    /// Returns the index of the closest position by squared distance. When two are equally close
    /// the first is kept, and an empty list gives −1.
    /// </summary>
    private int GetBestPosIdx(Vector3 vcPos, List<Vector3> lstPositions) {
        int iMinIdx = -1;
        float fMinDist = -1;
        for (int i = 0; i < lstPositions.Count; i++) {
            float fDist = (lstPositions[i] - vcPos).sqrMagnitude;
            if (fDist < fMinDist || iMinIdx < 0) {
                iMinIdx = i;
                fMinDist = fDist;
            }
        }
        return iMinIdx;
    }

    /// <summary>
    /// Chooses capture positions and assigns every reflective object to the nearest one. Without
    /// pregenerated sets it places a grid inside the scene bounds with floor(size / 7.5) + 1 points
    /// per axis, spaced evenly inside the box. For example a width of 20 gives 3 points at 5, 10
    /// and 15 from the minimum corner. Only positions that receive objects get cubemaps, and the
    /// position index doubles as the set index.
    /// </summary>
    private void Var3_CalcCubeMapPositions() {
        this.m_ListCubemaps.Clear();
        this.USED_CUBMAPS.Clear();
        float SAMPLE_DIST = 7.5f;
        int iCntX = (int)(m_SceneBounds.extents.x * 2 / SAMPLE_DIST) + 1;
        int iCntY = (int)(m_SceneBounds.extents.y * 2 / SAMPLE_DIST) + 1;
        int iCntZ = (int)(m_SceneBounds.extents.z * 2 / SAMPLE_DIST) + 1;
        Debug.Log(string.Format("use {0}x{1}x{2} cubemaps", iCntX, iCntY, iCntZ));
        List<Vector3> lst0Posis = new List<Vector3>();
        if (m_ListGeneratedCubemapSets.Count == 0) {
            for (int x = 0; x < iCntX; x++) {
                for (int y = 0; y < iCntY; y++) {
                    for (int z = 0; z < iCntZ; z++) {
                        float posx = m_SceneBounds.extents.x * 2 / (iCntX + 1) * (x + 1);
                        float posy = m_SceneBounds.extents.y * 2 / (iCntY + 1) * (y + 1);
                        float posz = m_SceneBounds.extents.z * 2 / (iCntZ + 1) * (z + 1);
                        Vector3 pos = new Vector3(posx, posy, posz);
                        pos += (m_SceneBounds.center - m_SceneBounds.extents);
                        lst0Posis.Add(pos);
                    }
                }
            }
        } else {
            for (int i = 0; i < m_ListGeneratedCubemapSets.Count; i++) {
                lst0Posis.Add(m_ListGeneratedCubemapSets[i].vcPos);
            }
        }
        List<GameObject>[] aListViewsPerPos = new List<GameObject>[lst0Posis.Count];
        foreach (GameObject gbj in m_ListGbjsNeedCubemap) {
            int iClosestViewPosIdx = this.GetBestPosIdx(gbj.transform.position, lst0Posis);
            if (aListViewsPerPos[iClosestViewPosIdx] == null) {
                aListViewsPerPos[iClosestViewPosIdx] = new List<GameObject>();
            }
            aListViewsPerPos[iClosestViewPosIdx].Add(gbj);
        }
        for (int i = 0; i < aListViewsPerPos.Length; i++) {
            if ((aListViewsPerPos[i] == null) || (aListViewsPerPos[i].Count <= 0)) {
                continue;
            }
            AddCubeMapAt(lst0Posis[i], aListViewsPerPos[i], i);
        }
    }

    /// <summary>
    /// Public; it needs the scene bounds from ImportRest and the list of reflective nodes, and does
    /// nothing when that list is empty. Without pregenerated sets, a hidden temporary camera that
    /// copies the main camera's clear flags and skybox renders each position. Blur then runs either
    /// inline or on threads. Each material gets the cubemap level that matches its softness.
    /// </summary>
    public void SetupCubmaps() {
        Debug.Log("SetupCubmaps");
        if (this.m_ListGbjsNeedCubemap.Count == 0) {
            return;
        }
        this.Var3_CalcCubeMapPositions();
        float fCameraPosOffset = 0.4f;
        GameObject goCubeCamera = null;
        // A camera is needed only when cubemaps are rendered rather than loaded from pregenerated
        // textures.
        if (this.m_ListGeneratedCubemapSets.Count == 0) {
            goCubeCamera = new GameObject("CubemapCamera");
            goCubeCamera.AddComponent<Camera>();
            goCubeCamera.hideFlags = HideFlags.HideAndDontSave;
            Skybox sbSrc = App.Instance.MainCameras[0].GetComponent<Skybox>();
            goCubeCamera.camera.clearFlags = App.Instance.MainCameras[0].clearFlags;
            if (sbSrc != null) {
                Skybox skyb = goCubeCamera.AddComponent<Skybox>();
                skyb.material = sbSrc.material;
            }
        }
        Debug.Log("setup " + this.m_ListCubemaps.Count + " cubmaps");
        foreach (SceneImporter.CubeMapInf mci in this.m_ListCubemaps) {
            if (goCubeCamera != null) {
                goCubeCamera.transform.position = mci.vcPosTaken;
                goCubeCamera.transform.rotation = Quaternion.identity;
                goCubeCamera.camera.nearClipPlane = fCameraPosOffset;
                goCubeCamera.camera.farClipPlane = 100.0f;
                // The camera stays disabled so it renders only through RenderToCubemap and never
                // as a normal view.
                goCubeCamera.camera.enabled = false;
                Debug.Log(string.Format("shoot cubemap from: {0}, w/h: {1}/{2}",
                    mci.vcPosTaken, mci.cubeMap.width, mci.cubeMap.height));
                goCubeCamera.camera.RenderToCubemap(mci.cubeMap);
                if (!this.BLUR_ASYNC) {
                    this.m_fBlurProgress = 0f;
                    int t1 = System.Environment.TickCount;
                    // The blur kernel is one eighteenth of the face width, for example 14 for 256.
                    // Each level blurs the result of the previous one, so high is three passes.
                    int ksize = mci.cubeMap.width / 18;
                    for (int i = 0; i < 6; i++) {
                        Color[] img = Helper.Blur(mci.cubeMap.GetPixels((CubemapFace)i), mci.cubeMap.width,
                            mci.cubeMap.height, ksize);
                        mci.cubeMapBlurLow.SetPixels(img, (CubemapFace)i);
                        mci.cubeMapBlurLow.Apply(true);
                        img = Helper.Blur(img, mci.cubeMap.width, mci.cubeMap.height, ksize);
                        mci.cubeMapBlurMid.SetPixels(img, (CubemapFace)i);
                        mci.cubeMapBlurMid.Apply(true);
                        img = Helper.Blur(img, mci.cubeMap.width, mci.cubeMap.height, ksize);
                        mci.cubeMapBlurHigh.SetPixels(img, (CubemapFace)i);
                        mci.cubeMapBlurHigh.Apply(true);
                    }
                    this.m_fBlurProgress = 1f;
                    int t2 = System.Environment.TickCount;
                    Debug.Log(string.Format("cubemap-blur took {0:0.00}s",
                        ((t2 - t1) / 1000f)));
                }
            }
            foreach (GameObject gbj in mci.gbjs) {
                Material mat = gbj.renderer.sharedMaterial;
                // Planar reflectors render with their reflection material, so their fallback
                // material receives the cubemap.
                if (gbj.GetComponent<MirrorReflection>() != null) {
                    mat = gbj.GetComponent<MirrorReflection>().FallbackMaterial;
                }
                bool bHasSoftness = mat.HasProperty("_Softness");
                float fSoftness = bHasSoftness ? mat.GetFloat("_Softness") : 0f;
                if (mat.HasProperty("_Cube")) {
                    // Softness bands: below 0.25 sharp, below 0.5 low, below 0.75 mid, otherwise
                    // high; for example 0.6 uses the mid blur.
                    if (fSoftness < 0.25f) {
                        mat.SetTexture("_Cube", mci.cubeMap);
                    } else if (fSoftness < 0.5f) {
                        mat.SetTexture("_Cube", mci.cubeMapBlurLow);
                    } else if (fSoftness < 0.75f) {
                        mat.SetTexture("_Cube", mci.cubeMapBlurMid);
                    } else {
                        mat.SetTexture("_Cube", mci.cubeMapBlurHigh);
                    }
                }
            }
        }
        // Async blur starts only after all positions are rendered, because it copies pixels from
        // the finished cubemaps.
        if ((this.m_ListGeneratedCubemapSets.Count == 0) && (this.BLUR_ASYNC)) {
            this.BlurAsynchronous();
        }
        if (goCubeCamera != null) {
            // The camera has HideAndDontSave flags and is destroyed immediately after use.
            DestroyImmediate(goCubeCamera);
        }
        // This statistic stores the number of cubemap positions.
        this.m_SceneInfo.iObjectsWithCubeMap = this.m_ListCubemaps.Count;
    }

    /// <summary>
    /// Scans every active GameObject in the scene that has a MeshFilter and an enabled renderer,
    /// imported or not, and grows a box from the world-space renderer bounds. The box starts at
    /// ±99999; with nothing to scan these starting values remain.
    /// </summary>
    private void CalcSceneBoundingBox() {
        GameObject[] agos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        Vector3 vcMin = Vector3.one * 99999f;
        Vector3 vcMax = Vector3.one * -99999f;
        foreach (GameObject go in agos) {
            if (!go.activeInHierarchy) {
                continue;
            }
            MeshFilter mf = go.GetComponent<MeshFilter>();
            if ((mf != null) && (go.renderer != null) &&
                (go.renderer.enabled)) {
                Vector3 vcBoundsMin = go.renderer.bounds.min;
                Vector3 vcBoundsMax = go.renderer.bounds.max;
                if (vcBoundsMin.x < vcMin.x) {
                    vcMin.x = vcBoundsMin.x;
                }
                if (vcBoundsMin.y < vcMin.y) {
                    vcMin.y = vcBoundsMin.y;
                }
                if (vcBoundsMin.z < vcMin.z) {
                    vcMin.z = vcBoundsMin.z;
                }
                if (vcBoundsMax.x < vcMin.x) {
                    vcMin.x = vcBoundsMax.x;
                }
                if (vcBoundsMax.y < vcMin.y) {
                    vcMin.y = vcBoundsMax.y;
                }
                if (vcBoundsMax.z < vcMin.z) {
                    vcMin.z = vcBoundsMax.z;
                }
                if (vcBoundsMax.x > vcMax.x) {
                    vcMax.x = vcBoundsMax.x;
                }
                if (vcBoundsMax.y > vcMax.y) {
                    vcMax.y = vcBoundsMax.y;
                }
                if (vcBoundsMax.z > vcMax.z) {
                    vcMax.z = vcBoundsMax.z;
                }
                if (vcBoundsMin.x > vcMax.x) {
                    vcMax.x = vcBoundsMin.x;
                }
                if (vcBoundsMin.y > vcMax.y) {
                    vcMax.y = vcBoundsMin.y;
                }
                if (vcBoundsMin.z > vcMax.z) {
                    vcMax.z = vcBoundsMin.z;
                }
            }
        }
        Vector3 vcSize = vcMax - vcMin;
        Vector3 vcCenter = vcMin + (vcSize * 0.5f);
        this.m_SceneBounds = new Bounds(vcCenter, vcSize);
        Debug.Log("m_SceneBounds:" + this.m_SceneBounds);
    }

    /// <summary>
    /// Releases the input streams once the last section has been read and notifies App that the
    /// scene is ready for preparation.
    /// </summary>
    private void OnDone() {
        if (this.m_memIn != null) {
            this.m_memIn.Dispose();
        }
        if (this.m_MemFile != null) {
            this.m_MemFile.Reset();
            this.m_MemFile = null;
        }
        this.m_memIn = null;
        this.m_RyProgress = null;
        this.m_DecodeThread = null;
        Helper.MemCleanup(false);
        App.Instance.OnScenePrepare();
    }

    private void DrawCubeMapShootPoints() {
    }

    /// <summary>
    /// Applies the custom lightmap shaders only when the file had resolvable lightmaps.
    /// </summary>
    public void ApplyLightmaps() {
        if (!this.UsingLightmaps) {
            return;
        }
        this.ApplyLightmapsUser();
    }

    /// <summary>
    /// Lightmaps carry the lighting, so the ambient becomes white. The lightmap textures are
    /// collected in id order, their sizes are summed with the same estimate LoadTexture uses, and
    /// the format of the last one is recorded. Then the materials are swapped. This must run before
    /// OnReady clears m_dcTextures.
    /// </summary>
    public void ApplyLightmapsUser() {
        Color ambientCol = new Color(1f, 1f, 1f, 1f);
        RenderSettings.ambientLight = ambientCol;
        int iLmCnt = this.m_SceneInfo.iLightmapCount;
        this.m_SceneInfo.iLightmapSize = 0;
        for (int i = 0; i < iLmCnt; ++i) {
            int iTxId = this.m_dcLightmapsIds[i];
            SceneImporter.TxInf txi = this.m_dcTextures[iTxId];
            Texture2D tx = txi.tx;
            this.m_dcLightmaps.Add(txi.tx);
            int txSize = 0;
            if (tx.format == TextureFormat.RGB24) {
                txSize = tx.width * tx.height * 3;
            } else if (tx.format == TextureFormat.ARGB32) {
                txSize = tx.width * tx.height * 4;
            } else if (tx.format == TextureFormat.Alpha8) {
                txSize = tx.width * tx.height * 1;
            } else if (tx.format == TextureFormat.DXT1) {
                txSize = tx.width * tx.height * 3 / 8;
            } else if (tx.format == TextureFormat.DXT5) {
                txSize = tx.width * tx.height * 4 / 4;
            }
            this.m_SceneInfo.iLightmapSize += txSize;
            this.m_SceneInfo.LightmapImageFormat = tx.format;
        }
        this.SetupLightmapMaterials();
    }

    /// <summary>
    /// Replaces the material of each lightmapped object with a lightmap shader. Planar reflectors
    /// keep theirs. Transparent materials get the alpha lightmap shader, soft or not, and opaque
    /// ones get "_ds" when a back-side lightmap exists. Lightmap settings are written first, then
    /// the shared properties are copied from the old material.
    /// </summary>
    private void SetupLightmapMaterials() {
        foreach (SceneImporter.LightMapObj lmInfo in this.m_GbjToLightmap) {
            SceneImporter.TxInf ti = this.m_dcTextures[lmInfo.iLmId];
            Material matMainCopy = lmInfo.gbj.renderer.sharedMaterial;
            if (matMainCopy.shader.name.Contains("planrefl")) {
                continue;
            }
            bool bAlphaGlas = lmInfo.gbj.renderer.sharedMaterial.shader.name.Contains("alpha");
            Material matOriginal = lmInfo.gbj.renderer.sharedMaterial;
            Material mat;
            bool bDoubleSided = false;
            if (bAlphaGlas) {
                bool bSoftGlas = lmInfo.gbj.renderer.sharedMaterial.shader.name.Contains("_soft");
                mat = new Material(Shader.Find(bSoftGlas ? "play/play_lm_uni_alpha_soft" : "play/play_lm_uni_alpha"));
            } else {
                bDoubleSided = lmInfo.iLmIdBS != -1;
                mat = new Material(Shader.Find("play/play_lm_uni" + (bDoubleSided ? "_ds" : string.Empty)));
            }
            if (mat.HasProperty("_LmTex")) {
                // Half a texel of padding keeps sampling inside the object's area of the lightmap;
                // at width 1024 the offset grows by about 0.00049 and the scale shrinks by twice
                // that.
                float fPaddingU = 1.0f / ti.tx.width * 0.5f;
                float fPaddingV = 1.0f / ti.tx.height * 0.5f;
                mat.SetTexture("_LmTex", ti.tx);
                mat.SetFloat("_LmTxOffsetX", lmInfo.vcUv2Offset.x + fPaddingU);
                mat.SetFloat("_LmTxOffsetY", lmInfo.vcUv2Offset.y + fPaddingV);
                mat.SetFloat("_LmTxScaleX", lmInfo.vcUv2Scale.x - fPaddingU * 2f);
                mat.SetFloat("_LmTxScaleY", lmInfo.vcUv2Scale.y - fPaddingV * 2f);
                mat.SetVector("_LmValueScale",
                    new Vector4(lmInfo.vcMapValueScale.x,
                        lmInfo.vcMapValueScale.y, lmInfo.vcMapValueScale.z, 1f));
                if (bDoubleSided) {
                    SceneImporter.TxInf ti2 = this.m_dcTextures[lmInfo.iLmIdBS];
                    mat.SetTexture("_LmTex_bs", ti2.tx);
                    mat.SetFloat("_LmTxOffsetX_bs", lmInfo.vcUv2OffsetBS.x + fPaddingU);
                    mat.SetFloat("_LmTxOffsetY_bs", lmInfo.vcUv2OffsetBS.y + fPaddingV);
                    mat.SetFloat("_LmTxScaleX_bs", lmInfo.vcUv2ScaleBS.x - fPaddingU * 2f);
                    mat.SetFloat("_LmTxScaleY_bs", lmInfo.vcUv2ScaleBS.y - fPaddingV * 2f);
                    mat.SetVector("_LmValueScale_bs",
                        new Vector4(lmInfo.vcMapValueScaleBS.x,
                            lmInfo.vcMapValueScaleBS.y, lmInfo.vcMapValueScaleBS.z, 1f));
                }
            }
            // InheritShaderProperties does not touch the _Lm properties, so copying it afterwards
            // keeps the lightmap values set above.
            this.InheritShaderProperties(mat, matOriginal);
            lmInfo.gbj.renderer.sharedMaterial = mat;
        }
    }

    /// <summary>
    /// The texture and texture-transform properties are copied unconditionally; the rest are copied
    /// only when the destination shader declares them.
    /// </summary>
    private void InheritShaderProperties(Material matDst, Material matSrc) {
        matDst.SetTexture("_MainTex", matSrc.GetTexture("_MainTex"));
        matDst.SetMatrix("_mxTx", matSrc.GetMatrix("_mxTx"));
        matDst.SetFloat("_alternateX", matSrc.GetFloat("_alternateX"));
        matDst.SetFloat("_alternateY", matSrc.GetFloat("_alternateY"));
        matDst.SetFloat("_txOffsetX", matSrc.GetFloat("_txOffsetX"));
        matDst.SetFloat("_txOffsetY", matSrc.GetFloat("_txOffsetY"));
        matDst.SetFloat("_txScaleX", matSrc.GetFloat("_txScaleX"));
        matDst.SetFloat("_txScaleY", matSrc.GetFloat("_txScaleY"));
        if (matDst.HasProperty("_Color")) {
            matDst.SetColor("_Color", matSrc.GetColor("_Color"));
        }
        if (matDst.HasProperty("_EmissiveColor")) {
            matDst.SetColor("_EmissiveColor", matSrc.GetColor("_EmissiveColor"));
        }
        if (matDst.HasProperty("_Softness")) {
            matDst.SetFloat("_Softness", matSrc.GetFloat("_Softness"));
        }
        if (matDst.HasProperty("_SpecColor")) {
            matDst.SetColor("_SpecColor", matSrc.GetColor("_SpecColor"));
        }
        if (matDst.HasProperty("_Fresnel")) {
            matDst.SetFloat("_Fresnel", matSrc.GetFloat("_Fresnel"));
        }
        if (matDst.HasProperty("_Shininess")) {
            matDst.SetFloat("_Shininess", matSrc.GetFloat("_Shininess"));
        }
        if (matDst.HasProperty("_ReflectColor")) {
            matDst.SetColor("_ReflectColor", matSrc.GetColor("_ReflectColor"));
        }
        if (matDst.HasProperty("_Cube")) {
            matDst.SetTexture("_Cube", matSrc.GetTexture("_Cube"));
        }
        if (matDst.HasProperty("_AdditionalReflection")) {
            matDst.SetFloat("_AdditionalReflection",
                matSrc.GetFloat("_AdditionalReflection"));
        }
        if (matDst.HasProperty("_Metallic")) {
            matDst.SetFloat("_Metallic", matSrc.GetFloat("_Metallic"));
        }
        if (matDst.HasProperty("_Albedo")) {
            matDst.SetFloat("_Albedo", matSrc.GetFloat("_Albedo"));
        }
        if (matDst.HasProperty("_CubemapAlbedo")) {
            matDst.SetFloat("_CubemapAlbedo", matSrc.GetFloat("_CubemapAlbedo"));
        }
    }

    /// <summary>
    /// Alternative to ApplyLightmapsUser that uses Unity's built-in lightmap settings. The position
    /// of an id in m_dcLightmapsIds becomes the renderer's lightmapIndex, and tiling/offset is
    /// (scale.x, scale.y, offset.x, offset.y). The size statistic assumes DXT1-sized data.
    /// </summary>
    public void ApplyLightmapsUnity() {
        int iLmCnt = this.m_SceneInfo.iLightmapCount;
        LightmapData[] lmd = null;
        if (iLmCnt > 0) {
            lmd = new LightmapData[iLmCnt];
        }
        for (int i = 0; i < iLmCnt; ++i) {
            int iTxId = this.m_dcLightmapsIds[i];
            SceneImporter.TxInf ti = this.m_dcTextures[iTxId];
            this.m_dcLightmaps.Add(ti.tx);
            this.m_SceneInfo.iLightmapSize += (ti.tx.width * ti.tx.height * 3 / 8);
            lmd[i] = new LightmapData();
            lmd[i].lightmapFar = ti.tx;
            lmd[i].lightmapNear = ti.tx;
        }
        if (lmd != null) {
            LightmapSettings.lightmaps = lmd;
        }
        foreach (SceneImporter.LightMapObj lmInfo in this.m_GbjToLightmap) {
            int iLmId = lmInfo.iLmId;
            for (int i = 0; i < this.m_dcLightmapsIds.Count; ++i) {
                if (this.m_dcLightmapsIds[i] == iLmId) {
                    // The first matching id wins; objects whose lightmap id was not resolved keep
                    // their default index.
                    lmInfo.gbj.renderer.lightmapIndex = i;
                    lmInfo.gbj.renderer.lightmapTilingOffset = new Vector4(lmInfo.vcUv2Scale.x, lmInfo.vcUv2Scale.y,
                            lmInfo.vcUv2Offset.x, lmInfo.vcUv2Offset.y);
                    break;
                }
            }
        }
    }

    public void ColorizeGUI() {
    }

    /// <summary>
    /// Weighted sum of the progress of each step. Each set of weights adds up to 1: files from 1026
    /// on split texture time between the two texture steps, 1020–1025 give textures 0.3, and older
    /// files include blur. The file version is known only after Import, so during download the
    /// older weights apply; half downloaded reads as 0.1125.
    /// </summary>
    public float GetProgress() {
        if (m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1026) {
            float fResult = m_aProgress[(int)EnStep.DOWNLOAD] * 0.27f;      // download
                fResult += m_aProgress[(int)EnStep.DECOMPRESS] * 0.22f;     // decompr
                fResult += m_aProgress[(int)EnStep.HEADER] * 0.04f;         // init_imp
                fResult += m_aProgress[(int)EnStep.TEXTURES] * 0.1f;        // textures
                fResult += m_aProgress[(int)EnStep.TEXTURES_ADD] * 0.2f;    // textures_adds
                fResult += m_aProgress[(int)EnStep.MATERIALS] * 0.01f;      // materials
                fResult += m_aProgress[(int)EnStep.MESHES] * 0.05f;         // meshes
                fResult += m_aProgress[(int)EnStep.NODES] * 0.08f;          // nodes
                fResult += m_aProgress[(int)EnStep.REST] * 0.03f;           // rest
            return fResult;
        } else if (m_SceneInfo.iFileVersion >= WEBPACKAGE_VERSION_1020) {
            float fResult = m_aProgress[(int)EnStep.DOWNLOAD] * 0.27f;      // download
            fResult += m_aProgress[(int)EnStep.DECOMPRESS] * 0.22f;     // decompr
            fResult += m_aProgress[(int)EnStep.HEADER] * 0.04f;         // init_imp
            fResult += m_aProgress[(int)EnStep.TEXTURES] * 0.3f;        // textures
            fResult += m_aProgress[(int)EnStep.MATERIALS] * 0.01f;      // materials
            fResult += m_aProgress[(int)EnStep.MESHES] * 0.05f;         // meshes
            fResult += m_aProgress[(int)EnStep.NODES] * 0.08f;          // nodes
            fResult += m_aProgress[(int)EnStep.REST] * 0.03f;           // rest
            return fResult;
        }
        float fResult2 = m_aProgress[(int)EnStep.DOWNLOAD] * 0.225f;    // download
        fResult2 += m_aProgress[(int)EnStep.DECOMPRESS] * 0.175f;   // decompr
        fResult2 += m_aProgress[(int)EnStep.HEADER] * 0.04f;        // init_imp
        fResult2 += m_aProgress[(int)EnStep.TEXTURES] * 0.22f;      // textures
        fResult2 += m_aProgress[(int)EnStep.MATERIALS] * 0.01f;     // materials
        fResult2 += m_aProgress[(int)EnStep.MESHES] * 0.05f;        // meshes
        fResult2 += m_aProgress[(int)EnStep.NODES] * 0.08f;         // nodes
        fResult2 += m_aProgress[(int)EnStep.REST] * 0.03f;          // rest
        fResult2 += m_fBlurProgress * 0.17f;        // blur
        return fResult2;
    }

    /// <summary>
    /// When true, cubemap blur runs on two threads and the DONE step waits for it; otherwise
    /// SetupCubmaps blurs inline.
    /// </summary>
    private bool BLUR_ASYNC = true;
    private float[] m_aProgress = new float[(int)EnStep.__MAX];
    private Texture2D[] m_txBgImages;
    private LogoData m_LogoData;
    /// <summary>
    /// Number of blur threads still running; set to 2 at start and decreased by each thread when it
    /// finishes.
    /// </summary>
    private int m_iBlurPending;
    /// <summary>
    /// Blurred faces so far, increased with Interlocked by both threads and read by Update for
    /// progress.
    /// </summary>
    private int m_iBlurProcessedCnt;
    private Thread m_BlurThreadA;
    private Thread m_BlurThreadB;

    /// <summary>
    /// Face range for one blur thread, with the start included and the end excluded.
    /// </summary>
    public class BlurStartParam {
        public int iStartIdx;
        public int iEndIdx;

        public BlurStartParam(int iStartIdx, int iEndIdx) {
            this.iStartIdx = iStartIdx;
            this.iEndIdx = iEndIdx;
        }
    }

    /// <summary>
    /// Copies the face pixels of every cubemap on the main thread into 18 buffers per cubemap:
    /// slots 0–5 low, 6–11 mid and 12–17 high, all starting as the sharp faces. Then it starts two
    /// threads, one for faces 0–2 and one for faces 3–5. It does nothing while a blur is running or
    /// when there are no cubemaps.
    /// </summary>
    public void BlurAsynchronous() {
        if (this.m_iBlurPending > 0) {
            Debug.Log("ERR!!!! BlurAsynchronous still running!");
        }
        if ((this.m_ListCubemaps.Count == 0) || (this.m_iBlurPending > 0)) {
            Debug.Log("skip async blur");
            return;
        }
        Debug.Log("start async blur");
        for (int iCubeMapIdx = 0; iCubeMapIdx < this.m_ListCubemaps.Count;
             ++iCubeMapIdx) {
            SceneImporter.CubeMapInf cmi = this.m_ListCubemaps[iCubeMapIdx];
            cmi.asyBlurColorData = new List<Color[]>();
            for (int j = 0; j < 3; ++j) {
                for (int i = 0; i < 6; ++i) {
                    Color[] aCol = cmi.cubeMap.GetPixels((CubemapFace)i);
                    cmi.asyBlurColorData.Add(aCol);
                    cmi.asyBlurSrcWidth = cmi.cubeMap.width;
                    cmi.asyBlurSrcHeight = cmi.cubeMap.height;
                }
            }
        }
        this.m_iBlurProcessedCnt = 0;
        this.m_iBlurPending = 2;
        this.m_BlurThreadA = new Thread((ParameterizedThreadStart)this.AsyncBlur);
        this.m_BlurThreadA.Start(new BlurStartParam(0, 3));
        this.m_BlurThreadB = new Thread((ParameterizedThreadStart)this.AsyncBlur);
        this.m_BlurThreadB.Start(new BlurStartParam(3, 6));
    }

    /// <summary>
    /// Thread body. For every cubemap and each face in its range it blurs three times in a chain:
    /// slot i from the sharp copy, slot 6+i from slot i, and slot 12+i from slot 6+i. The two
    /// threads work on disjoint faces and therefore never write the same slot. Finishing decreases
    /// m_iBlurPending.
    /// </summary>
    public void AsyncBlur(object param) {
        BlurStartParam blp = (BlurStartParam)param;
        Debug.Log("ThreadMain.AsyncBlur: " + blp.iStartIdx + " / " + blp.iEndIdx);
        for (int iCubeMapIdx = 0; iCubeMapIdx < this.m_ListCubemaps.Count;
             ++iCubeMapIdx) {
            SceneImporter.CubeMapInf cmi = this.m_ListCubemaps[iCubeMapIdx];
            int ksize = cmi.asyBlurSrcWidth / 18;
            for (int i = blp.iStartIdx; i < blp.iEndIdx; ++i) {
                cmi.asyBlurColorData[0 + i] = Helper.Blur(cmi.asyBlurColorData[0 + i], cmi.asyBlurSrcWidth, cmi.asyBlurSrcHeight, ksize);
                Interlocked.Increment(ref this.m_iBlurProcessedCnt);
                cmi.asyBlurColorData[6 + i] = Helper.Blur(cmi.asyBlurColorData[0 + i], cmi.asyBlurSrcWidth, cmi.asyBlurSrcHeight, ksize);
                Interlocked.Increment(ref this.m_iBlurProcessedCnt);
                cmi.asyBlurColorData[12 + i] = Helper.Blur(cmi.asyBlurColorData[6 + i], cmi.asyBlurSrcWidth, cmi.asyBlurSrcHeight, ksize);
                Interlocked.Increment(ref this.m_iBlurProcessedCnt);
            }
        }
        Interlocked.Decrement(ref this.m_iBlurPending);
    }

    /// <summary>
    /// Runs on the main thread once both threads are done. It uploads the 18 buffers into the three
    /// blur cubemaps, builds mipmaps per face and frees the buffers. Cubemaps without buffers are
    /// skipped.
    /// </summary>
    private void OnAsyncBlurDone() {
        this.m_iBlurPending = 0;
        for (int iCubeMapIdx = 0; iCubeMapIdx < this.m_ListCubemaps.Count;
             ++iCubeMapIdx) {
            SceneImporter.CubeMapInf cmi = this.m_ListCubemaps[iCubeMapIdx];
            if ((cmi.asyBlurColorData == null) || (cmi.asyBlurColorData.Count == 0)) {
                continue;
            }
            for (int j = 0; j < 3; ++j) {
                for (int i = 0; i < 6; ++i) {
                    if (j == 0) {
                        cmi.cubeMapBlurLow.SetPixels(cmi.asyBlurColorData[
                                    j * 6 + i], (CubemapFace)i);
                        cmi.cubeMapBlurLow.Apply(true);
                    } else if (j == 1) {
                        cmi.cubeMapBlurMid.SetPixels(cmi.asyBlurColorData[
                                    j * 6 + i], (CubemapFace)i);
                        cmi.cubeMapBlurMid.Apply(true);
                    } else {
                        cmi.cubeMapBlurHigh.SetPixels(cmi.asyBlurColorData[
                                    j * 6 + i], (CubemapFace)i);
                        cmi.cubeMapBlurHigh.Apply(true);
                    }
                    cmi.asyBlurColorData[j * 6 + i] = null;
                }
            }
        }
        this.m_BlurThreadA = null;
        this.m_BlurThreadB = null;
    }

    /// <summary>
    /// Runs at LAUNCH. It frees blur data, turns the cameras back on and notifies App. Background
    /// images are destroyed unless the viewer tool is running. The optional default cubemap is
    /// applied, then the per-load tables are cleared. The cubemap lists and camera list stay, so
    /// the cubemap dump and CamList still work afterwards.
    /// </summary>
    private void OnReady() {
        for (int iCubeMapIdx = 0; iCubeMapIdx < this.m_ListCubemaps.Count;
             ++iCubeMapIdx) {
            SceneImporter.CubeMapInf cmi = this.m_ListCubemaps[iCubeMapIdx];
            cmi.asyBlurColorData = null;
            cmi.gbjs.Clear();
        }
        Helper.MemCleanup(false);
        App.Instance.EnableInGameCameras(true);
        App.Instance.OnSceneReady();
        App.Instance.GuiFrame.ClearDynTextures();
        Debug.Log("clear some resources after load!");
        if (!App.Instance.IsViewerTool) {
            if (this.m_txBgImages != null) {
                if (this.m_txBgImages[0] != null) {
                    UnityEngine.Object.DestroyImmediate(this.m_txBgImages[0]);
                    this.m_txBgImages[0] = null;
                }
                if (this.m_txBgImages[1] != null) {
                    UnityEngine.Object.DestroyImmediate(this.m_txBgImages[1]);
                    this.m_txBgImages[1] = null;
                }
            }
            this.m_txBgImages = null;
        }
        if ( (this.m_bUseDefaultCubemap) && (this.DEFAULT_CUBMAP != null) ) {
            foreach (GameObject goNodeCube in this.m_ListGbjsNeedCubemap) {
                if ( goNodeCube.renderer != null ) {
                    goNodeCube.renderer.sharedMaterial.SetTexture("_Cube",
                        this.DEFAULT_CUBMAP);
                }
            }
        }
        this.m_dcMaterials.Clear();
        this.m_dcMeshes.Clear();
        this.m_dcTextures.Clear();
        this.m_dcNodes.Clear();
        this.m_ListGbjsNeedCubemap.Clear();
        this.m_dcLightmaps.Clear();
        this.m_dcLightmapsIds.Clear();
        this.m_GbjToLightmap.Clear();
        this.m_ListLights.Clear();
        Resources.UnloadUnusedAssets();
        Helper.MemCleanup(false);
    }

    private bool m_bDoInitFx;
    private Color m_ColGuiMain;
    private Color m_ColGuiBg;
    private Color m_ColGuiOutlFnt;

    /// <summary>
    /// Waits for the end of the frame so the capture shows the finished frame. It then starts the
    /// last step with a 4 s delay for the cloth turnover and 2 s for the others, which gives the
    /// transition time before LAUNCH. ZOOM captures only the camera.
    /// </summary>
    private IEnumerator InitFx() {
        yield return new WaitForEndOfFrame();
        if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.CLOTH_TURNOVER) {
            this.NextStep(4f);
        } else {
            this.NextStep(2f);
        }
        App.Instance.GuiFrame.CaptureCamera();
        if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.FADE) {
            App.Instance.GuiFrame.CaptureScreen();
        } else if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.CLOTH_TURNOVER) {
            this.m_ClothFxTurnover.GetComponent<ClothFxTurnover>().InitFx();
        }
    }

    /// <summary>
    /// Writes the scene bounds to "sceneInfo.xml"; the name is appended directly to strFilePath, so
    /// the path must end with a separator.
    /// </summary>
    public void DumpSceneInfo(string strFilePath) {
        RyXmlDocument xml = new RyXmlDocument();
        RyXmlNode xroot = xml.AddNode(null, "root");
        RyXmlNode xscene = xroot.CreateChild(xml, "Scene");
        RyXmlNode xbounds = xscene.CreateChild(xml, "Bounds");
        RyXml.XmlAddAttr(xml, xbounds, "size", this.m_SceneBounds.size);
        RyXml.XmlAddAttr(xml, xbounds, "center", this.m_SceneBounds.center);
        xml.Write(strFilePath + "sceneInfo.xml");
    }

    /// <summary>
    /// Writes each of the four levels of every cubemap as six PNG faces named
    /// cubemap_{cubemap}_{level}_{face}.png; for example cubemap_1_2_4 is cubemap 1, mid blur, face
    /// 4. It also writes cubemapInfo.bin with the count and the capture positions. It reads pixels
    /// with GetPixels, so the cubemaps must still be readable.
    /// </summary>
    public void DumpCubemaps(string strCubemapPath) {
        Debug.Log("dump cubemaps to " + strCubemapPath);
        int iTs0 = System.Environment.TickCount;
        MemStreamIn msiBinCubemapInfo = new MemStreamIn();
        msiBinCubemapInfo.WriteInt(this.m_ListCubemaps.Count);
        for (int cmi_i = 0; cmi_i < this.m_ListCubemaps.Count; cmi_i++) {
            SceneImporter.CubeMapInf cmi = this.m_ListCubemaps[cmi_i];
            msiBinCubemapInfo.WriteFloat(cmi.vcPosTaken.x);
            msiBinCubemapInfo.WriteFloat(cmi.vcPosTaken.y);
            msiBinCubemapInfo.WriteFloat(cmi.vcPosTaken.z);
            for (int j = 0; j < 4; j++) {
                Cubemap cm = null;
                switch (j) {
                case 0:
                    cm = cmi.cubeMap;
                    break;
                case 1:
                    cm = cmi.cubeMapBlurLow;
                    break;
                case 2:
                    cm = cmi.cubeMapBlurMid;
                    break;
                case 3:
                    cm = cmi.cubeMapBlurHigh;
                    break;
                }
                for (int i = 0; i < 6; ++i) {
                    Color[] aCol = cm.GetPixels((CubemapFace)i);
                    Texture2D txFace = new Texture2D(cm.width, cm.height,
                        TextureFormat.RGB24, false);
                    txFace.SetPixels(aCol);
                    txFace.Apply();
                    byte[] pngData = txFace.EncodeToPNG();
                    string filename = strCubemapPath + string.Format("cubemap_{0}_{1}_{2}.png",
                            cmi_i, j, i);
                    FileStream fs = System.IO.File.Create(filename);
                    try {
                        fs.Write(pngData, 0, pngData.Length);
                    } finally {
                        if (fs != null) {
                            fs.Dispose();
                        }
                    }
                    UnityEngine.Object.Destroy(txFace);
                }
            }
        }
        BinaryWriter wrBin = new BinaryWriter(System.IO.File.Open(
                    strCubemapPath + "cubemapInfo.bin", FileMode.Create));
        try {
            wrBin.Write(msiBinCubemapInfo.GetBuffer(), 0, (int)msiBinCubemapInfo.Length);
        } finally {
            if (wrBin != null) {
                wrBin.Dispose();
            }
        }
        int iTs1 = System.Environment.TickCount;
        Debug.Log("cubemap dump took: " + (iTs1 - iTs0) + "ms");
    }

    public void ResetColors() {
        this.m_ColGuiMain = this.DEF_COL_GUIMAIN;
        this.m_ColGuiBg = this.DEF_COL_GUIBG;
        this.m_ColGuiOutlFnt = this.DEF_COL_GUIOUTLFNT;
    }

    /// <summary>
    /// Statistics and metadata for the current scene, accumulated across the import steps; Clear
    /// replaces it so the counters start at zero.
    /// </summary>
    public class SceneInf {
        public int iFileVersion;
        public int iFileCreatedWithExporterVersion;
        public int iFileCreatedWithExporterBuildNr;
        public bool bFileCreatedWith64Version;
        public int iPlanarMirrowObjCnt;
        public int iTextureCount;
        /// <summary>
        /// Counts only the lightmap ids that matched a loaded texture.
        /// </summary>
        public int iLightmapCount;
        public int iLightmapSize;
        public float fSceneSurfaceArea;
        public float fLightmapRenderedSurfaceArea;
        public int iLightmapRenderedSamples;
        public int iLightmapRenderedPixelPerMeter;
        public bool bLightmapRenderedAO;
        public TextureFormat LightmapImageFormat;
        /// <summary>
        /// Estimated bytes of the non-lightmap textures plus the cubemaps, both added to this
        /// total.
        /// </summary>
        public int iTextureSize;
        public int iMaterialCount;
        /// <summary>
        /// Scene counts mesh nodes, while Shared counts distinct meshes in the file.
        /// </summary>
        public int iMeshCountScene;
        public int iMeshCountShared;
        public int iMeshPolys;
        public int iMeshSize;
        public int iScenePolys;
        public int iObjectCount;
        public int iCameraCount;
        public int iLightSrcCount;
        /// <summary>
        /// Holds the number of cubemap positions set by SetupCubmaps.
        /// </summary>
        public int iObjectsWithCubeMap;
        public float fDownloadTime;
        public float fOpenTime;
        public float fDecomprTime;
        public uint uiCompressedSize;
        public uint uiUncompressedSize;
        public int iPreviewFiles;
        public bool bIPad2Export;
        public bool bMaterialExport;
        public int iObjectsProblematic;
        public int iObjectsDoubleLm;
        public int iSizeUsedForDoubleLm;
        public string strSceneFile = string.Empty;
        public string strSceneName = string.Empty;
        /// <summary>
        /// Indexed by light type 0–4, matching the types ImportNode accepts.
        /// </summary>
        public int[] aLightTypeCnt = new int[5];
        public Color colAmbientDef = Color.black;
        public string strMetaDataStr = string.Empty;
    }

    /// <summary>
    /// Camera from the file; the pose is stored in ImportRest, and gbj becomes null when a
    /// childless camera node is destroyed.
    /// </summary>
    public class CamNode {
        public float fFovY;
        public bool bMain;
        public GameObject gbj;
        public Vector3 pos = Vector3.zero;
        public Quaternion rot = Quaternion.identity;
    }

    /// <summary>
    /// The three flags come from files of version 1023 and later and stay false for older ones.
    /// </summary>
    public class MeshInf {
        public Mesh mesh;
        public float fArea;
        public bool bIsProblematic;
        public bool bIsModByBlender;
        public bool bUseStaticUvs;
    }

    /// <summary>
    /// bUsesAlpha comes from the texture's alpha flag and decides whether materials using it get
    /// the alpha shader.
    /// </summary>
    public class TxInf {
        public Texture2D tx;
        public bool bUsesAlpha;
    }

    /// <summary>
    /// Logo placement read in ImportHeader; an iTxId of −1 means no texture, and ImportRest fills
    /// tx from the texture table.
    /// </summary>
    public class LogoData {
        public Texture2D tx;
        public EnAnchor eAnchor;
        public float fTransparency;
        public float fOffsetX;
        public float fOffsetY;
        public float fScale = 1f;
        public int iTxId = -1;

        public enum EnAnchor {

            TOPLEFT = 0,

            BOTTOMLEFT = 1,

            TOPRIGHT = 2,

            BOTTOMRIGHT = 3,

            CENTER = 4,

            CUSTOM = 5,
        }
    }

    /// <summary>
    /// Lightmap data for one mesh node; an id of −1 means none, and the BS fields describe the
    /// optional back-side lightmap.
    /// </summary>
    public class LightMapObj {
        public GameObject gbj;
        public Material MatBackup;
        public int iLmId = -1;
        public Vector2 vcUv2Scale = Vector2.zero;
        public Vector2 vcUv2Offset = Vector2.zero;
        public Vector3 vcMapValueScale = Vector3.one;
        public int iLmIdBS = -1;
        public Vector2 vcUv2ScaleBS = Vector2.zero;
        public Vector2 vcUv2OffsetBS = Vector2.zero;
        public Vector3 vcMapValueScaleBS = Vector3.one;
    }

    /// <summary>
    /// One capture position with its four cubemaps, the buffers for threaded blur and the objects
    /// that use it.
    /// </summary>
    public class CubeMapInf {
        public Cubemap cubeMap;
        public Cubemap cubeMapBlurLow;
        public Cubemap cubeMapBlurMid;
        public Cubemap cubeMapBlurHigh;
        public List<Color[]> asyBlurColorData;
        public int asyBlurSrcWidth;
        public int asyBlurSrcHeight;
        public Vector3 vcPosTaken = Vector3.zero;
        public List<GameObject> gbjs = new List<GameObject>();
    }

    /// <summary>
    /// Overall load state; ERR is set together with m_eError, and LOADED stops Update from
    /// stepping.
    /// </summary>
    public enum EnStatus {

        NONE = 0,

        DOWNLOAD = 1,

        DECOMPRESSING = 2,

        OPEN = 3,

        LOADED = 4,

        ERR = 5,
    }

    public enum EnError {

        NONE = 0,

        UNKNOWN = 1,

        FILE_NOT_FOUND = 2,

        DOWNLOAD_FAILED = 3,

        INVALID_FILE = 4,

        CORRUPT_FILE = 5,

        NONCOMPATIBLE_VERSION = 6,

        DECOMPRESSION_FAILED = 7,
    }

    public enum EnFxTransition {

        NONE = 0,

        CLOTH_TURNOVER = 1,

        ZOOM = 2,

        FADE = 3,
    }

    /// <summary>
    /// Bit values within a node's flag int; ImportNode reads the shadow and double-sided bits.
    /// </summary>
    private enum EnNodeFlag {

        FL_ACTIVE = 1,

        FL_EXPORT = 2,

        FL_GENERATE_NOLIGHTMAP = 4,

        FL_CAST_SHADOWS = 8,

        FL_RECEIVE_SHADOWS = 16,

        FL_BLENDERONLY = 32,

        FL_GENERATE_DOUBLESIDED_LIGHTMAPS = 64,

        FL_THISIS_DOUBLESIDED_COMPLEMENT_LM = 128,
    }

    /// <summary>
    /// NextStep advances by adding one, so this order is the import order; __MAX sizes the progress
    /// array, and adding a value shifts every later step.
    /// </summary>
    public enum EnStep {

        NONE = 0,

        DOWNLOAD = 1,

        DECOMPRESS = 2,

        HEADER = 3,

        TEXTURES = 4,

        TEXTURES_ADD = 5,

        MATERIALS = 6,

        MESHES = 7,

        NODES = 8,

        REST = 9,

        DONE = 10,

        LAUNCH = 11,

        __MAX = 12,
    }

    /// <summary>
    /// Byte read from each node record; only TAG_HAS_PLANAR_MESH changes how the node is built.
    /// </summary>
    private enum EnTag {

        TAG_NONE = 0,

        TAG_HAS_PLANAR_MESH = 1,

        TAG_HAS_MESH_MERGED = 2,
    }
}
