/*
 * Keeps the GUI scale factor and moves it between this object, an XML form and the RyGUImanager
 * singleton. ReadAppUserSettings parses a string and pushes the scale into the manager. Reset
 * copies the manager's initial scale here, then calls Save and Load.
 */
using System;
using UnityEngine;

public class AppUserSettings
{
	private const string XML_ROOT_NODE = "root";
	private const string XML_NODE_VERSION = "version";
	private const string XML_NODE_VERSION_CURRENT = "1000";

	/// <summary>
	/// Written as the guiScaleFactor attribute, and handed to SetGUIscaleFactor after a read.
	/// </summary>
	public float GUISCALE_FACTOR = 1.0f;

	public AppUserSettings()
	{
	}

	public void Save()
	{
		SaveAppUserSettings();
	}

	public void Load()
	{
		LoadAppUserSettings();
	}

	public void Reset()
	{
		Debug.Log( "AppUserSettings.Reset" );

		SetToDefault();
	}

	// hard written inits if user settings cant be loaded
	void SetToDefault()
	{
		// store gui scale factor for Xml exchange
		MonoSingleton<RyGUImanager>.Instance.SetInitialGUIScale();
		GUISCALE_FACTOR = MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor;

		Save();
		// and read this back (to ensure code path)
		Load();
	}

	bool LoadAppUserSettings()
	{
		return true;	// loading of user settings is disabled
	}

	bool SaveAppUserSettings()
	{
		Debug.Log( "AppUserSettings.SaveAppUserSettings" );

		RyXmlDocument xmlDoc = new RyXmlDocument();

		// add root node and settings node
		RyXmlNode root = xmlDoc.AddNode(null, XML_ROOT_NODE);
		// The version attribute goes on the root and the settings go on this child, which matches
		// how ReadAppUserSettings checks the root name and then finds the child by name.
		RyXmlNode childXmlNode = root.CreateChild(xmlDoc, "AppUserSettings");

		// add version info
		RyXml.XmlAddAttr(xmlDoc, root, XML_NODE_VERSION, XML_NODE_VERSION_CURRENT);

		// store settings
		RyXml.XmlAddAttr(xmlDoc, childXmlNode, "guiScaleFactor", GUISCALE_FACTOR);

		return true;
	}

	public bool ReadAppUserSettings( string strXml )
	{
		Debug.Log("AppUserSettings.ReadAppUserSettings");

		// Only an empty string falls back to defaults. A wrong root, a missing node or a parse
		// exception returns false before any value here is changed.
		if (strXml == string.Empty)
		{
			Debug.Log("--- no AppUserSettings available.");
			SetToDefault();
			return false;
		}

		try
		{
			RyXmlDocument xmlDoc = RyXmlDocument.LoadFromString(strXml);

			RyXmlNode rootNode = xmlDoc.Root;
			if (rootNode == null || rootNode.Name != XML_ROOT_NODE)
			{
				return false;
			}

			RyXmlNode nodeAppUserSettings = RyXml.FindNode(rootNode.Childs, "AppUserSettings", true);
			if (nodeAppUserSettings == null)
			{
				return false;
			}

			// Reset before the lookup, so 1.0 is the value held when XmlGetAttr runs rather than a
			// leftover from an earlier read.
			GUISCALE_FACTOR = 1.0f;


			// user settings

			RyXml.XmlGetAttr(nodeAppUserSettings, "guiScaleFactor", false, ref GUISCALE_FACTOR);
			MonoSingleton<RyGUImanager>.Instance.SetGUIscaleFactor(GUISCALE_FACTOR);

		}
		catch (Exception exc)
		{
			Debug.Log("error ReadAppUserSettings: " + exc.Message);
			Debug.Log(exc.ToString());

			return false;
		}
		Debug.Log("...loaded successfully!");
		return true;
	}
}
