/*
 * Merges converted page documents into per-title XML files and keeps each merged XmlDocument in a
 * static cache shared by all instances. Save either writes new content as a fresh file, or loads
 * the existing document (cache first, then disk), copies node texts and a missing article into it,
 * optionally renumbers its revision, and writes it back. Revision numbers come from an
 * IRevisionCounter resolved through the service locator, which must have one registered.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using Revisions;
using Diagnostics2;
using CommonServiceLocator;
using Documents;
using Persistence;
using Errors;

namespace Persistence2;

internal class PageCache : FileStoreBase, IResultWriter
{
	/// <summary>
	/// Keyed by full file path; an entry here wins over the file on disk, so outside edits to the
	/// file are not seen until ClearCache.
	/// </summary>
	private static ConcurrentDictionary<string, XmlDocument> documents;

	protected virtual string GetDirectory()
	{
		return Resources.StringTable.GetString(34598);
	}

	public static void EnsureDirectories()
	{
		EnsureDirectory(Resources.StringTable.GetString(34598));
		EnsureDirectory(Resources.StringTable.GetString(34628));
	}

	public void Save(PageDocument convertedResult)
	{
		// Null input is ignored without logging.
		if (convertedResult == null)
		{
			return;
		}
		string path = Path.Combine(GetDirectory(), string.Format(Resources.StringTable.GetString(34668), convertedResult.GetTitle(), Resources.StringTable.GetString(34686)));
		try
		{
			SaveContext context = new SaveContext();
			DirectoryInfo directoryInfo = new DirectoryInfo(GetDirectory());
			if (!directoryInfo.Exists)
			{
				directoryInfo.Create();
			}
			// Null means neither the cache nor the disk holds a document for this title.
			context.document = LoadDocument(path);
			if (context.document == null)
			{
				// For a new file the content is written as given, after an optional revision
				// update, and nothing is cached, so the next Save loads it from disk.
				if (convertedResult.GetNeedsTransform())
				{
					convertedResult.SetContent(ApplyRevision(convertedResult.GetContent()));
				}
				File.WriteAllText(path, convertedResult.GetContent());
				Log2.Info(LogSource.GetCurrentMethod(), Resources.StringTable.GetString(34696) + path + Resources.StringTable.GetString(34728));
				return;
			}
			XmlDocument newDocument = new XmlDocument
			{
				PreserveWhitespace = true
			};
			// Malformed content throws here, before the existing document is touched; the catch
			// below logs it.
			newDocument.LoadXml(convertedResult.GetContent());
			XmlNode article = newDocument.SelectSingleNode(Resources.StringTable.GetString(34784));
			CopyNodeText(newDocument, context.document, Resources.StringTable.GetString(34800));
			CopyNodeText(newDocument, context.document, Resources.StringTable.GetString(34818));
			CopyNodeText(newDocument, context.document, Resources.StringTable.GetString(34846));
			CopyNodeText(newDocument, context.document, Resources.StringTable.GetString(34870));
			// The article node is appended only when no node matches its id, so saving the same
			// article twice doesn't duplicate it.
			if (!ContainsArticle(context.document, convertedResult.GetArticleId()))
			{
				context.document.DocumentElement.AppendChild(context.document.ImportNode(article, deep: true));
			}
			if (convertedResult.GetNeedsTransform())
			{
				int revisionCount = GetRevisionCount(context.document);
				SetRevision(context.document, revisionCount);
				// The title is synced only when the counter reports a first revision.
				if (convertedResult.GetSyncTitle() && revisionCount == 1)
				{
					SyncTitle(context.document);
				}
			}
			// KeepDocument replaces any cached entry with the merged document, so the cache and
			// the file written next hold the same content.
			documents.AddOrUpdate(path, context.document, context.KeepDocument);
			File.WriteAllText(path, context.document.InnerXml);
			Log2.Info(LogSource.GetCurrentMethod(), this, Resources.StringTable.GetString(34884) + convertedResult.GetArticleId() + Resources.StringTable.GetString(34900) + path + Resources.StringTable.GetString(34932));
		}
		catch (Exception ex)
		{
			// Failures are logged and swallowed, so callers get no signal that the file wasn't
			// written.
			Log2.Error(LogSource.GetCurrentMethod(), this, string.Format(Resources.StringTable.GetString(34940), convertedResult.GetTitle()), ex);
		}
	}

	private static void EnsureDirectory(string path)
	{
		if (Directory.Exists(path))
		{
			return;
		}
		try
		{
			Directory.CreateDirectory(path);
			Log2.Info(LogSource.GetCurrentMethod(), typeof(PageCache), Resources.StringTable.GetString(35020) + path);
		}
		catch (Exception ex)
		{
			Log2.Error(LogSource.GetCurrentMethod(), typeof(PageCache), Resources.StringTable.GetString(35040) + path + Resources.StringTable.GetString(32480), ex);
		}
	}

	/// <summary>
	/// Documents read from disk are cached only later, by Save after merging.
	/// </summary>
	private XmlDocument LoadDocument(string path)
	{
		if (documents.ContainsKey(path))
		{
			return documents[path];
		}
		if (File.Exists(path))
		{
			XmlDocument document = new XmlDocument
			{
				PreserveWhitespace = true
			};
			document.Load(path);
			return document;
		}
		return null;
	}

	/// <summary>
	/// On any parse or counting failure the error is logged and the input string is returned
	/// unchanged.
	/// </summary>
	private string ApplyRevision(string xml)
	{
		try
		{
			XmlDocument document = new XmlDocument
			{
				PreserveWhitespace = true
			};
			document.LoadXml(xml);
			SetRevision(document, GetRevisionCount(document));
			return document.InnerXml;
		}
		catch (Exception ex)
		{
			Log2.Error(LogSource.GetCurrentMethod(), this, Resources.StringTable.GetString(35126), ex);
		}
		return xml;
	}

	private int GetRevisionCount(XmlDocument document)
	{
		return ServiceLocator.Current.GetInstance<IRevisionCounter>().CountRevisions(document);
	}

	private void SetRevision(XmlDocument document, int revision)
	{
		XmlNode revisionNode = document.SelectSingleNode(Resources.StringTable.GetString(35212));
		// Documents without the revision node are left unchanged.
		if (revisionNode != null)
		{
			revisionNode.InnerText = revision.ToString();
		}
	}

	private void SyncTitle(XmlDocument document)
	{
		XmlNode titleNode = document.SelectSingleNode(Resources.StringTable.GetString(34870));
		XmlNode sourceNode = document.SelectSingleNode(Resources.StringTable.GetString(35230));
		if (sourceNode != null && titleNode != null)
		{
			titleNode.InnerText = sourceNode.InnerText;
		}
	}

	private static void CopyNodeText(XmlDocument source, XmlDocument target, string xpath)
	{
		XmlNode sourceNode = source.SelectSingleNode(xpath);
		XmlNode targetNode = target.SelectSingleNode(xpath);
		// Both nodes must exist; texts are compared ordinally and written only when they differ.
		if (sourceNode != null && targetNode != null && !sourceNode.InnerText.Equals(targetNode.InnerText, StringComparison.Ordinal))
		{
			targetNode.InnerText = sourceNode.InnerText;
		}
	}

	private static bool ContainsArticle(XmlDocument document, string articleId)
	{
		string xpath = string.Format(Resources.StringTable.GetString(35258), articleId);
		return document.SelectSingleNode(xpath) != null;
	}

	public static void ClearCache()
	{
		documents.Clear();
	}

	static PageCache()
	{
		documents = new ConcurrentDictionary<string, XmlDocument>();
	}

	private sealed class SaveContext
	{
		public XmlDocument document;

		/// <summary>
		/// The existing cached value is ignored; the delegate returns the document captured for
		/// this save.
		/// </summary>
		internal XmlDocument KeepDocument(string key, XmlDocument existingValue)
		{
			return document;
		}
	}
}
