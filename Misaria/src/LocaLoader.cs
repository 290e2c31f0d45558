/*
 * Reads a localisation XML document into one Language per Language node, each with a culture from
 * its code attribute and an id-to-text dictionary. Load walks the Language nodes, LoadLanguage
 * checks each one and fills its entries through LoadLocaEntry, and every failure goes through
 * Error. A load therefore yields all requested languages or none. A non-empty filter code keeps
 * only the matching language, and GetLanguage later finds a language by culture name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class LocaLoader
{
    private string m_Err = string.Empty; // error string
    private List<Language> m_Languages = new List<Language>();

    public string Err { get { return m_Err; } }
    public List<Language> Languages { get { return m_Languages; } }

    /// <summary>
    /// Returns false so callers can write return Error(...). Clearing the list drops languages
    /// already added before the failure.
    /// </summary>
    private bool Error(string strErr)
    {
        m_Err = strErr;
        m_Languages.Clear();
        return false;
    }

    public void Clear()
    {
        m_Err = string.Empty;
        m_Languages.Clear();
    }

    public bool Load(RyXmlDocument xmlDoc, string strLoadThisLanguageOnly)
    {
        m_Err = string.Empty;
        m_Languages.Clear();
        RyXmlNode rootNode = xmlDoc.Root;
        if (rootNode == null || rootNode.Name != "Loca")
        {
            return Error("root node 'Loca' not found!");
        }

        List<RyXmlNode> lstLanguages = rootNode.Childs;
        // Children that exist but are not named Language pass this check; with no filter the load
        // then returns true with an empty list.
        if (lstLanguages.Count == 0)
        {
            return Error("no languages found!");
        }

        for (int i = 0; i < lstLanguages.Count; ++i)
        {
            if (lstLanguages[i].Name != "Language")
                continue;

            if (!LoadLanguage(lstLanguages[i], strLoadThisLanguageOnly))
                return false;
        }

        // Example: with filter 'de' and a file holding 'en' and 'fr', both are checked and
        // skipped, the list stays empty and this error is returned.
        if (strLoadThisLanguageOnly != string.Empty
            && m_Languages.Count == 0)
            return Error(string.Format("language '{0}' not found!", strLoadThisLanguageOnly));

        return true;
    }

    private bool LoadLanguage(RyXmlNode node, string strLoadThisLanguageOnly)
    {
        string strCode = string.Empty;
        if (!RyXml.XmlGetAttr(node, "code", true, ref strCode))
        {
            return Error("missing 'code' attribute in language");
        }

        Debug.Log("read language:" + strCode);
        Language lang = new Language();
        // A code that is not a known culture fails the load like any other malformed input.
        try
        {
            // CultureInfo normalises the name, so a code 'en-us' in the file becomes culture.Name
            // 'en-US', the form GetLanguage compares against.
            lang.culture = new CultureInfo(strCode); // using the code in file!
        }
        catch (System.ArgumentException)
        {
            return Error(string.Format("unknown language code '{0}'", strCode));
        }

        // find entries
        List<RyXmlNode> lstChilds = node.Childs;
        // Entries must be the first child; any other node ahead of it fails the load.
        if (lstChilds.Count == 0
            || lstChilds[0].Name != "Entries")
        {
            return Error("missing 'entries' node");
        }

        // The filter test comes after the code and Entries checks, so a language that will be
        // skipped still fails the whole load if it is malformed. The filter is compared with the
        // raw code, not the normalised culture name.
        if (strLoadThisLanguageOnly != string.Empty
            && strLoadThisLanguageOnly != strCode)
            return true;    // skip 'Load This Language' ONLY

        // load loca entries
        RyXmlNode entriesNode = lstChilds[0];
        List<RyXmlNode> entries = entriesNode.Childs;
        for (int j = 0; j < entries.Count; ++j)
        {
            if (entries[j].Name != "LocaEntry")
                continue;

            if (!LoadLocaEntry(entries[j], lang))
                return false;
        }

        Debug.Log("loaded " + lang.lib.Count + " loca ids");

        m_Languages.Add(lang);
        return true;
    }

    private bool LoadLocaEntry(RyXmlNode node, Language lang)
    {
        string strId = string.Empty;
        if (!RyXml.XmlGetAttr(node, "id", true, ref strId) || strId == string.Empty)
        {
            return Error("missing 'id' attribute in LocaEntry");
        }

        // Ids must be unique only within one language, since each Language has its own dictionary.
        if (lang.lib.ContainsKey(strId))
        {
            return Error(string.Format("loca id '{0}' is defined twice!", strId));
        }

        // get the text node and its inner text
        RyXmlNode textNode = null;
        List<RyXmlNode> lstChilds = node.Childs;
        // Only the first Text child is used; any later Text children of the entry are ignored.
        for (int i = 0; i < lstChilds.Count; ++i)
        {
            if (lstChilds[i].Name == "Text")
            {
                textNode = lstChilds[i];
                break;
            }
        }

        if (textNode == null)
        {
            return Error(string.Format("no text section found for id '{0}'", strId));
        }

        string strLocaText = textNode.InnerText;

        lang.lib.Add(strId, strLocaText);

        return true;
    }

    /// <summary>
    /// Linear search with an exact match on culture.Name; returns null when nothing matches.
    /// </summary>
    public Language GetLanguage(string strCode)
    {
        for (int i = 0; i < m_Languages.Count; ++i)
        {
            if (m_Languages[i].culture.Name == strCode)
                return m_Languages[i];
        }
        return null;
    }

    public class Language
    {
        public CultureInfo culture = null;
        public Dictionary<string, string> lib = new Dictionary<string,string>();
    }
}
