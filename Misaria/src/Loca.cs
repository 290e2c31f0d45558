/// <summary>
/// Looks up localized text for an Id by building the key "TXID_" plus the enum member's name and
/// asking the RyLocaManager singleton for it.
/// </summary>
public class Loca
{
    /// <summary>
    /// Members are numbered by position, and GetStr with iSub counts on that order, so inserting a
    /// member shifts every later value.
    /// </summary>
    public enum Id
    {
        MSG_ERR_FILE_NOT_FOUND = 0,
        MSG_ERR_DOWNLOAD_FAILED,
        MSG_ERR_INVALID_FILE,
        MSG_ERR_CORRUPT_FILE,
        MSG_ERR_NONCOMPATIBLE_VERSION, //4
        MSG_ERR_DECOMPRESSION_FAILED,
        MSG_ERR_DEFAULT,
        MSG_NO_PLAY_FILE_SET,
        MSG_DOWNLOADING_PROGR, //8
        MSG_UNPACKING_PROGR,
        MSG_SCENE_CREATION,
        MSG_SCENE_LOADED,
        MSG_UNKNOWN_STATE,
        GUI_OPT_GRAPHIC_QUAL, //13
        GUI_OPT_GRAPHIC_SETTINGS,
        GUI_OPT_GRAPHIC_FULLSCREEN,
        GUI_OPT_GRAPHIC_WINDOWED,
        GUI_DESC_CONTROL,
        INFO_CREATION_STEP_NONE, //18
        INFO_CREATION_STEP_DOWNLOAD,
        INFO_CREATION_STEP_DECOMPRESS,
        INFO_CREATION_STEP_HEADER,
        INFO_CREATION_STEP_TEXTURES,
        INFO_CREATION_STEP_MATERIALS, //23
        INFO_CREATION_STEP_MESHES,
        INFO_CREATION_STEP_NODES,
        INFO_CREATION_STEP_REST,
        INFO_CREATION_STEP_DONE,
        INFO_CREATION_STEP_LAUNCH, //28
        MSG_LOW_PERFORMANCE_AUTOCHANGE,
        GUI_OPT_GRAPHIC_LBL_RES,
        GUI_VR_ACTIVATE,
        GUI_VR_DEACTIVATE,
        GUI_TO_STARTPOS, //33
        GUI_TO_CAMSENSIBILITY,
        GUI_CAM_SETTINGS,
        GUI_PER_PEDES,
        GUI_OBJECT_COLLISIONS
    }

    /**
    *    Bruute force - no locacode _SUBx support with ryloca
    */
    public static string GetStr(Id id)
    {
        string strId = "TXID_" + id.ToString();
        string ret = MonoSingleton<RyLocaManager>.Instance.GetLocaText(strId, false);
        return ret;
    }

    public static string GetStr(Id id, int iSub)
    {
        // Steps iSub members forward from id: INFO_CREATION_STEP_NONE (18) plus 2 gives key
        // TXID_INFO_CREATION_STEP_DECOMPRESS. If the sum is not a defined member, ToString gives
        // the bare number, so the key becomes something like TXID_99.
        string strId = "TXID_" + ((Id)((int)id + iSub)).ToString();
        string ret = MonoSingleton<RyLocaManager>.Instance.GetLocaText(strId, false);
        return ret;
    }
}
