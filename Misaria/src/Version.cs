using System;
using UnityEngine;

public class Version : MonoBehaviour
{
    private static string VERSION = "1.2.4.3";
    private static int BUNDLE_ID = 1;

    public static string VersionStr
    {
        get
        {
            // Android builds show the bundle id; other platforms show the process bitness instead.
            if (Misaria.MobileHelper.IsAndroid == true)
            {
                return VERSION + "-" + BUNDLE_ID + (App.DEV_BUILD ? "dev" : string.Empty);
            }
            else
            {
                return string.Format("{0}{1} ({2}bit)", VERSION, (App.DEV_BUILD ? "dev" : string.Empty), Is64Bit() ? "64" : "32");
            }
        }
    }

    public static string VersionStrPure
    {
        get
        {
            return VERSION;
        }
    }

    public static int VersionInt
    {
        get
        {
            // A hash of the display string, so it changes with build flags and bitness, and is not
            // guaranteed stable across runtimes.
            return VersionStr.GetHashCode();
        }
    }

    void Start ()
    {        
        Debug.Log (string.Format ("-- AppVersion: {0}", VersionStr));
    }

    /// <summary>
    /// Checks if this process is x64 or not.
    /// </summary>
    /// <returns><c>true</c>, if 64 bit was used, <c>false</c> otherwise.</returns>
    private static bool Is64Bit()
    {
        //Check the size of an IntPtr and return true if it's 64bit	
        //(4 bytes * 8 bits = 32 bits and 8 bytes * 8 bits =
        //64 bits).	
        if (IntPtr.Size == 8)
            return true;
        else
            return false;	
    }
}
