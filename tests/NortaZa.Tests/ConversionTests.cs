/*
 * Passes hand records built by Feed through the converter and checks the XML document it produces:
 * seat numbering, action types, street-total amounts, cards, tournament data taken from the cache,
 * and the BodogPoker seat mapping. Game, Actions and Seats reduce a document to short strings, so
 * each assertion compares plain arrays. Other tests cover hands that stop before a document
 * exists: a refused licence, a missing serial, or an incomplete hand, each logged once.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonServiceLocator;
using Persistence;
using Xunit;
using static NortaZa.Tests.Feed;

namespace NortaZa.Tests
{
    public class ConversionTests : TestBase
    {
        /// <summary>
        /// Parses the converted content and returns its game element, which Actions and Seats then
        /// read.
        /// </summary>
        private static XElement Game(Documents.PageDocument document) => XDocument.Parse(document.GetContent()).Root.Element("game");

        /// <summary>
        /// Picks the one round whose no attribute equals the given number; Single throws if there
        /// is none or more than one. Each action is listed as "number player type sum", e.g. "4
        /// Hero 3 2.5".
        /// </summary>
        private static string[] Actions(XElement game, int round) => game.Elements("round").Single(r => (int)r.Attribute("no") == round).Elements("action")
            .Select(a => $"{a.Attribute("no").Value} {a.Attribute("player").Value} {a.Attribute("type").Value} {a.Attribute("sum").Value}").ToArray();

        /// <summary>
        /// Every player element in document order as "name seat", so the expected arrays also check
        /// player order.
        /// </summary>
        private static string[] Seats(XElement game) => game.Descendants("player").Select(p => p.Attribute("name").Value + " " + p.Attribute("seat").Value).ToArray();

        [Fact]
        public void UnregisteredProductStopsTheHandAtTheLicenceCheck()
        {
            // The licence check stops this cash hand: the refusal and S(31798) are each logged
            // once, and the HM2/IPoker writer puts nothing in Folder.
            var converter = ServiceLocator.Current.GetInstance<ConverterBase>();
            converter.Initialize(Wrap(CashHand()));
            ServiceLocator.Current.GetInstance<IResultWriter>(ParserFactory.GetServiceKey(DataBase.HM2, NortaZa.OutputFormat.IPoker)).Save(converter.BuildDocument());

            Assert.Equal(1, Logged("The licence server did not register Cash."));
            Assert.Equal(1, Logged(S(31798)));
            Assert.Empty(Directory.GetFileSystemEntries(Folder));

            // With an empty Tournaments serial, Initialize already logs the message, because the
            // assert runs before BuildDocument, which then returns null.
            Setting("TournamentsSerial", "");
            converter = ServiceLocator.Current.GetInstance<ConverterBase>();
            converter.Initialize(Wrap(new[] { TournamentTable(), Hand("7", 0, 1, ThreeSeats()), Events(Act(1, 34404, 5m), Win(1, 5m)) }));
            Assert.Equal(1, Logged("No serial or licence server is set for Tournaments."));
            Assert.Null(converter.BuildDocument());
        }

        [Fact]
        public void CashHandBecomesAnIPokerDocumentWithSeatsRotatedByTheHandCompletedRecord()
        {
            // The HandCompleted record supplies id 1001 and the hero's seat 0. Without it, as in
            // the last assert, seats follow the feed: Alice 1, Hero 2, Bob 3. With it, every feed
            // seat shifts down one before becoming one-based: Hero 1 to 0 to 1, Bob 2 to 1 to 2,
            // and Alice 0 wraps to seat 6.
            var document = Convert(CashHand(), new XElement("HandCompleted", new XAttribute("sequence", "1001"), A(34544, 0)));
            XElement game = Game(document);

            // Cash documents carry revision 6 and need no transform, unlike the tournament hand
            // below.
            Assert.Equal("1001", document.GetArticleId());
            Assert.Equal(6, document.GetRevision());
            Assert.False(document.GetNeedsTransform());
            Assert.Equal("Hero", XDocument.Parse(document.GetContent()).Root.Element("general").Element("nickname").Value);
            // Hero's seat 1 goes to the record's seat 0, and every seat moves with it (then one-based).
            Assert.Equal(new[] { "Alice 6", "Hero 1", "Bob 2" }, Seats(game));
            // Alice's win is the pot less rake: ExportTests renders this hand with a 7.0 pot and
            // 0.35 rake, and 7.0 − 0.35 = 6.65.
            Assert.Equal(new[] { "Alice 6.65", "Hero 0", "Bob 0" }, game.Descendants("player").Select(p => p.Attribute("name").Value + " " + p.Attribute("win").Value));
            Assert.Equal(new[] { "1 Hero 1 0.5", "2 Bob 2 1" }, Actions(game, 0));
            // ExportTests renders this same hand as Alice raising to 3, Hero calling 2.5 and Bob
            // folding. On the flop Hero checks, Alice bets 4 and Hero folds.
            Assert.Equal(new[] { "3 Alice 23 3", "4 Hero 3 2.5", "5 Bob 0 0" }, Actions(game, 1));
            Assert.Equal(new[] { "6 Hero 4 0", "7 Alice 5 4", "8 Hero 0 0" }, Actions(game, 2));
            // Cards are written suit first in upper case, with T as 10, so "Td" becomes "D10". The
            // flop has an empty player, hence the two spaces.
            Assert.Equal(new[] { "Pocket Hero HA DK", "Flop  C2 H7 D10" }, game.Descendants("cards").Select(c => c.Attribute("type").Value + " " + c.Attribute("player").Value + " " + c.Value));

            Assert.Equal(new[] { "Alice 1", "Hero 2", "Bob 3" }, Seats(Game(Convert(CashHand()))));
        }

        [Fact]
        public void TournamentHandTakesItsBuyInFromTheTournamentCacheAndMarksTheHeroEliminated()
        {
            // The cache entry and the hand share the value 77 under S(32326); that shared value is
            // how the hand gets the name "Sunday Special".
            ServiceLocator.Current.GetInstance<CacheBase>().Update(new XElement("ScreenNames", new XElement("ScreenName", A(30116, "Sunday Special"), A(32326, "77"), A(32010, "A1B2"))).ToString());
            XElement hand = Hand("2001", 0, 1, ThreeSeats(heroChips: 20m), E(32294, A(32326, "77")));
            var document = Convert(new[] { TournamentTable(), hand, Events(Act(1, 34404, 5m), Act(2, 34436, 10m), Pocket(1, "Qs", "Qh"), Act(0, 34492, 50m), Act(1, 34346, 15m), Act(2, 34372), Win(0, 75m)) });
            XElement general = XDocument.Parse(document.GetContent()).Root.Element("general");

            Assert.Equal("Sunday Special", general.Element("tournamentname").Value);
            Assert.Equal("41394", general.Element("tournamentcode").Value);
            Assert.Equal(S(32764), general.Element("buyin").Value);
            Assert.Equal(S(32786), general.Element("totalbuyin").Value);
            // Tournament documents need a transform, while the cash document does not.
            Assert.True(document.GetNeedsTransform());
        }

        [Fact]
        public void BodogPokerMapsSeatsOntoTenAndStraddlesOntoTheBigBlind()
        {
            // On BodogPoker, four players get seats 1, 3, 5 and 6. Carl's straddle event of 2m and
            // 1m becomes one action of the big blind's type with sum 2 + 1 = 3.
            Setting("OutputFormat", "BodogPoker");
            XElement[] seats = ThreeSeats().Concat(new[] { Seat(3, "Carl", 100m) }).ToArray();
            XElement game = Game(Convert(new[] { CashTable(), Hand("9", 0, 1, seats), Events(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Act(3, 34516, 2m, 1m), Pocket(1, "Ah", "Kd"), Act(0, 34372), Win(3, 3.5m)) }));

            Assert.Equal(new[] { "Alice 1", "Hero 3", "Bob 5", "Carl 6" }, Seats(game));
            Assert.Equal(new[] { "1 Hero 1 0.5", "2 Bob 2 1", "3 Carl 2 3" }, Actions(game, 0));
        }

        [Fact]
        public void StraddleWithDeadMoneyIsSplitIntoABigBlindAndTheStraddle()
        {
            XElement[] seats = ThreeSeats().Concat(new[] { Seat(3, "Carl", 100m) }).ToArray();
            XElement game = Game(Convert(new[] { CashTable(), Hand("9", 0, 1, seats), Events(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Act(3, 34516, 2m, 1m), Pocket(1, "Ah", "Kd"), Act(0, 34346, 2m), Act(3, 34492, 4m), Win(3, 3.5m)) }));

            // In the default format the same straddle splits into a big-blind action of 1 and a
            // separate Straddle action of 2. Carl's raise of 4 then adds to his live 2, giving 6,
            // not to 3.
            Assert.Equal(new[] { "1 Hero 1 0.5", "2 Bob 2 1", "3 Carl 2 1", "4 Carl Straddle 2" }, Actions(game, 0));
            // The straddler raises from the straddle's live 2, which holds no dead money.
            Assert.Equal(new[] { "5 Alice 3 2", "6 Carl 23 6" }, Actions(game, 1));
        }

        [Fact]
        public void RaiseAmountsBecomeStreetTotals()
        {
            // Raise events carry the amount added, and the document holds the player's street
            // total. Preflop Hero adds 6 to his 0.5 blind, giving 6.5. On the flop Bob adds 6 to
            // nothing, giving 6, and Hero adds 10 to his bet of 2, giving 12. Calls keep their own
            // amount, as Bob's 5.5 shows.
            XElement game = Game(Convert(new[] { CashTable(), Hand("9", 0, 1, ThreeSeats()), Events(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "Ah", "Kd"),
                Act(0, 34372), Act(1, 34492, 6m), Act(2, 34346, 5.5m), Board(33334, "2c", "7h", "Td"), Act(1, 34506, 2m), Act(2, 34492, 6m), Act(1, 34492, 10m), Act(2, 34372), Win(1, 27m)) }));

            Assert.Equal(new[] { "3 Alice 0 0", "4 Hero 23 6.5", "5 Bob 3 5.5" }, Actions(game, 1));
            Assert.Equal(new[] { "6 Hero 5 2", "7 Bob 23 6", "8 Hero 23 12", "9 Bob 0 0" }, Actions(game, 2));
        }

        [Fact]
        public void FastFoldHandWithoutResultGetsTheHeroFoldUnlessHeroHasAnUncalledAmountOrTheLargestBet()
        {
            // CashTable marked with A(31454, S(2162)) makes a fast-fold table, and these hands end
            // with no Win event.
            XElement[] FastFold(params object[] events) => new[] { CashTable(A(31454, S(2162))), Hand("9", 0, 1, ThreeSeats()), Events(events) };

            // Alice calls 1, Hero completes with 0.5 and nobody puts in more, so a hero fold is
            // appended as action 5 and the game number is logged once.
            XElement game = Game(Convert(FastFold(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "7h", "2c"), Act(0, 34346, 1m), Act(1, 34346, 0.5m))));
            Assert.Equal(new[] { "3 Alice 3 1", "4 Hero 3 0.5", "5 Hero 0 0" }, Actions(game, 1));
            Assert.Equal(1, Logged("Fast-fold game 9"));

            // When Hero's second event is the 34240 kind instead of a call, round 1 shows neither
            // it nor an added fold.
            game = Game(Convert(FastFold(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "7h", "2c"), Act(0, 34346, 1m), Act(1, 34240, 0.5m))));
            Assert.Equal(new[] { "3 Alice 3 1" }, Actions(game, 1));

            // Hero holds the largest bet, so hero did not fold.
            game = Game(Convert(FastFold(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "7h", "2c"), Act(0, 34372), Act(1, 34492, 2.5m))));
            // Hero adds 2.5 to the 0.5 blind; decimal addition keeps one decimal place, so the sum
            // reads "3.0".
            Assert.Equal(new[] { "3 Alice 0 0", "4 Hero 23 3.0" }, Actions(game, 1));
        }

        [Fact]
        public void RepeatedBoardIsKeptOnlyOnAMultiBoardTable()
        {
            // The local Hand hides Feed.Hand, so the feed's method is called by full name. The
            // hand deals two flops of the same kind.
            XElement[] Hand(params object[] gameInfo) => new[] { CashTable(gameInfo), Feed.Hand("9", 0, 1, ThreeSeats()), Events(Act(1, 34404, 0.5m), Act(2, 34436, 1m), Pocket(1, "Ah", "Kd"),
                Act(0, 34346, 1m), Act(1, 34346, 0.5m), Act(2, 34358), Board(33334, "2c", "7h", "Td"), Board(33334, "3c", "8h", "Jd"), Win(1, 3m)) };

            // With A(31478, S(31502)) on the table both flops are kept in order; without it only
            // one flop remains and S(33360) is logged once.
            Assert.Equal(new[] { "C2 H7 D10", "C3 H8 DJ" }, Game(Convert(Hand(A(31478, S(31502))))).Descendants("cards").Where(c => c.Attribute("type").Value == "Flop").Select(c => c.Value));
            Assert.Single(Game(Convert(Hand())).Descendants("cards"), c => c.Attribute("type").Value == "Flop");
            Assert.Equal(1, Logged(S(33360)));
        }

        [Fact]
        public void IncompleteHandIsLoggedAndNotConverted()
        {
            var converter = ServiceLocator.Current.GetInstance<ConverterBase>();
            // The event list starts with an extra E(33758) element. The converter logs S(31594),
            // never reaches S(31798), and returns no document.
            converter.Initialize(Wrap(new[] { CashTable(), Hand("9", 0, 1, ThreeSeats()), E(31364, E(33758), Act(1, 34404, 0.5m), Win(1, 0.5m)) }));

            Assert.Equal(1, Logged(S(31594)));
            Assert.Equal(0, Logged(S(31798)));
            Assert.Null(converter.BuildDocument());
        }

        [Fact]
        public void UnknownLimitAndGameAreLoggedAndDefaulted()
        {
            // Limit and game are given by name, and unknown names are each logged once with their
            // value while the document is still built. CashHand()[1] and [2] reuse the hand and
            // its events, with this table replacing the first element.
            XElement table = E(31314, A(30104, "Table One"), A(32010, "4711"), A(31382, "cash"), E(31394, A(33784, "Spread"), A(33796, "Pineapple")), E(32132, A(32156, "0.5"), A(32180, "1")));
            var document = Convert(new[] { table, CashHand()[1], CashHand()[2] });

            Assert.NotNull(document);
            Assert.Equal(1, Logged(S(33976) + "Spread"));
            Assert.Equal(1, Logged(S(34094) + "Pineapple"));
        }
    }
}
