/*
 * Saves each converted game result as an XML file whose name comes from the result's KxkwHLKYhm
 * value, merging later results with the same name into the existing file. Save either writes new
 * content directly, with the status set through ApplyStatus if rUrFeGdIVG is true, or merges it
 * into a prior document. The prior document comes from the savedDocuments cache or from disk. Save
 * copies summary and amount values into it, appends the new Game node, optionally recomputes
 * status, then caches and rewrites the file. ClearCache empties the cache so the next merge
 * reloads from disk.
 */
using System;
using zAdyn1eLMHMsiMR6Zf7;
using System.Xml;
using r7Ls5heUXGyvJsEboZ0;
using System.IO;
using zvdsAbILgDnCa7qK2BU;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using RM6G84efXb4mMKNAuPr;
using Microsoft.Practices.ServiceLocation;
using MiPGDuI0VdhKHfxQxpN;

namespace Persistence2
{
    /// <summary>
    /// Default implementation of a handler to save converted data to  storage.
    /// </summary>
    internal class GameFileStore : IYZ435ed9M2soJ2Zvf5
    {
        /// <summary>
        /// Keyed by full file path and holding the merged document last written there. Only the
        /// merge branch of Save fills it, so a file written the first time is read back from disk
        /// on its next save.
        /// </summary>
        private ConcurrentDictionary<string, XmlDocument> savedDocuments;
        /// <summary>
        /// Initializes a new instance of the <see cref="GameFileStore"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameFileStore()
        {

            this.savedDocuments = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Xml.XmlDocument>();
        }


        /// <summary>
        /// Gets the file output path.
        /// </summary>
        /// <value>
        /// The file output path.
        /// </value>
        protected virtual string OutputPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Virtual, so a derived store can redirect both the directory check and the file
                // paths built in Save.
                return ("f:\\user1\\VNS11Dealer\\HandData");
            }
        }

        /// <summary>
        /// the implemented save method.
        /// </summary>
        /// <param name="convertedResult">an object <see cref="SaXVxweNNiffVqV5ppM"/> </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(SaXVxweNNiffVqV5ppM convertedResult)
        {
            // A null result is ignored without logging.
            if (convertedResult == null)
            {
                return;
            }
            // The timestamp format uses hyphens instead of colons so it is valid in a file name.
            // Results whose values format to the same second share one file and are merged.
            var savedPath = Path.Combine(OutputPath, string.Format("d{0:yyyy-MM-ddTHH-mm-ss}.xml", convertedResult.KxkwHLKYhm()));
            try
            {
                // The directory is created before any read or write, so the File calls below do
                // not fail on a missing folder.
                var d = new DirectoryInfo(OutputPath);
                if (!d.Exists)
                {
                    d.Create();
                }
                // Null means the path is neither cached nor on disk.
                XmlDocument savedDocument = this.GetSavedDocument(savedPath);
                if (savedDocument == null)  //this is a new hand
                {
                    // When rUrFeGdIVG is true the content is passed through ApplyStatus, which
                    // returns the original text unchanged if it cannot be parsed.
                    if (convertedResult.rUrFeGdIVG())
                    {
                        convertedResult.WnFwhYsSZK(this.ApplyStatus(convertedResult.kLQwCgYyF5()));
                    }
                    // The first write does not add the document to the cache.
                    File.WriteAllText(savedPath, convertedResult.kLQwCgYyF5());
                    miK2UDIda2mnPLEroGu.Info(YarJMVIWy6d4bTlAewh.S0nUck0B0D(), ("The saved data is located: " + savedPath + ""));
                    return;
                }

                // A null XmlResolver stops external references from being resolved.
                // PreserveWhitespace keeps the incoming formatting.
                var xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                xml.LoadXml(convertedResult.kLQwCgYyF5());
                // Only the first Game element of the new result is appended.
                var newGame = xml.SelectSingleNode("//Game");
                var winningsSummary = xml.SelectSingleNode("//BoardStart/WinningsSummary");
                var collectedAmount = xml.SelectSingleNode("//BoardStart/CollectedAmount");
                // This matches the first CollectedAmount anywhere in the document, which can be
                // the same node as the BoardStart one if that comes first.
                var collectedAmount2 = xml.SelectSingleNode("//CollectedAmount");

                var oldWinningsSummary = savedDocument.SelectSingleNode("//BoardStart/WinningsSummary");
                var oldCollectedAmount = savedDocument.SelectSingleNode("//BoardStart/CollectedAmount");
                var oldCollectedAmount2 = savedDocument.SelectSingleNode("//CollectedAmount");
                // Both summary and amount must exist in old and new documents, or neither is
                // copied.
                if (winningsSummary != null && collectedAmount != null &&
                    oldWinningsSummary != null && oldCollectedAmount != null)
                {
                    // The old values are overwritten with the new result's values so the saved
                    // file reflects the latest totals.
                    if (!oldWinningsSummary.InnerText.Equals(winningsSummary.InnerText))
                    {
                        oldWinningsSummary.InnerText = winningsSummary.InnerText;
                    }

                    if (!oldCollectedAmount.InnerText.Equals(collectedAmount.InnerText))
                    {
                        oldCollectedAmount.InnerText = collectedAmount.InnerText;
                    }
                }

                if (collectedAmount2 != null &&
                oldCollectedAmount2 != null && !collectedAmount2.InnerText.Equals(oldCollectedAmount2.InnerText, StringComparison.InvariantCulture))
                {
                    oldCollectedAmount2.InnerText = collectedAmount2.InnerText;
                }


                // ImportNode makes a deep copy owned by savedDocument. Appending a node from
                // another document without importing throws.
                var importedNode = savedDocument.ImportNode(newGame, true);
                // The game becomes the last child of the root, so games accumulate in arrival
                // order.
                savedDocument.DocumentElement.AppendChild(importedNode);
                if (convertedResult.rUrFeGdIVG())
                {
                    // Status is computed over the whole merged document, not just the new game.
                    var status = this.DetermineStatus(savedDocument);
                    // re-assign the new document status node.
                    this.SetStatus(savedDocument, status);
                    // Final winnings are filled in only when OpmFQAPtDe is true and the computed
                    // status is 1.
                    if (convertedResult.OpmFQAPtDe() && status == 1)
                    {
                        this.SetFinalWinnings(savedDocument);
                    }
                }

                // The cache now holds this instance, so the next save for the path merges into it
                // without reloading the file.
                this.savedDocuments.AddOrUpdate(savedPath, savedDocument, (key, existing) => savedDocument);
                File.WriteAllText(savedPath, savedDocument.InnerXml);
            }
            catch (Exception cex)
            {
                // Any failure is logged with the KxkwHLKYhm value and swallowed, so callers are
                // not told the save failed.
                miK2UDIda2mnPLEroGu.Error(YarJMVIWy6d4bTlAewh.S0nUck0B0D(), this, string.Format("An error while saving the Game details: {0}", convertedResult.KxkwHLKYhm()), cex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearCache()
        {
            // Subsequent saves read existing files from disk again.
            this.savedDocuments.Clear();
        }


        /// <summary>
        /// Gets the saved hand reference from the local dictionary or file.
        /// </summary>
        /// <param name="savedPath">a <see cref="string"/> object</param>
        /// <returns>an <see cref="XmlDocument"/> object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlDocument GetSavedDocument(string savedPath)
        {
            // The cached copy takes precedence over the file on disk.
            if (this.savedDocuments.ContainsKey(savedPath))
            {
                return this.savedDocuments[savedPath];
            }

            if (File.Exists(savedPath))
            {
                var xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                // The loaded document is not cached here. Save caches it after merging.
                xml.Load(savedPath);
                return xml;
            }

            return null;
        }

        /// <summary>
        /// Determines the status of the hand based on the contents of the hand.
        /// </summary>
        /// <param name="content">a <see cref="string"/> object</param>
        /// <returns>a <see cref="string"/> object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ApplyStatus(string content)
        {
            // Parsing, status lookup or status writing errors are logged, and the original content
            // is returned.
            try
            {
                var xml = new XmlDocument();
                xml.PreserveWhitespace = true;
                xml.XmlResolver = null;
                xml.LoadXml(content);
                var status = this.DetermineStatus(xml);
                this.SetStatus(xml,  status);

                return xml.InnerXml;
            }
            catch (Exception cex)
            {
                miK2UDIda2mnPLEroGu.Error(YarJMVIWy6d4bTlAewh.S0nUck0B0D(), this, "An error occured while processing game information.", cex);
            }

            return content;
        }


        /// <summary>
        /// Determines the status of this hand based on the contents of the hand.
        /// </summary>
        /// <param name="document">an <see cref="XmlDocument"/> object</param>
        /// <returns>an <see cref="int"/> value</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int DetermineStatus(XmlDocument document)
        {
            // The service is resolved from the global ServiceLocator on every call, so a
            // registration for O7S5kme1sReDvtpVhYp must exist before saving.
            return ServiceLocator.Current.GetInstance<O7S5kme1sReDvtpVhYp>().GGBvIoiPLA(document);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStatus(XmlDocument document, int status)
        {
            // Only the first status element anywhere is updated. Without one, the status is
            // silently not recorded.
            var statusNode = document.SelectSingleNode("//status");
            if (statusNode != null)
            {
                statusNode.InnerText = status.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFinalWinnings(XmlDocument document)
        {
            // If either node is missing the document is left unchanged. Otherwise the first
            // TotalWin text is copied into WinningsSummaryFinal.
            var winningSummary = document.SelectSingleNode("//BoardStart/WinningsSummaryFinal");
            var totalWin = document.SelectSingleNode("//TotalWin");
            if (totalWin == null || winningSummary == null)
            {
                return;
            }

            winningSummary.InnerText = totalWin.InnerText;
        }
    }
}
