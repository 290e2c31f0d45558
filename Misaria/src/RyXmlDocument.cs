using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Thin wrapper over System.Xml: a document, its element nodes and their attributes. The wrapped
/// System.Xml objects are open through Impl for what the wrapper does not cover.
/// </summary>
public class RyXmlDocument
{
	private XmlDocument		m_Doc;

	public RyXmlDocument()
	{
		m_Doc = new XmlDocument();
	}

	/// <summary>
	/// Parses the whole stream; null when the text is not well-formed XML (an empty stream
	/// included).
	/// </summary>
	public static RyXmlDocument Load(Stream stream)
	{
		RyXmlDocument doc = new RyXmlDocument();
		try {
			doc.m_Doc.Load(stream);
		} catch (XmlException) {
			return null;
		}
		return doc;
	}

	/// <summary>
	/// Same as Load, from a string holding the XML text.
	/// </summary>
	public static RyXmlDocument LoadFromString(string strXml)
	{
		RyXmlDocument doc = new RyXmlDocument();
		try {
			doc.m_Doc.LoadXml(strXml);
		} catch (XmlException) {
			return null;
		}
		return doc;
	}

	public XmlDocument Impl
	{
		get { return m_Doc; }
	}

	/// <summary>
	/// The document element, or null while the document has none.
	/// </summary>
	public RyXmlNode Root
	{
		get { return (m_Doc.DocumentElement != null) ? new RyXmlNode(m_Doc.DocumentElement) : null; }
	}

	/// <summary>
	/// Appends a new element below parent; with parent null it becomes the document element
	/// (System.Xml refuses a second one).
	/// </summary>
	public RyXmlNode AddNode(RyXmlNode parent, string strName)
	{
		XmlElement elem = m_Doc.CreateElement(strName);
		if (parent != null) {
			parent.Impl.AppendChild(elem);
		} else {
			m_Doc.AppendChild(elem);
		}
		return new RyXmlNode(elem);
	}

	/// <summary>
	/// Saves the document to a file (UTF-8, indented), replacing an existing one.
	/// </summary>
	public void Write(string strPath)
	{
		m_Doc.Save(strPath);
	}
}

public class RyXmlNode
{
	private XmlNode		m_Node;

	public RyXmlNode(XmlNode node)
	{
		m_Node = node;
	}

	public XmlNode Impl
	{
		get { return m_Node; }
	}

	public string Name
	{
		get { return m_Node.Name; }
	}

	/// <summary>
	/// The element children in document order; text, comments and other nodes are left out. A new
	/// list is built on each call, so it always shows the current children.
	/// </summary>
	public List<RyXmlNode> Childs
	{
		get {
			List<RyXmlNode> lst = new List<RyXmlNode>();
			foreach (XmlNode child in m_Node.ChildNodes) {
				if (child.NodeType == XmlNodeType.Element) {
					lst.Add(new RyXmlNode(child));
				}
			}
			return lst;
		}
	}

	/// <summary>
	/// The attribute of that name, or null when the node has none.
	/// </summary>
	public RyXmlAttribute Attribute(string strName)
	{
		XmlAttribute attr = (m_Node.Attributes != null) ? m_Node.Attributes[strName] : null;
		return (attr != null) ? new RyXmlAttribute(attr) : null;
	}

	/// <summary>
	/// Text of the node and all its descendants; setting it replaces the children with one text
	/// node.
	/// </summary>
	public string InnerText
	{
		get { return m_Node.InnerText; }
		set { m_Node.InnerText = value; }
	}

	public RyXmlNode CreateChild(RyXmlDocument doc, string strName)
	{
		return doc.AddNode(this, strName);
	}
}

public class RyXmlAttribute
{
	private XmlAttribute	m_Attr;

	public RyXmlAttribute(XmlAttribute attr)
	{
		m_Attr = attr;
	}

	public string Value
	{
		get { return m_Attr.Value; }
	}
}
