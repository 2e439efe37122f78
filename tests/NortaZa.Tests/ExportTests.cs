/*
 * Tests the text export chain: a converted document is parsed by HandHistoryParser and rendered by
 * HandHistoryRenderer, and each HandHistoryUtils step used along the way is run on small hands
 * built here. Hand seats each distinct player in order of first action, with a stack of 100 and
 * blinds 1/2. Listed flattens actions to strings for comparison. Money put in is negative and
 * winnings positive. Further tests reach the file writer chosen by the output setting, and the HM2
 * seat normalisation through reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;
using NortaZa.HandHistories.Parsers;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
using HandHistoryFormatting;
using Persistence;
using Xunit;
using static NortaZa.Tests.Feed;
using HandActionType = HandHistories.Objects.Actions.HandActionType;

namespace NortaZa.Tests
{
    public class ExportTests : TestBase
    {
        /// <summary>
        /// Amount defaults to 0 and street to preflop, so blinds and preflop actions need neither.
        /// </summary>
        private static HandAction Act(string player, HandActionType type, decimal amount = 0m, Street street = Street.Preflop) => new HandAction(player, type, amount, street);

        /// <summary>A hand with blinds 1/2, its players seated from 1 in the order they first act.</summary>
        private static HandHistory Hand(params HandAction[] actions) => new HandHistory
        {
            GameDescription = new GameDescriptor { Limit = new Limit { SmallBlind = 1m, BigBlind = 2m } },
            Players = new PlayerList(actions.Select(a => a.PlayerName).Distinct().Select((name, i) => new Player { PlayerName = name, SeatNumber = i + 1, StartingStack = 100m })),
            HandActions = actions.ToList(),
            CommunityCards = new BoardCards(new Card[0])
        };

        /// <summary>
        /// Each action as "player type amount", e.g. "A UNCALLED_BET 6".
        /// </summary>
        private static string[] Listed(HandHistory hand) => hand.HandActions.Select(a => $"{a.PlayerName} {a.HandActionType} {a.Amount}").ToArray();

        [Fact]
        public void ConvertedHandIsParsedAndRenderedAsATextHandHistory()
        {
            var document = Convert(CashHand(), new System.Xml.Linq.XElement("HandCompleted", new System.Xml.Linq.XAttribute("sequence", "1001"), A(34544, 0)));
            // Renders the parsed hand and splits it into lines so that they can be compared by
            // index.
            string[] text = new HandHistoryRenderer("Site").FormatHandHistory(new HandHistoryParser().ParseFullHandHistory(document.GetContent(), null, false, false))
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // S(2644) is the text the renderer puts before every amount.
            string money = S(2644);
            Assert.Equal("Site Hand #1001: 德州扑克(无限注) (0.5/1) - 2023/11/14 22:13:20 ET", text[0]);
            // Skips the header and the line after it. Seats appear in order 1, 2, 6 after the
            // rotation shown in ConversionTests. Alice's unmatched flop bet of 4 is returned as an
            // uncalled bet instead of entering the pot.
            Assert.Equal(new[] { "Seat 1Hero (" + money + "100) ", "Seat 2Bob (" + money + "100) ", "Seat 6Alice (" + money + "100) ",
                "Hero  small blind " + money + "0.5", "Bob  big blind " + money + "1", "*** HOLE CARDS ***", "Dealt to Hero [Ah Kd]",
                "Alice  raises " + money + "2 to " + money + "3", "Hero  calls " + money + "2.5", "Bob  folds", "*** FLOP ***[2c 7h Td]",
                "Hero  checks", "Alice  bets " + money + "4", "Hero  folds", "Uncalled bet (" + money + "4.0) returned to Alice", "*** SUMMARY ***" }, text.Skip(2).Take(16));
            Assert.Contains("Alice collected " + money + "6.65", text);
            // Hero's 0.5 + 2.5, Bob's 1 and Alice's 3 make a pot of 7.0, since Alice's 4 was
            // returned. The rake of 0.35 is that pot less Alice's 6.65.
            Assert.Contains("Total pot " + money + "7.0 | Rake " + money + "0.35", text);
            Assert.Contains("Board [2c 7h Td]", text);
        }

        [Fact]
        public void TextExportOfTheOutputSettingWritesTheHandTitledByItsId()
        {
            // Under BodogPoker, the writer for the configured database and format is the file
            // exporter. It titles the document by hand id and writes the text to S(34668) in
            // folder S(34628).
            Setting("OutputFormat", "BodogPoker");
            var writer = ServiceLocator.Current.GetInstance<IResultWriter>(ParserFactory.GetServiceKey(AppSettings.GetDatabase(), AppSettings.GetOutputFormat()));
            var document = Convert(CashHand());
            writer.Save(document);

            Assert.IsType<ResultExport.ResultFileExporter>(writer);
            Assert.StartsWith("Quarefen Hand #1001: Table ", document.GetOwnerName());
            string text = File.ReadAllText(Path.Combine(S(34628), S(34668)));
            Assert.StartsWith(S(30272) + " Hand #1001: 德州扑克(无限注) (0.5/1)", text);
            Assert.Contains("Alice collected " + S(2644) + "6.65", text);
        }

        [Fact]
        public void UncalledBetIsTheTopContributionLessTheRunnerUpAndSkipsDeadPostsAndFolds()
        {
            // A puts in 1 + 9 = 10 and B puts in 2 + 2 = 4, so the uncalled bet of 10 − 4 = 6 is
            // appended as the last action.
            HandHistory hand = Hand(Act("A", HandActionType.SMALL_BLIND, -1m), Act("B", HandActionType.BIG_BLIND, -2m), Act("A", HandActionType.RAISE, -9m), Act("B", HandActionType.CALL, -2m), Act("B", HandActionType.FOLD));
            HandHistoryUtils.CalculateUncalledBets(hand, false);
            Assert.Equal("A UNCALLED_BET 6", Listed(hand).Last());

            // B's post of 5 counts as live money only up to the big blind of 2.
            hand = Hand(Act("A", HandActionType.BIG_BLIND, -2m), Act("B", HandActionType.POSTS, -5m), Act("A", HandActionType.CHECK), Act("B", HandActionType.CHECK));
            HandHistoryUtils.CalculateUncalledBets(hand, false);
            Assert.Equal(4, hand.HandActions.Count);

            // Winnings that hold the returned bet are reduced by it; a top contributor who folded gets no returned bet.
            hand = Hand(Act("A", HandActionType.BET, -10m), Act("B", HandActionType.CALL, -4m), Act("A", HandActionType.FOLD));
            hand.HandActions.Add(new WinningsAction("A", HandActionType.WINS, 14m, 0, 0));
            hand.Players["A"].Win = 14m;
            HandHistoryUtils.CalculateUncalledBets(hand, false);
            Assert.Equal(new[] { "A BET -10", "B CALL -4", "A FOLD 0", "A WINS 8" }, Listed(hand));
            Assert.Equal(8m, hand.Players["A"].Win);
        }

        [Fact]
        public void ActionsAreSortedInPlayingOrderHeadsUpAndBehindBlindsAndStraddles()
        {
            // Heads up with A on the button at seat 1, A acts first preflop after the blinds, so
            // its call moves ahead of B's check. On the flop B acts first.
            HandHistory hand = Hand(Act("A", HandActionType.SMALL_BLIND, -1m), Act("B", HandActionType.BIG_BLIND, -2m), Act("B", HandActionType.CHECK), Act("A", HandActionType.CALL, -1m),
                Act("A", HandActionType.CHECK, 0m, Street.Flop), Act("B", HandActionType.CHECK, 0m, Street.Flop));
            hand.DealerButtonPosition = 1;
            HandHistoryUtils.SortHandActions(hand);
            Assert.Equal(new[] { "A SMALL_BLIND -1", "B BIG_BLIND -2", "A CALL -1", "B CHECK 0", "B CHECK 0", "A CHECK 0" }, Listed(hand));

            // The ante comes first, then the blinds and the straddle. Play then starts with P1,
            // the seat after the straddler, and goes round in seat order.
            hand = Hand(Act("P1", HandActionType.FOLD), Act("P2", HandActionType.SMALL_BLIND, -1m), Act("P3", HandActionType.BIG_BLIND, -2m), Act("P4", HandActionType.STRADDLE, -4m),
                Act("P2", HandActionType.FOLD), Act("P3", HandActionType.CALL, -2m), Act("P4", HandActionType.CHECK), Act("P1", HandActionType.ANTE, -0.5m));
            hand.DealerButtonPosition = 1;
            HandHistoryUtils.SortHandActions(hand);
            Assert.Equal(new[] { "P1 ANTE -0.5", "P2 SMALL_BLIND -1", "P3 BIG_BLIND -2", "P4 STRADDLE -4", "P1 FOLD 0", "P2 FOLD 0", "P3 CALL -2", "P4 CHECK 0" }, Listed(hand));
        }

        [Fact]
        public void FirstAggressiveActionOfAStreetBecomesABet()
        {
            // Preflop, A's raise stays a raise. On the flop the check does not count, so B's raise
            // is the first aggressive action and becomes a bet, while A's re-raise stays. On the
            // turn, B's all-in is first, so its SourceActionType becomes BET while its type stays
            // ALL_IN.
            HandHistory hand = Hand(Act("A", HandActionType.RAISE, -4m), Act("A", HandActionType.CHECK, 0m, Street.Flop), Act("B", HandActionType.RAISE, -5m, Street.Flop), Act("A", HandActionType.RAISE, -15m, Street.Flop),
                new AllInAction("B", -95m, Street.Turn, HandActionType.RAISE));
            HandHistoryUtils.IdentifyBets(hand);

            Assert.Equal(new[] { "A RAISE -4", "A CHECK 0", "B BET -5", "A RAISE -15", "B ALL_IN -95" }, Listed(hand));
            Assert.Equal(HandActionType.BET, ((AllInAction)hand.HandActions[4]).SourceActionType);
        }

        [Fact]
        public void ActionThatPutsInTheLastChipsIsRenderedAllIn()
        {
            // A starts with 100 and puts in 1 + 99, all of it, so the raise becomes an AllInAction
            // with RAISE as its source. The seat type is set afterwards for the renderer, which
            // shows a raise of 100 − 2 = 98 to 100.
            HandHistory hand = Hand(Act("A", HandActionType.SMALL_BLIND, -1m), Act("B", HandActionType.BIG_BLIND, -2m), Act("A", HandActionType.RAISE, -99m), Act("B", HandActionType.FOLD));
            HandHistoryUtils.UpdateAllInActions(hand);
            hand.GameDescription.SeatType = SeatType.FromMaxPlayers(2, false);

            var allIn = Assert.IsType<AllInAction>(hand.HandActions[2]);
            Assert.Equal(HandActionType.RAISE, allIn.SourceActionType);
            Assert.Contains("A  raises " + S(2644) + "98 to " + S(2644) + "100 and is all-in", new HandHistoryRenderer("Site").FormatHandHistory(hand));
        }

        [Fact]
        public void PostAndStraddleOfOnePlayerAreOneStraddleLineCountedOnceInARaise()
        {
            // C's post of 1 and straddle of 4 render as one straddle of 5. A's 12 on its 1 blind
            // makes 13, and the raise-by is 13 − 5 = 8, so C's money counts once, as the level.
            HandHistory hand = Hand(Act("A", HandActionType.SMALL_BLIND, -1m), Act("B", HandActionType.BIG_BLIND, -2m), Act("C", HandActionType.POSTS, -1m), Act("C", HandActionType.STRADDLE, -4m), Act("A", HandActionType.RAISE, -12m));
            hand.GameDescription.SeatType = SeatType.FromMaxPlayers(3, false);
            string text = new HandHistoryRenderer("Site").FormatHandHistory(hand);

            Assert.Contains("C  straddle " + S(2644) + "5" + Environment.NewLine, text);
            Assert.Contains("A  raises " + S(2644) + "8 to " + S(2644) + "13", text);
        }

        [Fact]
        public void TotalPotIsAllMoneyPutInAndRakeWhatWasNotWon()
        {
            // The pot is the money put in, 10 + 10 = 20; the zero uncalled bet changes nothing.
            // The rake is 20 less the 19 won, which is 1.
            HandHistory hand = Hand(Act("A", HandActionType.BET, -10m), Act("B", HandActionType.CALL, -10m), Act("A", HandActionType.UNCALLED_BET, 0m));
            hand.HandActions.Add(new WinningsAction("A", HandActionType.WINS, 19m, 0, 0));
            HandHistoryUtils.CalculateTotalPot(hand);
            HandHistoryUtils.CalculateRake(hand);

            Assert.Equal(20m, hand.TotalPot);
            Assert.Equal(1m, hand.Rake);
        }

        [Fact]
        public void ShowActionsOnlyWithTwoOrMorePlayersLeft()
        {
            // Once B folds only A is left, so nothing is added. With A and B both left, each gets
            // a SHOW after the three existing actions.
            HandHistory hand = Hand(Act("A", HandActionType.BET, -2m), Act("B", HandActionType.FOLD));
            HandHistoryUtils.AddShowActions(hand);
            Assert.Equal(2, hand.HandActions.Count);

            hand = Hand(Act("A", HandActionType.BET, -2m), Act("B", HandActionType.CALL, -2m), Act("C", HandActionType.FOLD));
            HandHistoryUtils.AddShowActions(hand);
            Assert.Equal(new[] { "A SHOW 0", "B SHOW 0" }, Listed(hand).Skip(3));
        }

        [Fact]
        public void Hm2ShiftsSeatsOfSmallTablesDownByOneAndAnUnlistedSizeNotAtAll()
        {
            HandHistory hand = Hand(Act("A", HandActionType.SMALL_BLIND, -1m), Act("B", HandActionType.BIG_BLIND, -2m));
            hand.DealerButtonPosition = 1;
            hand.GameDescription.SeatType = SeatType.FromMaxPlayers(6, false);
            // NormalizeSeats is private and static, so it is reached by reflection and invoked
            // with the hand as its only argument.
            MethodInfo normalize = typeof(HandHistoryExport.HandHistoryConverter).GetMethod("NormalizeSeats", BindingFlags.NonPublic | BindingFlags.Static);

            // On a six-seat table seats move down one, 1 wrapping to 6 and 2 to 1, and the button
            // moves with them from 1 to 6.
            normalize.Invoke(null, new object[] { hand });
            Assert.Equal(new[] { 6, 1 }, hand.Players.Select(p => p.SeatNumber));
            Assert.Equal(6, hand.DealerButtonPosition);

            // Five seats is not a listed size, so the second call on the already shifted hand
            // leaves the seats alone and logs S(53698) once.
            hand.GameDescription.SeatType = SeatType.FromMaxPlayers(5, false);
            normalize.Invoke(null, new object[] { hand });
            Assert.Equal(new[] { 6, 1 }, hand.Players.Select(p => p.SeatNumber));
            Assert.Equal(1, Logged(S(53698)));
        }

        [Fact]
        public void RendererRefusesAGameTypeItDoesNotKnow()
        {
            // A GameType value outside the enum is rejected with ArgumentException instead of
            // being given a default name.
            Assert.Throws<ArgumentException>(() => HandHistoryRenderer.GetGameTypeName((GameType)99));
        }
    }
}
