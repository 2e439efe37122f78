/*
 * Assembles hand records from pipe messages and saves them through a writer chosen by settings.
 * HandleMessage decodes, trims and optionally logs each message, then routes it. Hand-completed
 * XML is parsed and cached by sequence number, while other text is grouped in threes. When a group
 * completes, a thread-pool task waits two seconds and converts the grouped XML. It attaches the
 * cached element with the same hand id if there is one, then builds and saves the document.
 */
namespace App.Hands.Receiving
{
    using NortaZa;
    using Diagnostics2;
    using Errors;
    using CommonServiceLocator;
    using Persistence;
    using PipeTransport;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    internal class MessageReceiver : ReceiverBase, IHandReceiver, MessageSink, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Static, so one lock is shared by all instances even though each instance has its own
        /// _cachedHands.
        /// </summary>
        private static readonly object _cachedHandsLock = new object();
        /// <summary>
        /// Parsed hand-completed elements waiting for a summary; an entry leaves only when a
        /// converted summary matches its hand id.
        /// </summary>
        private readonly List<PendingHand> _cachedHands = new List<PendingHand>();
        /// <summary>
        /// Messages of the group being collected, touched only on the thread calling HandleMessage.
        /// </summary>
        private readonly List<string> _cachedInfo = new List<string>();
        private PipeHandler _appLogger;
        private bool _isLoggingEnabled;

        #endregion Private Fields

        #region Public Methods

        public void Initialize(PipeServerModule module)
        {
            _appLogger = module.Handler();
            _isLoggingEnabled = AppSettings.GetIsLoggingEnabled();
        }

        public void HandleMessage(byte[] socketData)
        {
            try
            {
                var pokerData = Encoding.UTF8.GetString(socketData).Replace("\0", string.Empty);

                var trimPokerData = TrimSocketData(pokerData);

                if (_appLogger != null && _isLoggingEnabled)
                {
                    _appLogger.LogMessage(trimPokerData);
                }

                // A hand-completed message ends here once cached and is never passed to the
                // grouping.
                if (CacheHandCompleted(trimPokerData)) return;

                string dataToBeSaved;
                // Returns early until the third grouped message arrives.
                if (!TryGroupSummary(trimPokerData, out dataToBeSaved)) return;

                Task.Run(() =>
                {
                    // Waiting before the lookup lets a hand-completed message that arrives shortly
                    // after the third summary message still be found in the cache.
                    Task.Delay(2000).Wait();

                    var converter = ServiceLocator.Current.GetInstance<ConverterBase>();
                    converter.Initialize(dataToBeSaved);

                    lock (_cachedHandsLock)
                    {
                        var cachedHand = _cachedHands.FirstOrDefault(x => x.Hand == converter.HandId());

                        // With no cached element for this hand id, the document is built without
                        // the button element.
                        if (cachedHand != null && cachedHand.GetElement() != null)
                        {
                            converter.SetButtonElement(cachedHand.GetElement());
                            _cachedHands.Remove(cachedHand);
                        }
                    }

                    var outputData = converter.BuildDocument();

                    var outputFormat = AppSettings.GetOutputFormat();
                    var database = AppSettings.GetDatabase();

                    // The writer is resolved by a key built from the database and output format
                    // settings, both read again for each hand.
                    var outputWriter = ServiceLocator.Current.GetInstance<IResultWriter>(ParserFactory.GetServiceKey(database, outputFormat));

                    outputWriter.Save(outputData);
                });
            }
            catch (Exception ex)
            {
                // Only failures on the calling thread land here; errors inside the task are not
                // caught by this block.
                Log2.Error(LogSource.GetCurrentMethod(), this, Constants.PokerUpdateError, ex);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns true only when the message starts with the hand-completed key and parses as XML
        /// carrying the sequence attribute. A parse failure or a missing attribute is logged and
        /// returns false, so the message then goes through TryGroupSummary.
        /// </summary>
        private bool CacheHandCompleted(string socketData)
        {
            // Empty input and messages without the hand-completed prefix are left for TryGroupSummary.
            if (string.IsNullOrWhiteSpace(socketData) || !socketData.StartsWith(Constants.KeyHandCompleted, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            try
            {
                XElement root = XDocument.Parse(socketData).Root;
                string handSeq = root.Attribute(Constants.KeyHandSequenceNumber).Value;

                var pendingHand = new PendingHand()
                {
                    Hand = handSeq
                };
                pendingHand.SetElement(root);

                lock (_cachedHandsLock)
                {
                    _cachedHands.Add(pendingHand);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log2.Error(LogSource.GetCurrentMethod(), this, Constants.SocketDataException, ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true with the three held messages wrapped in the hand start and end tags.
        /// Session messages are logged and dropped. A totals header that arrives while messages are
        /// held restarts the group with itself, but with an empty list it is added normally.
        /// </summary>
        private bool TryGroupSummary(string socketData, out string partialXmlData)
        {
            partialXmlData = string.Empty;

            // early return from due to null or invalid data
            if (string.IsNullOrWhiteSpace(socketData))
            {
                return false;
            }

            if (socketData.StartsWith(Constants.KeySession, StringComparison.OrdinalIgnoreCase))
            {
                string sessionType = null;

                // Example: a six-character marker found at index 10 puts the value start at 16,
                // and a ValueEnd at 20 yields a four-character session type.
                int firstDoubleQuoteIndex = socketData.IndexOf(Constants.SessionTypeMarker, StringComparison.OrdinalIgnoreCase) + Constants.SessionTypeMarker.Length;

                // IndexOf gives -1 when the marker is missing, which leaves the index one short of
                // the marker's length.
                if (firstDoubleQuoteIndex >= Constants.SessionTypeMarker.Length)
                {
                    int secondDoubleQuoteIndex = socketData.IndexOf(Constants.ValueEnd, firstDoubleQuoteIndex, StringComparison.OrdinalIgnoreCase);

                    if (secondDoubleQuoteIndex > 0)
                    {
                        sessionType = socketData.Substring(firstDoubleQuoteIndex, secondDoubleQuoteIndex - firstDoubleQuoteIndex);
                    }
                }

                sessionType = sessionType ?? socketData;

                Log2.Debug(LogSource.GetCurrentMethod(), Constants.UnknownDataType + sessionType);

                return false;
            }

            if (socketData.StartsWith(Constants.KeyTournamentInfoStartForTotals, StringComparison.OrdinalIgnoreCase) && _cachedInfo.Count > 0)
            {
                _cachedInfo.Clear();
                _cachedInfo.Add(socketData);

                if (AppSettings.GetIsLoggingEnabled())
                {
                    // The id comes from the tournament id attribute when KeyTournamentId appears
                    // after position zero, otherwise from the table id, using the same
                    // marker-to-ValueEnd cut.
                    string keyId = (socketData.IndexOf(Constants.KeyTournamentId, StringComparison.OrdinalIgnoreCase)) > 0 ? Constants.KeyTournamentIdAttribute : Constants.KeyTableId;

                    int firstPosition = socketData.IndexOf(keyId, StringComparison.OrdinalIgnoreCase) + keyId.Length;
                    string id = string.Empty;
                    if (firstPosition >= keyId.Length)
                    {
                        int secondPosition = socketData.IndexOf(Constants.ValueEnd, firstPosition, StringComparison.OrdinalIgnoreCase);

                        if (secondPosition > 0)
                        {
                            id = socketData.Substring(firstPosition, secondPosition - firstPosition);
                        }
                    }
                    Log2.Debug(LogSource.GetCurrentMethod(), Constants.TournamentCleared + id + Constants.TournamentClearedEnd);
                }

                return false;
            }

            // add to the list
            _cachedInfo.Add(socketData);

            // and if the list size is 3 we can stop collecting
            if (_cachedInfo.Count == 3)
            {
                var message = new StringBuilder();
                message.AppendLine(Constants.HandStartTag);

                // Example: a totals header, a summary and a line starting with
                // KeyTournamentInfoEnd become start tag, header, results-open, summary,
                // results-close, end line, end tag.
                _cachedInfo.ForEach(delegate (string summary)
                {
                    if (!summary.StartsWith(Constants.KeyTournamentInfoStartForTotals, StringComparison.OrdinalIgnoreCase)
                        && !summary.StartsWith(Constants.KeyTournamentInfoEnd))
                    {
                        message.AppendLine(Constants.ResultsTagOpen);
                        message.AppendLine(summary);
                        message.AppendLine(Constants.ResultsTagClose);
                    }
                    else
                    {
                        message.AppendLine(summary);
                    }
                });

                message.AppendLine(Constants.HandEndTag);

                partialXmlData = message.ToString();

                // reinitialize the list
                _cachedInfo.Clear();

                // send data forward
                return true;
            }

            return false;
        }

        public void Dispose()
        {
        }

        #endregion Private Methods

        /// <summary>
        /// Pairs a hand sequence number with its parsed hand-completed root element.
        /// </summary>
        private class PendingHand
        {
            private string _hand;
            private XElement _element;

            public string Hand { get => _hand; set => _hand = value; }
            public XElement GetElement() => _element;
            public void SetElement(XElement element) => _element = element;
        }
    }
}
