
namespace NortaZa
{
    /// <summary>
    /// Keys of the services that depend on the database and the output format.
    /// </summary>
    internal static class ParserFactory
    {
        /// <summary>
        /// The key of the result writer, and of the table-name formatter, for one database and one
        /// output format, such as "HM2.IPoker".
        /// </summary>
        public static string GetServiceKey(DataBase database, OutputFormat outputFormat)
        {
            return database + "." + outputFormat;
        }
    }
}
