namespace NortaZa
{
    /// <summary>
    /// IPoker saves the iPoker XML document as built; BodogPoker saves a text hand history.
    /// </summary>
    internal enum OutputFormat
    {
        IPoker,
        BodogPoker
    }
}
