/*
 * Counts revisions by collecting distinct ids from the children of the last node matched by the
 * first query, keeping only children that pass a status and before/after test, and adding one when
 * the document's current value is not among them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Revisions;

internal class RevisionCounter : IRevisionCounter
{
	public int CountRevisions(XmlDocument document)
	{
		XmlNodeList nodes = document.SelectNodes(Resources.StringTable.GetString(35324));
		// A document with nothing for the first query has no ids to count, only the current
		// revision.
		if (nodes.Count == 0)
		{
			return 1;
		}
		HashSet<string> ids = new HashSet<string>();
		XmlNodeList children = nodes[nodes.Count - 1].SelectNodes(Resources.StringTable.GetString(35346));
		XmlNode currentNode = document.SelectSingleNode(Resources.StringTable.GetString(34846));
		string current = currentNode?.InnerText ?? string.Empty;
		foreach (XmlNode child in children)
		{
			// Missing attributes fall back to one default string, so a child with no after
			// attribute always passes the test.
			string status = child.Attributes[Resources.StringTable.GetString(35366)]?.Value ?? Resources.StringTable.GetString(32668);
			string before = child.Attributes[Resources.StringTable.GetString(35376)]?.Value ?? Resources.StringTable.GetString(32668);
			string after = child.Attributes[Resources.StringTable.GetString(35386)]?.Value ?? Resources.StringTable.GetString(32668);
			string id = child.Attributes[Resources.StringTable.GetString(30104)]?.Value ?? string.Empty;
			if (!string.IsNullOrEmpty(id) && (!status.Equals(Resources.StringTable.GetString(32668)) || after.Equals(Resources.StringTable.GetString(32668)) || !before.Equals(after)) && !ids.Contains(id))
			{
				ids.Add(id);
			}
		}
		// With ids {a, b}: current a gives 2, current c gives 3; with no ids the result is 1.
		int count = (ids.Contains(current) ? ids.Count : (ids.Count + 1));
		if (count <= 0)
		{
			return 0;
		}
		return count;
	}
}
