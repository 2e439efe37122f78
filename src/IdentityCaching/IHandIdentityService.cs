using System;
using EntryModels;

namespace IdentityCaching
{
    /// <summary>
    /// Numeric ids for table texts, names for seats that have none, and the entries that ids and
    /// window handles belong to.
    /// </summary>
    internal interface IHandIdentityService
    {
        int GetNumericId(string value);

        string GetText(string key, int id);

        void AddId(ReportEntry entry, ulong id);

        void AddHandleId(IntPtr handle, ulong id);

        ReportEntry FindKeyByHandle(IntPtr handle);

        ReportEntry FindKey(ReportEntry entry);
    }
}
