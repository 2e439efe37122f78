using System;
using System.Linq;

using CommonServiceLocator;

using EntryModels;

namespace Diagnostics
{
    /// <summary>
    /// Summaries from this formatter are newline-separated lines; subclasses decide how the
    /// location line and whole entries look.
    /// </summary>
    internal abstract class ErrorMessageFormatter : Messages.FormatterBase, Messages.ITableNameResolver
    {
        /// <summary>
        /// A colon is used both to split recognised text into its parts (which hold spaces, such as
        /// "Player Alice") and, through Separators[0], to rejoin them, so the two stay in step.
        /// </summary>
        protected static readonly string[] Separators = new string[] { ":" };

        /// <summary>
        /// Plain holder for one summary; fields never set stay null, and the handle stays 0.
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

            public void SetFileName(string a)
            {
                this.StoredFileName = a;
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

            public void SetDescription(string a)
            {
                this.StoredDescription = a;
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

            public void SetSourceName(string a)
            {
                this.StoredSourceName = a;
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

            public void SetCode(string a)
            {
                this.StoredCode = a;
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

            public void SetKind(string a)
            {
                this.StoredKind = a;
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

            public void SetHandle(int a)
            {
                this.StoredHandle = a;
            }
        }

        protected abstract string FormatDetailed(ReportEntry p0);
        protected abstract string FormatBrief(ReportEntry p0);
        protected abstract string FormatLocation(string p0);
        /// <summary>
        /// Entries that have a description get the detailed form; all others get the brief form.
        /// </summary>
        public virtual string FormatEntry(ReportEntry a)
        {
            if (a.HasEntryDescription())
            {
                return FormatDetailed(a);
            } // if (a.HasEntryDescription())

            return FormatBrief(a); 
        }

        public virtual string FormatMessage(string a, IntPtr b)
        {
            // Tokens are colon-separated, and empty tokens from repeated colons are dropped. With
            // fewer than three tokens, the input is logged and returned unchanged.
            string[] array = (from x in a.Split(ErrorMessageFormatter.Separators, StringSplitOptions.RemoveEmptyEntries) select x.Trim()).ToArray();
            if (array.Length < 3)
            {
                Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), "Unable to find any colons in the player info!\n" + a);
                return a;
            }

            // Only the first token starting with "Balance" (any case) is used. If there is none,
            // text stays null.
            string text = array.FirstOrDefault((string x) => x.StartsWith("Balance", StringComparison.OrdinalIgnoreCase))?.Trim();
            text = text?.Substring(7, text.Length - 7);
            
            ulong num;
            // A missing, non-numeric or negative balance yields an empty string, and nothing is
            // stored.
            if (!ulong.TryParse(text, out num))
                return string.Empty;

            var tables = ServiceLocator.Current.GetInstance<IdentityCaching.IHandIdentityService>();
            ReportEntry page = tables.FindKeyByHandle(b);
            // For a handle with no entry yet, only the balance is recorded, and no summary is
            // produced.
            if (page == null)
            {
                tables.AddHandleId(b, num);
                return string.Empty;
            } // if (page == null)

            // Text starting with "Player" (any case) gets the player summary. Anything else is
            // treated as table text.
            if (a.StartsWith("Player", StringComparison.InvariantCultureIgnoreCase))
            {
                a = BuildShortMessage(array, b, page);
                return a;
            } // if (a.StartsWith("Player"))

            a = FormatStandard(array, b, page);
            return a;
        }

        protected virtual string FormatStandard(string[] a, IntPtr b, ReportEntry c)
        {
            ParsedMessage parsedMessage = new ParsedMessage();
            parsedMessage.SetSourceName(c.GetEntryKey());
            string text;
            // The name is one token when the second token starts with "Level", or when there are
            // exactly three tokens ending in a balance. Otherwise it is the first two tokens.
            if (a[1].StartsWith("Level") || (a.Length == 3 && a[2].StartsWith("Balance", StringComparison.OrdinalIgnoreCase)))
            {
                parsedMessage.SetFileName(a[0].Trim());
                text = a[1];
            }
            else
            {
                parsedMessage.SetFileName(a[0].Trim() + " " + a[1].Trim());
                text = a[2];
            } // else
            int num = text.IndexOf(' ');
            parsedMessage.SetCode(text.Substring(0, num).Trim());
            string text2 = text.Substring(num).Trim();
            parsedMessage.SetKind(this.NormalizeLevel(text2));
            // IntPtr.ToInt32 throws OverflowException when the handle does not fit in 32 bits.
            parsedMessage.SetHandle(b.ToInt32());
            return this.BuildStandardText(parsedMessage, c);
        }

        /// <summary>
        /// Four lines, in this order: location, entry key, game tag, code.
        /// </summary>
        protected virtual string BuildStandardText(ParsedMessage a, ReportEntry b)
        {
            return string.Format("{0}\n{1}\n{2}\n{3}", new object[]
			{
				this.FormatLocation(a.GetFileName()),
				a.GetSourceName(),
				a.GetKind(),
                a.GetCode(),
			});
        }

        protected virtual string BuildShortMessage(string[] a, IntPtr b, ReportEntry c)
        {
            ParsedMessage parsedMessage = new ParsedMessage();
            int num = a[0].IndexOf(' ');
            // With more than three tokens, the last three are left out of the name.
            parsedMessage.SetDescription((a.Length > 3)
                ? string.Join(Separators[0], a.Take(a.Length - 3).ToArray()).Substring(num).Trim()
                : a[0].Substring(num).Trim());
            // Level, code and an empty ante are the same for every player summary, so the fifth
            // line is always blank.
            parsedMessage.Level = "10/20";
            parsedMessage.SetCode("$40");
            parsedMessage.Ante = string.Empty;
            parsedMessage.SetSourceName(c.GetEntryKey());
            return this.BuildDetailedMessage(parsedMessage, c);
        }

        protected virtual string BuildDetailedMessage(ParsedMessage a, ReportEntry b)
        {
            return string.Format("{0}\n{1}\n{2}\n{3}\n{4}", new object[]
			{
				this.FormatLocation(a.GetDescription()),
				a.GetSourceName(),
                a.Level,
				a.GetCode(),
				a.Ante
			});
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Each pair of labels maps to one tag, so "Holdem"
        /// gives "NLH" and "Spin and Go" gives "S&amp;G".
        /// </summary>
        protected virtual string NormalizeLevel(string a)
        {
            string text = a;
            string result;
            switch (text)
            {
                case "Pot Limit Omaha":
                case "PLO":
                    result = "PLO";
                    return result;
                case "Holdem":
                case "NLH":
                    result = "NLH";
                    return result;
                case "All In or Fold":
                case "I Am Back":
                    result = "I Am Back";
                    return result;
                case "SNG":
                case "Matchplay":
                    result = "Matchplay";
                    return result;
                case "HOReSE":
                case "Horse":
                    result = "Horse";
                    return result;
                case "Lobby":
                    result = "Lobby";
                    return result;
                case "Sit N Go":
                case "Rebuy":
                    result = "Rebuy";
                    return result;
                case "Tourney":
                    result = "Tourney";
                    return result;
                case "Spin and Go":
                    result = "S&G";
                    return result;
            }
            
            // Unknown labels are logged and passed through unchanged, not rejected.
            Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), "Invalid table type in OCR -\n" + a);
            result = a;
            return result;
        }

    }
}
