/*
 * Reads and writes values on RyXmlNode trees. Getters find a child node or attribute by name,
 * write the result through a ref parameter and return a success flag, and adders build attributes
 * on the underlying System.Xml objects through Impl. Vectors and quaternions use one attribute per
 * component, with suffixes _x, _y, _z and _w, and floats use the invariant culture in both
 * directions so files read back alike on any locale. The bNeeded flag decides whether a missing or
 * unparsable value logs and returns false, or is quietly accepted as success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class RyXml
{
    public static bool XmlGetText(RyXmlNode node, string strTextNodeName, bool bNeeded, ref string rStr)
    {
        rStr = string.Empty;
        // Passing bNeeded as the log flag keeps FindNode silent when the node is optional.
        RyXmlNode textnode = FindNode(node.Childs, strTextNodeName, bNeeded);
        if (textnode == null) {
            if (bNeeded) {
                Debug.Log(string.Format("textnode '{0}' not found below {1}!", strTextNodeName, node.Name));
            }
            return !bNeeded;
        }
        rStr = textnode.InnerText;
        return true;
    }

    /// <summary>
    /// Exact, case-sensitive match; with repeated names the first one wins, and null means no
    /// match.
    /// </summary>
    public static RyXmlNode FindNode(List<RyXmlNode> list, string strName, bool bLog = true)
    {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].Name != strName) {
                continue;
            }
            return list[i];
        }
        if (bLog) {
            Debug.Log(string.Format("node '{0}' not found!", strName));
        }
        return null;
    }

    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref string rStr)
    {
        // Clearing first means an absent attribute yields an empty string, not the caller's old
        // value.
        rStr = string.Empty;
        RyXmlAttribute attr = node.Attribute(strAttr);
        if (attr == null) {
            if (bNeeded) {
                Debug.Log(string.Format("attribute '{0}' not found in {1}!", strAttr, node.Name));
            }
            return !bNeeded;
        }
        rStr = attr.Value;
        return true;
    }

    /// <summary>
    /// Components are read into locals, so a required component that fails leaves rVec3 unchanged;
    /// with bNeeded false a missing component stays 0, e.g. pos_x="1", pos_z="3" and no pos_y give
    /// (1, 0, 3).
    /// </summary>
    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref Vector3 rVec3)
    {
        float fx = 0f, fy = 0f, fz = 0f;
        if (!XmlGetAttr(node, strAttr+"_x", bNeeded, ref fx)) {
            return false;
        }
        if (!XmlGetAttr(node, strAttr+"_y", bNeeded, ref fy)) {
            return false;
        }
        if (!XmlGetAttr(node, strAttr+"_z", bNeeded, ref fz)) {
            return false;
        }
        rVec3.x = fx;
        rVec3.y = fy;
        rVec3.z = fz;
        return true;
    }

    /// <summary>
    /// Same as the vector reader; an optional quaternion with no attributes at all comes out as (0,
    /// 0, 0, 0), with w at 0 too.
    /// </summary>
    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref Quaternion rQuat)
    {
        float fx = 0f, fy = 0f, fz = 0f, fw = 0f;
        if (!XmlGetAttr(node, strAttr+"_x", bNeeded, ref fx)) {
            return false;
        }
        if (!XmlGetAttr(node, strAttr+"_y", bNeeded, ref fy)) {
            return false;
        }
        if (!XmlGetAttr(node, strAttr+"_z", bNeeded, ref fz)) {
            return false;
        }
        if (!XmlGetAttr(node, strAttr+"_w", bNeeded, ref fw)) {
            return false;
        }
        rQuat.x = fx;
        rQuat.y = fy;
        rQuat.z = fz;
        rQuat.w = fw;
        return true;
    }

    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref bool rBool)
    {
        string str = string.Empty;
        if (!XmlGetAttr(node, strAttr, bNeeded, ref str)) {
            return false;
        }
        // "True", "TRUE" or "1" give true; any other text, such as "yes" or "0", gives false, so
        // content never makes this fail.
        rBool = (str.ToLower() == "true" || str == "1") ? true : false;
        return true;
    }

    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref int rInt)
    {
        string str = string.Empty;
        if (!XmlGetAttr(node, strAttr, bNeeded, ref str)) {
            return false;
        }
        try {
            rInt = int.Parse(str);
        } catch {
            // An optional value that does not parse returns true and leaves rInt as it was.
            if (bNeeded) {
                Debug.Log(string.Format("error reading attribute '{0}'!", strAttr));
            }
            return !bNeeded;
        }
        return true;
    }

    public static bool XmlGetAttr(RyXmlNode node, string strAttr, bool bNeeded, ref float rFloat)
    {
        string str = string.Empty;
        if (!XmlGetAttr(node, strAttr, bNeeded, ref str)) {
            return false;
        }
        try {
            // Invariant culture means "1.5" parses on every locale, while "1,5" fails and goes to
            // the catch.
            rFloat = float.Parse(str, CultureInfo.InvariantCulture);
        } catch {
            if (bNeeded) {
                Debug.Log(string.Format("error reading attribute '{0}'!", strAttr));
            }
            return !bNeeded;
        }
        return true;
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, string value)
    {
        XmlNode attr = doc.Impl.CreateAttribute(strAttr);
        attr.Value = value;
        // SetNamedItem replaces an attribute of the same name, so writing twice overwrites instead
        // of duplicating.
        node.Impl.Attributes.SetNamedItem(attr);
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, bool b)
    {
        // Lowercase "true" and "false" are both understood by the bool reader.
        XmlAddAttr(doc, node, strAttr, (b) ? "true" : "false");
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, Vector3 vc)
    {
        // Suffixes match the vector reader, so the value round-trips.
        XmlAddAttr(doc, node, strAttr+"_x", vc.x);
        XmlAddAttr(doc, node, strAttr+"_y", vc.y);
        XmlAddAttr(doc, node, strAttr+"_z", vc.z);
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, Quaternion q)
    {
        XmlAddAttr(doc, node, strAttr+"_x", q.x);
        XmlAddAttr(doc, node, strAttr+"_y", q.y);
        XmlAddAttr(doc, node, strAttr+"_z", q.z);
        XmlAddAttr(doc, node, strAttr+"_w", q.w);
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, float f)
    {
        // Invariant culture matches the float reader, keeping a dot as the decimal separator.
        XmlAddAttr(doc, node, strAttr, string.Format(CultureInfo.InvariantCulture, "{0}", f));
    }

    public static void XmlAddAttr(RyXmlDocument doc, RyXmlNode node, string strAttr, int value)
    {
        XmlAddAttr(doc, node, strAttr, string.Format("{0}", value));
    }

    public static void XmlAddText(RyXmlDocument doc, RyXmlNode node, string strName, string txt)
    {
        RyXmlNode txtNode = doc.AddNode(node, strName);
        // XmlGetText reads this back through InnerText of the child named strName.
        txtNode.InnerText = txt;
    }
}
