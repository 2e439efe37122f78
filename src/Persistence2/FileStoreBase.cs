namespace Persistence2
{
    /// <summary>
    /// Base of the stores that save documents to files.
    /// </summary>
    internal abstract class FileStoreBase
    {
    }
}
