using Resources;

namespace NortaZa
{
    /// <summary>
    /// The feed protocol: pipe names, the markers that the poker client's messages start with or
    /// hold, the wrapper of a hand's three summary messages, and the feeds' log texts. A summary
    /// group opens with the table message and closes with the events message; markers of elements
    /// that the hand converter reads use the converter's string ids.
    /// </summary>
    internal static class Constants
    {
        public const string CashPipeName = "NortaZaCash";
        public const string TournamentPipeName = "NortaZaTournament";
        public const string KeyTournament = "Tournament";

        public const string CashRecordDate = "Date";
        public const string CashRecordAuthor = "Author";
        public const string CashRecordTitle = "Cash hands";
        public const string CashRecordSubtitle = "Messages of the cash feed";
        public const string CashRecordNotes = "Notes";

        public const string KeyScreenNameHash = "<ScreenNames";
        public const string KeyScreenName = "<ScreenName ";

        public const string KeyHandCompleted = "<HandCompleted";
        public const string KeyHandSequenceNumber = "sequence";

        public const string KeySession = "<Session";
        /// <summary>Six characters: the session's type follows it, up to ValueEnd.</summary>
        public const string SessionTypeMarker = "type=\"";
        public const string ValueEnd = "\"";

        public static readonly string KeyTournamentInfoStartForTotals = "<" + StringTable.GetString(31314);
        public static readonly string KeyTournamentInfoEnd = "<" + StringTable.GetString(31364);
        public static readonly string KeyTournamentId = "<" + StringTable.GetString(31420);
        public static readonly string KeyTournamentIdAttribute = StringTable.GetString(30116) + "=\"";
        public static readonly string KeyTableId = StringTable.GetString(32010) + "=\"";

        public const string HandStartTag = "<Hand>";
        public const string HandEndTag = "</Hand>";
        public const string ResultsTagOpen = "<Results>";
        public const string ResultsTagClose = "</Results>";

        public const string PokerUpdateError = "Failed to handle a message of the poker client.";
        public const string SocketDataException = "Failed to read a hand-completed record.";
        public const string UnknownDataType = "Unknown data type: ";
        public const string TournamentCleared = "Discarded the open hand group before ";
        public const string TournamentClearedEnd = ".";
    }
}
