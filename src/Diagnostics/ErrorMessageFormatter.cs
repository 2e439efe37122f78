/*
 * Turns colon-separated recognised text, tied to a window handle, into a multi-line message, and
 * formats report entries in a detailed or brief form. FormatMessage splits and trims the text,
 * reads a Balance value and looks up the handle's entry in the shared identity service. A handle
 * not seen before is registered with its balance and yields an empty string, so text is only
 * produced once a handle has an entry. Text beginning with "Player" goes through BuildShortMessage
 * and BuildDetailedMessage, and any other text goes through FormatStandard and BuildStandardText.
 * Subclasses supply the location, detailed and brief formatting.
 */
using System;
using System.Linq;

using CommonServiceLocator;

using EntryModels;

namespace Diagnostics
{
    internal abstract class ErrorMessageFormatter : Messages.FormatterBase, Messages.ITableNameResolver
    {
        /// <summary>
        /// A colon is used both to split recognised text into its parts (which hold spaces, such as
        /// "Player Alice") and, through Separators[0], to rejoin them, so the two stay in step.
        /// </summary>
        protected static readonly string[] Separators = new string[] { ":" };

        /// <summary>
        /// Carries the fields gathered from one message to a builder. FormatStandard sets file
        /// name, source name, code, kind and handle, while BuildShortMessage sets description,
        /// level, code, ante and source name, so each builder reads only the fields its own path
        /// fills.
        /// </summary>
        protected class ParsedMessage
        {
            private string StoredFileName
            {
                get;
                set;
            }

            public string GetFileName()
            {
                return this.StoredFileName;
            }

            public void SetFileName(string value)
            {
                this.StoredFileName = value;
            }

            private string StoredDescription
            {
                get;
                set;
            }

            public string GetDescription()
            {
                return this.StoredDescription;
            }

            public void SetDescription(string value)
            {
                this.StoredDescription = value;
            }

            private string StoredSourceName
            {
                get;
                set;
            }

            public string GetSourceName()
            {
                return this.StoredSourceName;
            }

            public void SetSourceName(string value)
            {
                this.StoredSourceName = value;
            }

            public String Level
            {
                get;
                set;
            }

            private string StoredCode
            {
                get;
                set;
            }

            public string GetCode()
            {
                return this.StoredCode;
            }

            public void SetCode(string value)
            {
                this.StoredCode = value;
            }

            public string Ante
            {
                get;
                set;
            }

            private string StoredKind
            {
                get;
                set;
            }

            public string GetKind()
            {
                return this.StoredKind;
            }

            public void SetKind(string value)
            {
                this.StoredKind = value;
            }

            private int StoredHandle
            {
                get;
                set;
            }

            public int GetHandle()
            {
                return this.StoredHandle;
            }

            public void SetHandle(int value)
            {
                this.StoredHandle = value;
            }
        }

        protected abstract string FormatDetailed(ReportEntry entry);
        protected abstract string FormatBrief(ReportEntry entry);
        protected abstract string FormatLocation(string location);
        /// <summary>
        /// Entries that have a description use the detailed form, and all others use the brief
        /// form.
        /// </summary>
        public virtual string FormatEntry(ReportEntry entry)
        {
            if (entry.HasEntryDescription())
            {
                return FormatDetailed(entry);
            } // if (entry.HasEntryDescription())

            return FormatBrief(entry); 
        }

        public virtual string FormatMessage(string text, IntPtr handle)
        {
            // Tokens are colon-separated, and empty tokens from repeated colons are dropped. With
            // fewer than three tokens, the input is logged and returned unchanged.
            string[] parts = (from x in text.Split(ErrorMessageFormatter.Separators, StringSplitOptions.RemoveEmptyEntries) select x.Trim()).ToArray();
            if (parts.Length < 3)
            {
                Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), "Unable to find any colons in the player info!\n" + text);
                return text;
            }

            // The first token starting with "Balance" (case-insensitive) loses its seven leading
            // characters, so "Balance 1500" leaves " 1500", which parses as 1500 because
            // surrounding whitespace is allowed. If there is no such token or the number does not
            // parse, the result is an empty string.
            string balanceText = parts.FirstOrDefault(x => x.StartsWith("Balance", StringComparison.OrdinalIgnoreCase))?.Trim();
            balanceText = balanceText?.Substring(7, balanceText.Length - 7);
            
            ulong balance;
            if (!ulong.TryParse(balanceText, out balance))
                return string.Empty;

            // The first message for a handle only stores its balance, and later messages for that
            // handle are formatted against the stored entry.
            var tables = ServiceLocator.Current.GetInstance<IdentityCaching.IHandIdentityService>();
            ReportEntry entry = tables.FindKeyByHandle(handle);
            if (entry == null)
            {
                tables.AddHandleId(handle, balance);
                return string.Empty;
            } // if (entry == null)

            // The check looks at the raw text rather than the trimmed first token, and ignores
            // case.
            if (text.StartsWith("Player", StringComparison.InvariantCultureIgnoreCase))
            {
                return BuildShortMessage(parts, handle, entry);
            } // if (text.StartsWith("Player"))

            return FormatStandard(parts, handle, entry);
        }

        protected virtual string FormatStandard(string[] parts, IntPtr handle, ReportEntry entry)
        {
            ParsedMessage parsedMessage = new ParsedMessage();
            parsedMessage.SetSourceName(entry.GetEntryKey());
            string codeAndLevel;
            // Picks one of two layouts. For "T1: 42 NLH: Balance 100", the tokens are "T1", "42
            // NLH" and "Balance 100". Because there are three tokens and the third is the balance,
            // the file name is "T1" and "42 NLH" holds the code and level. Otherwise the first two
            // tokens are joined with a space to form the file name, and the third token is read
            // instead.
            if (parts[1].StartsWith("Level") || (parts.Length == 3 && parts[2].StartsWith("Balance", StringComparison.OrdinalIgnoreCase)))
            {
                parsedMessage.SetFileName(parts[0].Trim());
                codeAndLevel = parts[1];
            }
            else
            {
                parsedMessage.SetFileName(parts[0].Trim() + " " + parts[1].Trim());
                codeAndLevel = parts[2];
            } // else
            // The code is everything before the first space and the level is everything after it,
            // so "42 NLH" gives code "42" and level "NLH".
            int spaceIndex = codeAndLevel.IndexOf(' ');
            parsedMessage.SetCode(codeAndLevel.Substring(0, spaceIndex).Trim());
            string level = codeAndLevel.Substring(spaceIndex).Trim();
            parsedMessage.SetKind(this.NormalizeLevel(level));
            parsedMessage.SetHandle(handle.ToInt32());
            return this.BuildStandardText(parsedMessage, entry);
        }

        /// <summary>
        /// Produces four lines: location, source name, kind and code.
        /// </summary>
        protected virtual string BuildStandardText(ParsedMessage message, ReportEntry entry)
        {
            return string.Format("{0}\n{1}\n{2}\n{3}", new object[]
			{
				this.FormatLocation(message.GetFileName()),
				message.GetSourceName(),
				message.GetKind(),
                message.GetCode(),
			});
        }

        protected virtual string BuildShortMessage(string[] parts, IntPtr handle, ReportEntry entry)
        {
            ParsedMessage parsedMessage = new ParsedMessage();
            // Keeps only the text after the first space of the first token. For "Player Alice: y:
            // Balance 5", this gives "Alice". With more than three tokens, all but the last three
            // are rejoined with a colon first, so a name that contains colons survives. Because
            // the joined text starts with the first token, the same space index still applies.
            int spaceIndex = parts[0].IndexOf(' ');
            parsedMessage.SetDescription((parts.Length > 3)
                ? string.Join(Separators[0], parts.Take(parts.Length - 3).ToArray()).Substring(spaceIndex).Trim()
                : parts[0].Substring(spaceIndex).Trim());
            // Level, code and ante are fixed here rather than read from the text.
            parsedMessage.Level = "10/20";
            parsedMessage.SetCode("$40");
            parsedMessage.Ante = string.Empty;
            parsedMessage.SetSourceName(entry.GetEntryKey());
            return this.BuildDetailedMessage(parsedMessage, entry);
        }

        /// <summary>
        /// Produces five lines: location of the description, source name, level, code and ante.
        /// </summary>
        protected virtual string BuildDetailedMessage(ParsedMessage message, ReportEntry entry)
        {
            return string.Format("{0}\n{1}\n{2}\n{3}\n{4}", new object[]
			{
				this.FormatLocation(message.GetDescription()),
				message.GetSourceName(),
                message.Level,
				message.GetCode(),
				message.Ante
			});
        }

        /// <summary>
        /// Maps each table name, or its alternative spelling, to one label using exact,
        /// case-sensitive matches. An unmatched name is logged and returned unchanged.
        /// </summary>
        protected virtual string NormalizeLevel(string level)
        {
            switch (level)
            {
                case "Pot Limit Omaha":
                case "PLO":
                    return "PLO";
                case "Holdem":
                case "NLH":
                    return "NLH";
                case "All In or Fold":
                case "I Am Back":
                    return "I Am Back";
                case "SNG":
                case "Matchplay":
                    return "Matchplay";
                case "HOReSE":
                case "Horse":
                    return "Horse";
                case "Lobby":
                    return "Lobby";
                case "Sit N Go":
                case "Rebuy":
                    return "Rebuy";
                case "Tourney":
                    return "Tourney";
                case "Spin and Go":
                    return "S&G";
            }
            
            Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), "Invalid table type in OCR -\n" + level);
            return level;
        }

    }
}
