/*
 * Holds a page's location, its parsed XmlDocument and version, editor and comment strings as plain
 * fields behind get and set method pairs, with no checks, so every field stays null until its
 * setter is called.
 */
using System.Xml;

namespace Configuration;

internal class PageMetadata
{
	private string location;

	private XmlDocument document;

	private string version;

	private string editor;

	private string comment;

	public string GetLocation()
	{
		return location;
	}

	public void SetLocation(string value)
	{
		location = value;
	}

	public XmlDocument GetDocument()
	{
		return document;
	}

	public void SetDocument(XmlDocument value)
	{
		document = value;
	}

	public string GetVersion()
	{
		return version;
	}

	public void SetVersion(string value)
	{
		version = value;
	}

	public string GetEditor()
	{
		return editor;
	}

	public void SetEditor(string value)
	{
		editor = value;
	}

	public string GetComment()
	{
		return comment;
	}

	public void SetComment(string value)
	{
		comment = value;
	}
}
