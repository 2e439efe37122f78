using System.Globalization;

namespace Resources
{
    /// <summary>
    /// Stand-in for the program's hidden string table, whose data is not part of these sources.
    /// Every id gives the placeholder "s" + id (for example "s31314"); nothing is decoded.
    /// </summary>
    internal static class StringTable
    {
        public static string GetString(int id)
        {
            return "s" + id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The licence client's name for GetString; the licence client is left as it stands.</summary>
        public static string ebv4ZCnsrS(int id)
        {
            return GetString(id);
        }
    }
}
