using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using CommonServiceLocator;
using Documents;
using Revisions;
using Persistence;
using Persistence2;
using Xunit;
using static NortaZa.Tests.Feed;

namespace NortaZa.Tests
{
    /// <summary>
    /// PageCache's paths are hidden, so each is its placeholder: an XPath such as "s34784" selects
    /// the document's root when the root has that name, and every document goes to s34598/s34668.
    /// </summary>
    public class StoreTests : TestBase
    {
        /// <summary>
        /// Holds the XML of every document passed to the revision counter, in call order.
        /// </summary>
        private readonly List<string> counted = new List<string>();

        private static string SavedFile => Path.Combine(S(34598), S(34668));

        private static PageDocument Page(object content, bool needsTransform = false)
        {
            var page = new PageDocument();
            page.SetContent(content.ToString());
            page.SetNeedsTransform(needsTransform);
            page.SetArticleId("42");
            return page;
        }

        private IResultWriter Writer()
        {
            // Registered before the PageCache is made, so it uses this counter.
            Registry.Add<IRevisionCounter>(() => new CountingRevisions(counted));
            Directory.CreateDirectory(S(34598));
            return new PageCache();
        }

        [Fact]
        public void OutputSettingSelectsTheStoreThatSavesAndMergesTheHands()
        {
            // Creates the folders Save writes to.
            PageCache.EnsureDirectories();
            var writer = ServiceLocator.Current.GetInstance<IResultWriter>(ParserFactory.GetServiceKey(AppSettings.GetDatabase(), AppSettings.GetOutputFormat()));
            var first = Convert(CashHand());
            writer.Save(first);
            // The second save merges into the file the first one wrote.
            writer.Save(Page(E(34784, new XAttribute("game", "2"))));

            XElement saved = XElement.Load(SavedFile);
            Assert.IsType<PageCache>(writer);
            Assert.Equal("session", saved.Name.LocalName);
            // The converted hand's game element is kept as converted, and the later article is
            // added beside it.
            Assert.Equal(XElement.Parse(first.GetContent()).Element("game").ToString(), saved.Element("game").ToString());
            Assert.Equal("2", saved.Element(S(34784)).Attribute("game").Value);
        }

        [Fact]
        public void FirstSaveWritesTheContentAsGivenAndRenumbersItWhenAsked()
        {
            var writer = Writer();
            writer.Save(Page(E(35212, "0")));
            // Without a transform the content is written as given and the counter is never called.
            Assert.Equal(E(35212, "0").ToString(), File.ReadAllText(SavedFile));
            Assert.Empty(counted);

            // Deleting the file makes the next save a first save again.
            File.Delete(SavedFile);
            writer.Save(Page(E(35212, "0"), needsTransform: true));
            // With a transform the content is renumbered with the counter's 3.
            Assert.Equal("<s35212>3</s35212>", File.ReadAllText(SavedFile));
        }

        [Fact]
        public void MergeAppendsTheArticleUnlessTheFileHoldsItAndCountsRevisionsAfterTheAppend()
        {
            var writer = Writer();
            File.WriteAllText(SavedFile, "<book />");
            writer.Save(Page(E(34784, "new"), needsTransform: true));
            Assert.Equal("<book><s34784>new</s34784></book>", File.ReadAllText(SavedFile));
            // The counter sees the document after the article is appended.
            Assert.Equal(new[] { "<book><s34784>new</s34784></book>" }, counted);

            // Cleared so the next save reads the file instead of the cached document.
            PageCache.ClearCache();
            File.WriteAllText(SavedFile, "<s35258 />");
            writer.Save(Page(E(34784, "new")));
            // A file that already holds the article is left unchanged.
            Assert.Equal("<s35258 />", File.ReadAllText(SavedFile));
        }

        /// <summary>
        /// A merge can't reach the header copy here (its XPaths select the root, which is the new
        /// article's), so the copy is called as Save calls it.
        /// </summary>
        [Fact]
        public void HeaderTextIsCopiedOnlyWhenBothDocumentsHoldItAndItDiffers()
        {
            XmlDocument Header(string xml)
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                return document;
            }
            void Copy(XmlDocument source, XmlDocument target) => typeof(PageCache).GetMethod("CopyNodeText", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { source, target, S(34800) });

            XmlDocument target = Header("<s34800>Old</s34800>");
            Copy(Header("<s34800>old</s34800>"), target);
            // The texts differ only in case, and that is enough for the text to be copied.
            Assert.Equal("old", target.DocumentElement.InnerText);
            Copy(Header("<other>new</other>"), target);
            // The source lacks the node, so nothing is copied.
            Assert.Equal("old", target.DocumentElement.InnerText);
        }

        [Fact]
        public void FailedSaveIsLoggedAndNotThrown()
        {
            var writer = Writer();
            File.WriteAllText(SavedFile, "<book />");
            // A page whose root is not an article fails to merge. The failure is logged, the file
            // is untouched, and nothing is thrown.
            writer.Save(Page(new XElement("notAnArticle")));

            Assert.Equal(1, Logged(S(34940)));
            Assert.Equal("<book />", File.ReadAllText(SavedFile));
        }

        [Fact]
        public void CachedDocumentIsPreferredToTheFileUntilTheCacheIsCleared()
        {
            var writer = Writer();
            File.WriteAllText(SavedFile, "<book />");
            writer.Save(Page(E(34784, "1")));
            File.WriteAllText(SavedFile, "<other />");
            // The cached document is merged, so the file's <other /> is overwritten.
            writer.Save(Page(E(34784, "2")));
            Assert.Equal("<book><s34784>1</s34784><s34784>2</s34784></book>", File.ReadAllText(SavedFile));

            PageCache.ClearCache();
            File.WriteAllText(SavedFile, "<other />");
            writer.Save(Page(E(34784, "3")));
            // After ClearCache the file is read again, so its root is kept.
            Assert.Equal("<other><s34784>3</s34784></other>", File.ReadAllText(SavedFile));
        }

        [Fact]
        public void RevisionCounterCountsEachChangedPlayerOncePlusTheCurrentRevision()
        {
            XElement Player(string id, params object[] attributes) => E(35346, A(30104, id), attributes);
            var document = new XmlDocument();
            document.LoadXml(E(35324,
                Player("a", A(35366, "out")),
                Player("b"),
                Player("c", A(35376, "1"), A(35386, "2")),
                Player("d", A(35376, "5"), A(35386, "5")),
                Player("", A(35366, "out")),
                Player("a", A(35366, "out"))).ToString());

            Assert.Equal(4, new RevisionCounter().CountRevisions(document));

            document.LoadXml(E(34784).ToString());
            // A document with no players counts only the current revision.
            Assert.Equal(1, new RevisionCounter().CountRevisions(document));
        }

        /// <summary>
        /// Returns 3 for every document, which is the number the renumbered first save shows.
        /// </summary>
        private sealed class CountingRevisions : IRevisionCounter
        {
            private readonly List<string> counted;

            public CountingRevisions(List<string> counted) => this.counted = counted;

            public int CountRevisions(XmlDocument document)
            {
                counted.Add(document.OuterXml);
                return 3;
            }
        }
    }
}
