namespace EntryModels
{
    /// <summary>
    /// One table or tournament as the hand documents name it. Entries are equal when their keys
    /// are, so a cache finds an entry by key.
    /// </summary>
    internal class ReportEntry
    {
        private string entryKey;
        private string entryTitle;
        private string entryDescription;
        private string entryFooter;
        private string entryNotes;
        private string displayName;

        public string GetEntryKey() => entryKey;

        public void SetEntryKey(string value) => entryKey = value;

        public string GetEntryTitle() => entryTitle;

        public void SetEntryTitle(string value) => entryTitle = value;

        public string GetEntryDescription() => entryDescription;

        public void SetEntryDescription(string value) => entryDescription = value;

        public bool HasEntryDescription() => !string.IsNullOrEmpty(entryDescription);

        public string GetEntryFooter() => entryFooter;

        public void SetEntryFooter(string value) => entryFooter = value;

        public void SetEntryNotes(string value) => entryNotes = value;

        public string GetDisplayName() => displayName;

        /// <summary>Sets the display name, which the converter takes as the tournament code.</summary>
        public void SetDisplayName(string value) => displayName = value;

        public override bool Equals(object obj) => obj is ReportEntry other && other.entryKey == entryKey;

        public override int GetHashCode() => entryKey == null ? 0 : entryKey.GetHashCode();
    }
}
