using EntryModels;

namespace Messages
{
    /// <summary>
    /// Turns an entry into its display text; the hand converter takes it as the table name.
    /// </summary>
    internal interface ITableNameResolver
    {
        string FormatEntry(ReportEntry entry);
    }
}
