namespace NortaZa.Log
{
    /// <summary>
    /// The kinds of message that Logging.ILogger takes.
    /// </summary>
    internal enum LogMessageType
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
