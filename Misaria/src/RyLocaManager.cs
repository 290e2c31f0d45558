/*
 * Holds the active language's key-to-text table and its culture, loaded from an XML file either
 * through a FileDownloader on the App object or read directly when there is no App instance. Raw
 * bytes pass through an optional filter, are parsed by LocaLoader, and SetupLocalisation installs
 * the chosen language, raises OnLocaLoaded and calls SetLocaText on every GUI element by
 * reflection. A pending flag lets only one load run at a time; a language change asked for during
 * a load is queued and applied later from Update. Lookups that miss return the key wrapped in
 * angle brackets.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
public class RyLocaManager : MonoSingleton<RyLocaManager>
{
    /// <summary>
    /// Starts as de-DE and is replaced by the loaded language's culture in SetupLocalisation.
    /// </summary>
    [SerializeField] private System.Globalization.CultureInfo m_cultureInfo = new CultureInfo("de-DE");
    [SerializeField] private System.Globalization.NumberStyles m_NumberStyle = NumberStyles.AllowDecimalPoint;

    public delegate void LocaLoadedHandler();
    /// <summary>
    /// Receives the raw file bytes and returns the bytes that are then parsed.
    /// </summary>
    public delegate byte[] DlgDataFilter (byte[] data);
    public event LocaLoadedHandler OnLocaLoaded;
    public DlgDataFilter dgDataFilter;

    public CultureInfo Culture { get { return m_cultureInfo; } }
    public NumberStyles NumberStyle { get { return m_NumberStyle; } }

    public bool CacheAllLanguages { get { return m_bCacheAllLanguages; } }

    public string CountryCode { get { return m_CountryCode; } }
    /// <summary>
    /// Builds a new array on every access.
    /// </summary>
    public string[] LocaKeys { get { return m_TextLibrary.Keys.ToArray(); } }
    public bool IsLoaded { get { return m_bLoaded; } }
    public bool LoadFailed { get { return m_bLoadFailed; } }
    public int ID { get { return m_ID; } set { m_ID = value; } }

    private bool m_bCacheAllLanguages = false;
    private string m_CountryCode = "de-DE";
    /// <summary>
    /// A language queued while a load is pending; empty means nothing is queued.
    /// </summary>
    private string m_CountryCodeToLoad = string.Empty;
    /// <summary>
    /// Replaced wholesale by the selected language's table on each successful setup.
    /// </summary>
    public Dictionary<string, string> m_TextLibrary = new Dictionary<string, string>();
    LocaLoader m_loader = new LocaLoader();
    string m_strLocaFile = string.Empty;
    bool m_bLoaded = false;
    bool m_bPending = false;
    bool m_bInit = false;
    bool m_bLoadFailed = false;
    int m_ID = 0;


    public RyLocaManager()
    {
    }

	protected override void AwakeSingleton()
	{
		// Only in the editor outside play mode; in play mode nothing here initializes or loads.
		if (Application.isEditor && !Application.isPlaying)
		{
			Debug.Log("init locaManager from awake...");
			this.Init();
			this.LoadFromFile(App.FormURI("loca.xml", App.EnLocation.STREAMINGASSETS), false);
		}
	}

    public void Init()
    {
        Debug.Log("LocaManager - Init -");
        m_bInit = true;
    }

    public void LoadFromFile(string strFile, bool bCacheAllLanguages)
    {
        m_strLocaFile = strFile;
        // Stored before the guards below, so even a rejected call changes the file and the caching
        // mode.
        m_bCacheAllLanguages = bCacheAllLanguages;

        if (m_CountryCode == string.Empty)
        {
            Debug.LogWarning("error loading loca... no default language selected!");
            return;
        }

        if (m_bPending)
        {
            Debug.LogWarning("loca load process is still pending!");
            return;
        }

        // m_bPending is cleared in SetupLocalisation, or in OnLocaFileAcquired when the file cannot
        // be read, so a failed load lets a later load or language change run.
        m_bPending = true;
        m_bLoaded = false;
        this.LoadLoca();
    }

    void SetupLocalisation()
    {
        Debug.Log("SetupLocalisation.. load " + CountryCode);
        LocaLoader.Language lang = m_loader.GetLanguage(CountryCode);
        if (lang == null)
        {
            Debug.LogWarning("missing language " + CountryCode);
            m_bPending = false;
            return;
        }

        m_TextLibrary = lang.lib;
        m_cultureInfo = lang.culture;

        // Without caching, other languages are dropped, so a later language change has to reload
        // the file.
        if (!m_bCacheAllLanguages)
        {
            m_loader.Clear();
        }

        m_bLoaded = true;
        m_bPending = false;

        if (OnLocaLoaded != null)
        {
            OnLocaLoaded();
        }

        // GetMethod finds a public method named SetLocaText; it is invoked with no arguments, so
        // it must take no parameters.
        foreach (RyGUIelement entry in MonoSingleton<RyGUImanager>.Instance.Elements)
            {
                System.Reflection.MethodInfo setLocaTextInfo = entry.GetType().GetMethod("SetLocaText");
                if (setLocaTextInfo != null)
                {
                    setLocaTextInfo.Invoke(entry, null);
                }
            }

        }

    private void LoadLoca()
    {
        Debug.Log("LoadLoca from: " + m_strLocaFile);
        m_bLoadFailed = false;

        // With no App instance the file is read synchronously and parsing completes before
        // LoadLoca returns.
        if (App.Instance == null)
        {
            OnLocaFileAcquired(FileHelper.ReadFileData(m_strLocaFile), null, null);
            return;
        }

        // Otherwise the download is asynchronous and OnLocaFileAcquired runs when the downloader
        // reports its state.
        FileDownloader loader = App.Instance.gameObject.AddComponent<FileDownloader>();
        loader.StateChanged += OnLocaFileAcquired;
        loader.AutoDestroy = true;
        loader.LoadFile(m_strLocaFile);
    }

    public void OnLocaFileAcquired(byte[] bytes, WWW www, FileDownloader loader)
    {
        // A null payload stops here before SetupLocalisation, so the pending flag is cleared here.
        if (bytes == null)
        {
            Debug.LogError("failed to acquire loca file!!");
            m_bLoadFailed = true;
            m_bPending = false;
            return;
        }

        if (dgDataFilter != null)
        {
            bytes = dgDataFilter(bytes);
        }

        MemoryStream assetStream = new MemoryStream(bytes);
        LoadXmlFromStream(assetStream);
    }

    void LoadXmlFromStream(MemoryStream assetStream)
    {
        RyXmlDocument doc = RyXmlDocument.Load(assetStream);

        // With caching on, an empty selector is passed instead of the current country code.
        if (doc == null || !m_loader.Load(doc, m_bCacheAllLanguages ? string.Empty : CountryCode))
        {
            Debug.LogWarning("failed to parse loca.xml! err:"+m_loader.Err);
            m_bLoadFailed = true;
        }

        // Runs even after a parse failure; with no matching language it returns early, ending the
        // pending load without loading.
        SetupLocalisation();
    }

    public string GetLocaText(string locaKey, bool bLogErr=true)
	{
		// An empty key returns empty text without logging; a null key makes ContainsKey throw
		// ArgumentNullException.
		if (locaKey == string.Empty)
		{
			return string.Empty;
		}

        if (m_TextLibrary.ContainsKey(locaKey))
        {
            return m_TextLibrary[locaKey];
        }

        if (bLogErr)
        {
            Debug.LogWarning("failed to resolve loca-id: " + locaKey);
            if (App.Instance != null)
        {
            Debug.Log("failed to resolve loca-id: " + locaKey);
          }
        }
        // A miss returns the key in angle brackets, e.g. "btn_ok" becomes "<btn_ok>".
        return "<" + locaKey + ">";
	}

    public string GetLocaText(string locaKey, GameObject gObj)
    {
        if (locaKey == string.Empty)
        {
            return string.Empty;
        }

        if (m_TextLibrary.ContainsKey(locaKey))
        {
            return m_TextLibrary[locaKey];
        }

        // gObj is dereferenced on a miss, so it must be non-null then.
        Debug.LogWarning("failed to resolve loca-id: " + locaKey + " for: " + gObj.name);
        return "<"+locaKey+">";
    }

    public string GetLocaKey (string locaText, bool bLogErr=true)
    {
        // Reverse lookup scans every value; if several keys share a text, the first in dictionary
        // enumeration order wins.
        if (m_TextLibrary.ContainsValue(locaText))
        {
            return (m_TextLibrary.FirstOrDefault(x => x.Value == locaText)).Key;
        }

        if (bLogErr)
        {
            Debug.Log("failed to resolve loca-key for: " + locaText);
        }

        return string.Empty;
    }

    void Update()
    {
        // Runs a queued change only once no load is pending and the code differs from the current
        // one.
        if (m_CountryCodeToLoad != string.Empty && (m_CountryCodeToLoad != m_CountryCode) && !m_bPending)
        {
            string country = m_CountryCodeToLoad;
            // Cleared before applying so the queued request is used once.
            m_CountryCodeToLoad = string.Empty;
            this.ChangeCountryCode(country, true);
        }

    }

    public void EditorReloadAll()
    {
        Debug.LogWarning("Reload Loca");
        // Always reloads with language caching off.
        LoadFromFile(m_strLocaFile, false);
    }

    public void ChangeCountryCode(string strCode, bool bApply = false)
    {
        // Without bApply only the code is stored; it takes effect on the next load.
        if (bApply)
        {
            ApplyCountry(strCode);
        }
        else
        {
            m_CountryCode = strCode;
        }
    }

    void ApplyCountry(string strCountryCode)
    {
        if (strCountryCode == "auto")
        {
            strCountryCode = Helper.LanguageToCultureCode(Application.systemLanguage);
            Debug.Log("ApplyCountry: system language: " + strCountryCode);

            // With all languages cached, an unknown system language keeps the current one; without
            // caching, there is no such check and the unknown code is used.
            if (m_bLoaded && m_bCacheAllLanguages)
            {
                LocaLoader.Language lang = m_loader.GetLanguage(strCountryCode);
                if (lang == null)
                {
                    Debug.Log("query system language. translation for " + strCountryCode + " not found! use " + m_CountryCode + " instead.");
                    return;
                }
            }
        }


        if (m_CountryCode == strCountryCode)
        {
            return;
        }

        if (m_bPending)
        {
            Debug.LogWarning("changing language: loca load process is still pending!");
            // Queued for Update to apply once the pending load finishes.
            m_CountryCodeToLoad = strCountryCode;
            return;
        }

        Debug.Log("countrycode has changed to " + strCountryCode);
        m_CountryCode = strCountryCode;
        // Before Init or before any file has been set, only the code is stored and nothing
        // reloads.
        if (m_bInit && m_strLocaFile != string.Empty)
        {
            // With every language cached, switching needs no file access.
            if (m_bCacheAllLanguages && m_bLoaded)
            {
                SetupLocalisation();
                return;
            }
            else
            {
                // Reloading with false turns caching off for later changes.
                LoadFromFile(m_strLocaFile, false);
            }

        }
    }

}
