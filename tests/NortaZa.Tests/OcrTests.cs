using System;
using CommonServiceLocator;
using Diagnostics;
using EntryModels;
using IdentityCaching;
using Messages;
using Xunit;
using static NortaZa.Tests.Feed;

namespace NortaZa.Tests
{
    public class OcrTests : TestBase
    {
        private static readonly IntPtr Handle = new IntPtr(7);

        /// <summary>
        /// The resolver registered under this key is an ErrorMessageFormatter; the cast throws
        /// otherwise.
        /// </summary>
        private static ErrorMessageFormatter Formatter() => (ErrorMessageFormatter)ServiceLocator.Current.GetInstance<ITableNameResolver>(ParserFactory.GetServiceKey(DataBase.HM2, OutputFormat.IPoker));

        private static IHandIdentityService Identities() => ServiceLocator.Current.GetInstance<IHandIdentityService>();

        private static ReportEntry Entry(string key, string title, string description = null)
        {
            var entry = new ReportEntry();
            entry.SetEntryKey(key);
            entry.SetEntryTitle(title);
            entry.SetEntryDescription(description);
            return entry;
        }

        [Fact]
        public void EntryIsFormattedBriefOrWithItsTitle()
        {
            Assert.Equal(S(35400) + "k", Formatter().FormatEntry(Entry("k", "Main Table")));
            // With a description, the title is used with the string-table text removed from it.
            Assert.Equal("Main Table", Formatter().FormatEntry(Entry("k", "Main " + S(28926) + "Table", "Sunday")));
            // A title that is only that text gives the fixed string instead.
            Assert.Equal(S(35414), Formatter().FormatEntry(Entry("k", S(28926), "Sunday")));
        }

        [Fact]
        public void OcrTextIsSummarizedOnceItsHandleSharesAnIdWithAnEntry()
        {
            // The balance 500 is not yet tied to any entry, so nothing is formatted.
            Assert.Equal(string.Empty, Formatter().FormatMessage("Table 5: 10/20 Holdem: Balance 500", Handle));
            // The balance is taken as the id, which binds the handle to this entry.
            Identities().AddId(Entry("k", "Main Table"), 500);

            Assert.Equal(S(35400) + "k" + S(28944) + "10/20" + S(35420) + "Holdem", Formatter().FormatMessage("Table 5: 10/20 Holdem: Balance 500", Handle));
            Assert.Equal("Alice" + S(28944) + "$40" + S(35438) + "k" + S(35470) + "Main Table", Formatter().FormatMessage("Player Alice: Level 3: x: Balance 500", Handle));
            // The hidden level labels match no text, so every level is logged and kept.
            Assert.Equal(1, Logged(S(29566)));
        }

        [Fact]
        public void OcrTextNeedsThreePartsAndANumericBalance()
        {
            // Text with fewer than three parts is returned unchanged and logged.
            Assert.Equal("Table 5: Balance 500", Formatter().FormatMessage("Table 5: Balance 500", Handle));
            Assert.Equal(1, Logged("Unable to find any colons in the player info!"));
            Assert.Equal(string.Empty, Formatter().FormatMessage("Table 5: 10/20 Holdem: no balance", Handle));
            // A balance that is missing or negative gives an empty result.
            Assert.Equal(string.Empty, Formatter().FormatMessage("Table 5: 10/20 Holdem: Balance -5", Handle));

            Identities().AddId(Entry("k", "Main Table"), 5);
            // The -5 balance was never taken as id 5, so the handle stays unbound.
            Assert.Null(Identities().FindKeyByHandle(Handle));
        }

        [Fact]
        public void PlainFormatterNamesTheTableAndPlayerAndNormalizesTheLevel()
        {
            Identities().AddId(Entry("k", "Main Table"), 500);
            Identities().AddHandleId(Handle, 500);
            var formatter = new PlainFormatter();

            // Output is location, brief entry, table type, level. "Holdem" becomes NLH and "Spin
            // and Go" becomes S&G.
            Assert.Equal("@Table 5\nk\nNLH\n10/20", formatter.FormatMessage("Table 5: 10/20 Holdem: Balance 500", Handle));
            Assert.Equal("@Table\nk\nS&G\nLevel7", formatter.FormatMessage("Table: Level7 Spin and Go: x: Balance 500", Handle));
            // An unknown table type is kept as written and logged. Extra table parts are joined
            // with a space, while extra player parts keep their colon.
            Assert.Equal("@Sunday Million\nk\nCrazy\n10/20", formatter.FormatMessage("Sunday: Million: 10/20 Crazy: Balance 500", Handle));
            Assert.Equal(1, Logged("Invalid table type in OCR -\nCrazy"));
            Assert.Equal("@Alice\nk\n10/20\n$40\n", formatter.FormatMessage("Player Alice: 10/20: Balance 500", Handle));
            Assert.Equal("@Alice:Smith\nk\n10/20\n$40\n", formatter.FormatMessage("Player Alice: Smith: 10/20: x: Balance 500", Handle));
        }

        [Fact]
        public void NumericIdsComeFromHexTextOrAreGeneratedUntilCleared()
        {
            var identities = new IdentityCaching.IdentityCache();
            // Hex text is read as hex.
            Assert.Equal(0x1A2B, identities.GetNumericId("1A2B"));
            // Nine hex digits keep only the last seven, 0x3456789, so the value fits an int.
            Assert.Equal(0x3456789, identities.GetNumericId("123456789"));

            // Non-hex text gets a generated id in this range. It is stable until ClearAll, after
            // which a new one is drawn.
            int generated = identities.GetNumericId("Main Table");
            Assert.InRange(generated, 800000000, 899999998);
            Assert.Equal(generated, identities.GetNumericId("Main Table"));
            identities.ClearAll();
            Assert.NotEqual(generated, identities.GetNumericId("Main Table"));
        }

        [Fact]
        public void AddIdCopiesADescribedEntrysTitleOntoTheStoredKey()
        {
            var identities = Identities();
            ReportEntry stored = Entry("k", "Old");
            identities.AddId(stored, 1);
            // A second AddId for a stored key is ignored while it has no description.
            identities.AddId(Entry("k", "Ignored"), 2);
            Assert.Equal("Old", identities.FindKey(Entry("k", null)).GetEntryTitle());

            // With a description, its title is copied onto the stored entry, which stays the one
            // that is found.
            identities.AddId(Entry("k", "New", "Sunday"), 3);
            Assert.Same(stored, identities.FindKey(Entry("k", null)));
            Assert.Equal("New", stored.GetEntryTitle());
        }

        [Fact]
        public void HandleKeepsTheFirstEntryItResolvesTo()
        {
            var identities = Identities();
            identities.AddHandleId(Handle, 1);
            // A handle bound to an id with no entry resolves to nothing until an entry takes that
            // id.
            Assert.Null(identities.FindKeyByHandle(Handle));

            ReportEntry first = Entry("a", "A");
            identities.AddId(first, 1);
            Assert.Same(first, identities.FindKeyByHandle(Handle));

            identities.AddId(Entry("b", "B"), 2);
            identities.AddHandleId(Handle, 2);
            // Rebinding the handle to another id keeps the first entry it resolved to.
            Assert.Same(first, identities.FindKeyByHandle(Handle));
        }

        /// <summary>
        /// Plain overrides make each part of the formatted output readable in the assertions.
        /// </summary>
        private sealed class PlainFormatter : ErrorMessageFormatter
        {
            protected override string FormatDetailed(ReportEntry entry) => entry.GetEntryTitle();

            protected override string FormatBrief(ReportEntry entry) => entry.GetEntryKey();

            protected override string FormatLocation(string location) => "@" + location;
        }
    }
}
