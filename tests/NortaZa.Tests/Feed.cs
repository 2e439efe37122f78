using System.Linq;
using System.Xml.Linq;
using HandHistoryImport;
using Documents;
using NortaZa;
using Resources;

namespace NortaZa.Tests
{
    /// <summary>
    /// Builds the poker client's messages in the placeholder names that the converter reads.
    /// </summary>
    internal static class Feed
    {
        /// <summary>
        /// Element and attribute names are read from the string table by id, the same names the
        /// converter reads. Tests never write them out.
        /// </summary>
        public static string S(int id) => StringTable.GetString(id);

        public static XElement E(int id, params object[] content) => new XElement(S(id), content);

        public static XAttribute A(int id, object value) => new XAttribute(S(id), value);

        /// <summary>
        /// A null name leaves the name element without its attribute, because XElement ignores null
        /// content.
        /// </summary>
        public static XElement Seat(int seat, string name, decimal chips) => E(33322, A(32010, seat), E(55408, name == null ? null : A(55432, name)), E(55452, A(55466, chips)));

        /// <summary>An action event: its type id (such as 34404 for a small blind), amount and dead money.</summary>
        public static XElement Act(int seat, int type, decimal? sum = null, decimal? dead = null) => E(34170, A(32104, seat), E(type, sum == null ? null : A(32116, sum), dead == null ? null : A(34334, dead)));

        public static XElement Board(int type, params string[] cards) => E(type, cards.Select(card => E(34228, card)));

        public static XElement Pocket(int seat, params string[] cards) => E(33196, E(33322, A(32010, seat), cards.Select(card => E(34228, card))));

        public static XElement Win(int seat, decimal amount) => E(32070, E(32088, A(32104, seat), A(32116, amount)));

        /// <summary>
        /// The 0.5 and 1 here are the blinds the rendered title shows.
        /// </summary>
        public static XElement CashTable(params object[] gameInfo) => E(31314, A(30104, "Table One"), A(32010, "4711"), A(31382, "cash"), E(31394, A(33784, S(33828)), A(33796, S(34036)), gameInfo), E(32132, A(32156, "0.5"), A(32180, "1")));

        public static XElement TournamentTable(params object[] gameInfo) => E(31314, A(30104, "Table Seven"), A(32010, "99"), A(31382, S(30068)), E(31420, A(30116, "Sunday Special"), A(31382, S(30068)), A(33784, S(33828)), A(33796, S(34036)), gameInfo));

        public static XElement Hand(string id, int dealer, int hero, XElement[] seats, params object[] content) => E(31342, A(29856, id), A(33102, 1700000000), E(33704, A(33718, 6), A(33734, dealer), A(33750, hero), seats), content);

        public static XElement Events(params object[] events) => E(31364, E(33758), E(32236), events);

        /// <summary>
        /// In CashHand the dealer is client seat 0 (Alice) and the hero is seat 1.
        /// </summary>
        public static XElement[] ThreeSeats(decimal aliceChips = 100m, decimal heroChips = 100m) => new[] { Seat(0, "Alice", aliceChips), Seat(1, "Hero", heroChips), Seat(2, "Bob", 100m) };

        /// <summary>The sample cash hand of stubs/messages: table, hand and events messages.</summary>
        public static XElement[] CashHand(string id = "1001") => new[]
        {
            CashTable(),
            Hand(id, 0, 1, ThreeSeats()),
            Events(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "Ah", "Kd"), Act(0, 34492, 3m), Act(1, 34346, 2.5m), Act(2, 34372),
                Board(33334, "2c", "7h", "Td"), Act(1, 34358), Act(0, 34506, 4m), Act(1, 34372), Act(0, 34240, 4m), Win(0, 6.65m))
        };

        /// <summary>The three messages as MessageReceiver wraps them.</summary>
        public static string Wrap(XElement[] messages) => Constants.HandStartTag + messages[0] + Constants.ResultsTagOpen + messages[1] + Constants.ResultsTagClose + messages[2] + Constants.HandEndTag;

        /// <summary>
        /// Converts behind the licence check: after Initialize, the initialized flag is set as a
        /// licensed run would set it.
        /// </summary>
        public static PageDocument Convert(XElement[] messages, XElement handCompleted = null)
        {
            var converter = new HandHistoryConverter();
            converter.Initialize(Wrap(messages));
            // SetInitialized is non-public, so it is called by reflection after Initialize.
            // Without it the converter stops at the licence check, as FeedTests logs.
            typeof(HandHistoryConverter).GetMethod("SetInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(converter, new object[] { true });
            // A null element is passed through when a test has no HandCompleted record.
            converter.SetButtonElement(handCompleted);
            return converter.BuildDocument();
        }
    }
}
