namespace Records
{
    /// <summary>
    /// The header that a feed hands to its pipe handler.
    /// </summary>
    internal class RecordData
    {
        private string date;
        private string author;
        private string title;
        private string subtitle;
        private string notes;

        public void SetRecordDate(string value) => date = value;

        public void SetRecordAuthor(string value) => author = value;

        public void SetRecordTitle(string value) => title = value;

        public void SetRecordSubtitle(string value) => subtitle = value;

        public void SetRecordNotes(string value) => notes = value;
    }
}
