/*
 * Turns report entries and parsed messages into display text for the diagnostics formatter, with
 * every literal fragment read from the string table by numeric id. The brief and standard forms
 * start from the entry key, while the detailed forms start from the entry title with one table
 * fragment removed. Level names are mapped onto a smaller set of normalized names, and locations
 * pass through untouched.
 */
using System;

namespace Messages
{
    class SymbolFormatter : Diagnostics.ErrorMessageFormatter
    {
        /// <summary>
        /// Prefixes the entry key with a fixed table string, and BuildStandardText reuses this
        /// result as its opening.
        /// </summary>
        protected override string FormatBrief(EntryModels.ReportEntry entry)
        {
            return Resources.StringTable.GetString(35400) + entry.GetEntryKey();
        }

        protected override string FormatDetailed(EntryModels.ReportEntry entry)
        {
            // Strips one table fragment from the title using ordinal comparison, and
            // BuildDetailedMessage repeats the same call, so the two must change together to keep
            // both detailed forms consistent.
            string title = Text2.PathUtils.Replace(entry.GetEntryTitle(), Resources.StringTable.GetString(28926), string.Empty, false, false, StringComparison.Ordinal);
            // An empty or null result is replaced by a fixed table text, so this form never comes
            // back empty.
            if (string.IsNullOrEmpty(title))
            {
                return Resources.StringTable.GetString(35414);
            }
            return title;
        }

        protected override string BuildStandardText(Diagnostics.ErrorMessageFormatter.ParsedMessage message, EntryModels.ReportEntry entry)
        {
            // The order is the brief form, a separator, the message code, a second separator and
            // the message kind.
            return FormatBrief(entry) + Resources.StringTable.GetString(28944) + message.GetCode() + Resources.StringTable.GetString(35420) + message.GetKind();
        }

        /// <summary>
        /// Unlike FormatDetailed, an empty stripped title is not replaced here, so this text can
        /// end right after its last separator.
        /// </summary>
        protected override string BuildDetailedMessage(Diagnostics.ErrorMessageFormatter.ParsedMessage message, EntryModels.ReportEntry entry)
        {
            string title = Text2.PathUtils.Replace(entry.GetEntryTitle(), Resources.StringTable.GetString(28926), string.Empty, false, false, StringComparison.Ordinal);
            // The display name is used whenever it is not null, even if it is empty, and only a
            // null name falls back to the entry key.
            return message.GetDescription() + Resources.StringTable.GetString(28944) + message.GetCode() + Resources.StringTable.GetString(35438) + (entry.GetDisplayName() ?? entry.GetEntryKey()) + Resources.StringTable.GetString(35470) + title;
        }

        /// <summary>
        /// Maps a level name by hashing it first and then confirming the exact string, so a
        /// matching hash alone never selects a result. Most outputs are shared by two inputs; for
        /// example, the first two cases return the same table text.
        /// </summary>
        protected override string NormalizeLevel(string level)
        {
            // Each case pairs a precomputed hash with one table string, so if that string changes
            // without its constant, the comparison is never reached and the level falls through to
            // the error path.
            switch (StringHasher.ComputeStringHash(level))
            {
                case 324256446:
                    {
                        if (level == Resources.StringTable.GetString(29102)) return Resources.StringTable.GetString(35506);
                        break;
                    }
                case 2297146223:
                    {
                        if (level == Resources.StringTable.GetString(29138)) return Resources.StringTable.GetString(35506);
                        break;
                    }
                case 3087234132u:
                    {
                        if (level == Resources.StringTable.GetString(29162)) return Resources.StringTable.GetString(35542);
                        break;
                    }
                case 2715179985u:
                    {
                        if (level == Resources.StringTable.GetString(29198)) return Resources.StringTable.GetString(35542);
                        break;
                    }
                case 2042366710:
                    {
                        if (level == Resources.StringTable.GetString(29222)) return Resources.StringTable.GetString(35580);
                        break;
                    }
                case 806431767:
                    {
                        if (level == Resources.StringTable.GetString(29258)) return Resources.StringTable.GetString(35580);
                        break;
                    }
                case 2927313938u:
                    {
                        if (level == Resources.StringTable.GetString(29282)) return Resources.StringTable.GetString(35610);
                        break;
                    }
                case 1300035010:
                    {
                        if (level == Resources.StringTable.GetString(29314)) return Resources.StringTable.GetString(35610);
                        break;
                    }
                case 1035703288:
                    {
                        if (level == Resources.StringTable.GetString(29342)) return Resources.StringTable.GetString(35656);
                        break;
                    }
                case 2984340556u:
                    {
                        if (level == Resources.StringTable.GetString(29374)) return Resources.StringTable.GetString(35656);
                        break;
                    }
                case 1324060656:
                    {
                        if (level == Resources.StringTable.GetString(29400)) return Resources.StringTable.GetString(35694);
                        break;
                    }
                case 1109962632:
                    {
                        if (level == Resources.StringTable.GetString(29432)) return Resources.StringTable.GetString(35738);
                        break;
                    }
                case 3883409233u:
                    {
                        if (level == Resources.StringTable.GetString(3206)) return Resources.StringTable.GetString(35738);
                        break;
                    }
                case 1323036678:
                    {
                        if (level == Resources.StringTable.GetString(29458)) return Resources.StringTable.GetString(35772);
                        break;
                    }
                case 3551349671u:
                    {
                        if (level == Resources.StringTable.GetString(35488)) return Resources.StringTable.GetString(35772);
                        break;
                    }
                case 2569596862u:
                    {
                        if (level == Resources.StringTable.GetString(29484)) return Resources.StringTable.GetString(35798);
                        break;
                    }
            }
            // Any level that matches no case, including one whose hash matches but whose text
            // differs, is logged as an error and then returned unchanged rather than rejected.
            Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), string.Format(Resources.StringTable.GetString(29566), level));
            return level;
        }

        /// <summary>
        /// Locations are returned exactly as given, with no normalization.
        /// </summary>
        protected override string FormatLocation(string location)
        {
            return location;
        }
    }
}
