using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using App.Feeds.Cash;
using App.Feeds.Tournament;
using App.Hands.Receiving;
using CommonServiceLocator;
using Components;
using Documents;
using Lifecycle;
using PipeTransport;
using Xunit;
using static NortaZa.Tests.Feed;

namespace NortaZa.Tests
{
    public class FeedTests : TestBase
    {
        /// <summary>
        /// Converters are created from the receiver's work, which the tests wait on with WaitFor,
        /// so the queue must be concurrent.
        /// </summary>
        private readonly ConcurrentQueue<RecordingConverter> converters = new ConcurrentQueue<RecordingConverter>();

        private static void Send(string pipeName, params object[] messages)
        {
            // Each Send is its own client connection, so two Sends are two clients.
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                // Connect throws after 5000 ms if no server is listening.
                pipe.Connect(5000);
                foreach (object message in messages)
                {
                    // The newlines of XElement's indented text are removed, and each message ends
                    // in a NUL byte that delimits it on the pipe.
                    byte[] bytes = Encoding.UTF8.GetBytes(message.ToString().Replace(Environment.NewLine, string.Empty) + "\0");
                    pipe.Write(bytes, 0, bytes.Length);
                }
            }
        }

        [Fact]
        public void CashFeedGroupsEachClientsMessagesForTheConverterUntilStopped()
        {
            var group = new ComponentGroup().Configure<ICashFeedService>().Configure<ITournamentFeedService>();
            group.Start();
            XElement[] hand = CashHand();
            // Only the first client opens with a session message, which is logged as an unknown
            // data type and not converted.
            Send(Constants.CashPipeName, "<Session type=\"cash\" />", hand[0], hand[1], hand[2]);
            Send(Constants.CashPipeName, hand[0], hand[1], hand[2]);
            // The test waits until both hands are logged before Stop, so Stop cannot cut off a
            // hand still in flight.
            WaitFor(() => Logged(S(31798)) >= 2);
            group.Stop();

            Assert.Equal(1, Logged(Constants.UnknownDataType + "cash"));
            // Both hands reached the converter, which stops them at the licence check.
            Assert.Equal(2, Logged(S(31798)));
            Assert.False(ServiceLocator.Current.GetInstance<ICashFeedService>().GetIsActive());
        }

        [Fact]
        public void TournamentFeedFillsTheTournamentCache()
        {
            var feed = ServiceLocator.Current.GetInstance<ITournamentFeedService>();
            feed.Start();
            // The tournament is keyed by name, "77" and "11".
            Send(Constants.TournamentPipeName, new XElement("ScreenNames", new XElement("ScreenName", A(30116, "Sunday Special"), A(32326, "77"), A(32348, "11"))));
            var cache = ServiceLocator.Current.GetInstance<CacheBase>();
            WaitFor(() => cache.FindTournament("Sunday Special", "77", "11") != null);
            feed.Stop();

            Assert.NotNull(cache.FindTournament("Sunday Special", "77", "11"));
            // A different second key with a null third finds nothing.
            Assert.Null(cache.FindTournament("Sunday Special", "78", null));
        }

        private MessageReceiver Receiver()
        {
            // The factory is registered before the receiver exists, so every converter the
            // receiver asks for is recorded.
            Registry.Add<ConverterBase>(() =>
            {
                var converter = new RecordingConverter();
                converters.Enqueue(converter);
                return converter;
            });
            var receiver = new MessageReceiver();
            receiver.Initialize(new PipeServerModule());
            return receiver;
        }

        private static void Handle(MessageReceiver receiver, params object[] messages)
        {
            foreach (object message in messages)
            {
                receiver.HandleMessage(Encoding.UTF8.GetBytes(message.ToString()));
            }
        }

        [Fact]
        public void SummaryMessagesAreGroupedInThreesAndSessionMessagesOnlyLogged()
        {
            var receiver = Receiver();
            XElement[] hand = CashHand();
            // The session message is only logged. The first three messages form one group, and the
            // trailing hand[0], hand[1] is an open group that yields no converter.
            Handle(receiver, "<Session type=\"cash\" />", hand[0], hand[1], hand[2], hand[0], hand[1]);
            WaitFor(() => converters.Count > 0);

            Assert.Equal(1, Logged(Constants.UnknownDataType + "cash"));
            RecordingConverter converter = Assert.Single(converters);
            // Both sides are compared as parsed trees, so the receiver must wrap the group in the
            // same order Feed.Wrap does.
            Assert.True(XNode.DeepEquals(XDocument.Parse(Wrap(hand)), XDocument.Parse(converter.Xml)));
        }

        [Fact]
        public void TotalsStartMessageDiscardsTheOpenGroup()
        {
            var receiver = Receiver();
            XElement[] hand = CashHand();
            XElement otherTable = CashTable(new XAttribute("other", "yes"));
            // The second table message opens a new group and drops the open hand[0], hand[1]. Only
            // otherTable, hand[1], hand[2] reach a converter.
            Handle(receiver, hand[0], hand[1], otherTable, hand[1], hand[2]);
            WaitFor(() => converters.Count > 0);

            RecordingConverter converter = Assert.Single(converters);
            Assert.True(XNode.DeepEquals(XDocument.Parse(Wrap(new[] { otherTable, hand[1], hand[2] })), XDocument.Parse(converter.Xml)));
        }

        [Fact]
        public void HandCompletedRecordIsTakenForTheHandOfItsSequenceNumber()
        {
            var receiver = Receiver();
            XElement[] hand = CashHand("1001");
            // Of the two HandCompleted records, only the one whose sequence equals the hand id,
            // 1001, is handed to the converter.
            Handle(receiver, "<HandCompleted sequence=\"999\" />", "<HandCompleted sequence=\"1001\" />", hand[0], hand[1], hand[2]);
            WaitFor(() => converters.Count > 0);

            Assert.Equal("1001", Assert.Single(converters).Button.Attribute(Constants.KeyHandSequenceNumber).Value);
        }

        [Fact]
        public void ComponentGroupRaisesStateChangedOnlyWhenNoComponentIsActive()
        {
            // These fakes raise StateChanged on every Start and Stop, so the count below shows
            // only what the group forwards.
            FakeComponent cash = new FakeComponent(), tournament = new FakeComponent();
            Registry.Add<ICashFeedService>(() => cash);
            Registry.Add<ITournamentFeedService>(() => tournament);
            var group = new ComponentGroup().Configure<ICashFeedService>().Configure<ITournamentFeedService>();
            int raised = 0;
            group.AddStateChanged((sender, e) => raised++);

            group.Start();
            Assert.True(group.GetIsActive());
            // Starting raises nothing.
            Assert.Equal(0, raised);
            cash.Stop();
            // Stopping one component raises nothing while the other is still active.
            Assert.Equal(0, raised);
            tournament.Stop();
            Assert.Equal(1, raised);
        }

        private sealed class RecordingConverter : ConverterBase
        {
            public string Xml;
            public XElement Button;

            public void Initialize(string xml) => Xml = xml;

            /// <summary>
            /// Reads the hand id by the same placeholder names Feed.Hand writes.
            /// </summary>
            public string HandId() => XDocument.Parse(Xml).Descendants(S(31342)).First().Attribute(S(29856)).Value;

            public void SetButtonElement(XElement buttonElement) => Button = buttonElement;

            public PageDocument BuildDocument() => null;
        }

        private sealed class FakeComponent : ICashFeedService, ITournamentFeedService
        {
            private bool active;
            private EventHandler stateChanged;

            public void Start() => Set(true);

            public void Stop() => Set(false);

            private void Set(bool value)
            {
                active = value;
                stateChanged?.Invoke(this, EventArgs.Empty);
            }

            public bool GetIsActive() => active;

            public void AddStateChanged(EventHandler handler) => stateChanged += handler;

            public void RemoveStateChanged(EventHandler handler) => stateChanged -= handler;
        }
    }
}
