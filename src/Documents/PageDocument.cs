/*
 * Carries one page's content and descriptive fields as plain get and set pairs with no validation;
 * PageCache.Save reads the title, content, article id and both flags, and may overwrite the
 * content.
 */
namespace Documents;

internal class PageDocument
{
	private string content;

	private string title;

	private string name;

	/// <summary>
	/// When true, PageCache.Save recomputes the revision number, either on the raw content for a
	/// new file or on the merged cached document.
	/// </summary>
	private bool needsTransform;

	/// <summary>
	/// Only consulted when needsTransform is true, and then the title is copied only if the counted
	/// revision is 1.
	/// </summary>
	private bool syncTitle;

	private string articleId;

	private int revision;

	private string authorName;

	private int byteSize;

	private string ownerName;

	public string GetContent()
	{
		return content;
	}

	public void SetContent(string value)
	{
		content = value;
	}

	public string GetTitle()
	{
		return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public bool GetNeedsTransform()
	{
		return needsTransform;
	}

	public void SetNeedsTransform(bool value)
	{
		needsTransform = value;
	}

	public bool GetSyncTitle()
	{
		return syncTitle;
	}

	public void SetSyncTitle(bool value)
	{
		syncTitle = value;
	}

	public string GetArticleId()
	{
		return articleId;
	}

	public void SetArticleId(string value)
	{
		articleId = value;
	}

	public int GetRevision()
	{
		return revision;
	}

	public void SetRevision(int value)
	{
		revision = value;
	}

	public string GetAuthorName()
	{
		return authorName;
	}

	public void SetAuthorName(string value)
	{
		authorName = value;
	}

	public int GetByteSize()
	{
		return byteSize;
	}

	public void SetByteSize(int value)
	{
		byteSize = value;
	}

	public string GetOwnerName()
	{
		return ownerName;
	}

	public void SetOwnerName(string value)
	{
		ownerName = value;
	}
}
