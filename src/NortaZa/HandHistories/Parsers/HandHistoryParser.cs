/*
 * Deserialises one iPoker XML hand with XmlSerializer, takes its first game, and builds a
 * HandHistory from the general section, the players and the rounds sorted by number. Round 1's
 * cards give the hole cards, later rounds with cards give the board and any extra runs, and every
 * round's actions become HandActions with money put in as negative amounts. The HandHistoryUtils
 * steps then run on the result in the fixed order below. A document without a game throws
 * InvalidHandException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
using Model = NortaZa.iPoker.Model;

namespace NortaZa.HandHistories.Parsers
{
    /// <summary>
    /// Reads an iPoker hand-history document, as HandHistorySerializer writes it, into a hand
    /// history, and completes it with the HandHistoryUtils steps.
    /// </summary>
    internal class HandHistoryParser
    {
        /// <summary>
        /// heroName null takes the document's nickname; sitting-out players (no action) are
        /// removed unless kept.
        /// </summary>
        public HandHistory ParseFullHandHistory(string handText, string heroName, bool winsIncludeUncalledBet, bool keepSittingOutPlayers)
        {
            Model.HandHistory document;
            // The whole text is deserialised at once; malformed XML or an unexpected root makes
            // XmlSerializer throw InvalidOperationException, which leaves this method.
            using (StringReader reader = new StringReader(handText))
            {
                document = (Model.HandHistory)new XmlSerializer(typeof(Model.HandHistory)).Deserialize(reader);
            }
            Model.General general = document.General;
            // Only the first game is read; any further games in the same document are ignored.
            Model.Game game = document.Games.FirstOrDefault() ?? throw new InvalidHandException(handText, "The document holds no game.");
            // Sorted so that ReadActions' street cast and per-street reset see the rounds in play
            // order, whatever their order in the document.
            List<Model.Round> rounds = game.Rounds.OrderBy(round => round.No).ToList();
            // A round without an action list adds nothing instead of throwing; this flat list
            // gives the blind sizes and the straddlers.
            List<Model.Action> actions = rounds.SelectMany(round => round.Actions ?? new List<Model.Action>()).ToList();
            // The table size is the highest seat number, unchecked, so a game with no players
            // gives 0; the dealer seat is 0 when nobody is marked dealer; StartDate is taken as
            // given.
            HandHistory hand = new HandHistory
            {
                HandId = game.GameCode,
                DateOfHandUtc = game.General.StartDate,
                TableName = general.TableName,
                GameDescription = new GameDescriptor
                {
                    GameType = Enum.GetValues(typeof(GameType)).Cast<GameType>().FirstOrDefault(type => (general.GameType ?? string.Empty).Split(' ').Contains(type.ToString(), StringComparer.OrdinalIgnoreCase)),
                    SeatType = SeatType.FromMaxPlayers(game.General.Players.Select(player => player.Seat).DefaultIfEmpty().Max(), false),
                    Limit = new Limit { SmallBlind = LowestPost(actions, Model.ActionType.SB), BigBlind = LowestPost(actions, Model.ActionType.BB) },
                    IsTournament = !string.IsNullOrEmpty(general.TournamentCode),
                    Tournament = new TournamentDescriptor { TournamentId = general.TournamentCode, BuyIn = ParseBuyIn(general.BuyIn) }
                },
                DealerButtonPosition = game.General.Players.FirstOrDefault(player => player.Dealer)?.Seat ?? 0,
                HeroName = heroName ?? general.Nickname,
                HandActions = new List<HandAction>()
            };
            // Hole cards come only from round 1; a player without a cards element there gets empty
            // HoleCards, and with two elements for one name the first is used.
            List<Model.Cards> pocketCards = rounds.Where(round => round.No == 1).SelectMany(round => round.Cards ?? new List<Model.Cards>()).ToList();
            // Players are put in seat order; Win and Bet are copied from the document unchanged.
            hand.Players = new PlayerList(game.General.Players.OrderBy(player => player.Seat).Select(player => new Player
            {
                PlayerName = player.Name,
                SeatNumber = player.Seat,
                StartingStack = player.Chips,
                Win = player.Win,
                Bet = player.Bet,
                HoleCards = new HoleCards(ParseCards(pocketCards.FirstOrDefault(cards => cards.Player == player.Name)?.Value))
            }));
            // Null when no seated player has exactly the hero name; the lookup compares
            // case-sensitively.
            hand.Hero = hand.Players[hand.HeroName];
            // Only rounds from 2 on that hold cards are boards; round 1's cards were the hole
            // cards.
            ReadBoards(hand, rounds.Where(round => round.No >= 2 && round.Cards != null && round.Cards.Count > 0).ToList());
            // Runs after the game description is set, because ReadActions compares BB sums with
            // Limit.BigBlind.
            ReadActions(hand, rounds, actions);

            HandHistoryUtils.AddWinningActions(hand);
            // keepSittingOutPlayers skips only this step; removal happens after winnings are added
            // and before all-in marking.
            if (!keepSittingOutPlayers)
            {
                HandHistoryUtils.RemoveSittingOutPlayers(hand);
            }
            HandHistoryUtils.UpdateAllInActions(hand);
            HandHistoryUtils.SortHandActions(hand);
            HandHistoryUtils.IdentifyBets(hand);
            // winsIncludeUncalledBet reaches only this step.
            HandHistoryUtils.CalculateUncalledBets(hand, winsIncludeUncalledBet);
            HandHistoryUtils.CalculateBets(hand);
            HandHistoryUtils.CalculateTotalPot(hand);
            HandHistoryUtils.CalculateRake(hand);
            HandHistoryUtils.AddShowActions(hand);
            return hand;
        }

        /// <summary>
        /// The board is the first cards of each board round; a round with more cards (a table
        /// that runs the board more than once) starts the runs, one per cards element.
        /// </summary>
        private static void ReadBoards(HandHistory hand, List<Model.Round> boardRounds)
        {
            // Each board round's first cards element joins the main board; rounds 2, 3 and 4 with
            // three, one and one cards give a five-card board.
            hand.CommunityCards = new BoardCards(boardRounds.SelectMany(round => ParseCards(round.Cards[0].Value)));
            // The first round with more than one cards element is where the runs split.
            Model.Round split = boardRounds.FirstOrDefault(round => round.Cards.Count > 1);
            hand.IsRunItMultiple = split != null;
            // Run n takes the round's nth cards element, or its first when it has fewer; a split
            // at round 3 with two elements, and two in round 4, gives two runs of turn and river.
            hand.CommunityCardsMultipleRun = split == null ? new BoardCards[0] : Enumerable.Range(0, split.Cards.Count)
                .Select(run => new BoardCards(boardRounds.Where(round => round.No >= split.No).SelectMany(round => ParseCards((round.Cards.ElementAtOrDefault(run) ?? round.Cards[0]).Value))))
                .ToArray();
        }

        /// <summary>
        /// Rounds 0 and 1 are the preflop, 2 to 4 the flop, turn and river. A RaiseTo sum is the
        /// player's total on the street, so the action's own amount is that total less what the
        /// player had put in on the street (antes aside).
        /// </summary>
        private static void ReadActions(HandHistory hand, List<Model.Round> rounds, List<Model.Action> actions)
        {
            // Straddlers are collected from all rounds first, so any BB action by such a player
            // counts as a post.
            HashSet<string> straddlers = new HashSet<string>(actions.Where(action => action.Type == Model.ActionType.Straddle).Select(action => action.Player));
            // Chips each player has put in on the current street, without antes; RaiseTo sums are
            // measured against it.
            Dictionary<string, decimal> invested = new Dictionary<string, decimal>();
            foreach (Model.Round round in rounds)
            {
                Street street = round.No <= 1 ? Street.Preflop : (Street)(round.No - 1);
                if (round.No == 2 || round.No == 3 || round.No == 4)
                {
                    // Reset at each postflop round but not between rounds 0 and 1, so a blind from
                    // round 0 counts toward a preflop RaiseTo in round 1.
                    invested.Clear();
                }
                foreach (Model.Action action in round.Actions ?? new List<Model.Action>())
                {
                    invested.TryGetValue(action.Player, out decimal before);
                    // Example: a big blind of 2, then RaiseTo 6, gives an amount of 4; other
                    // action types take Sum as their own amount.
                    decimal amount = action.Type == Model.ActionType.RaiseTo ? action.Sum - before : action.Sum;
                    // An ante stays out of the street total, so a later RaiseTo is not reduced by
                    // it.
                    if (action.Type != Model.ActionType.Ante)
                    {
                        invested[action.Player] = before + amount;
                    }
                    // A BB becomes POSTS when its player straddles in this hand or its sum is
                    // above the lowest BB sum, which Limit.BigBlind holds.
                    bool isPost = action.Type == Model.ActionType.BB && (straddlers.Contains(action.Player) || action.Sum > hand.GameDescription.Limit.BigBlind);
                    // The amount is negated so money put in is negative; an action type missing
                    // from ActionTypes throws KeyNotFoundException here.
                    hand.HandActions.Add(new HandAction(action.Player, isPost ? HandActionType.POSTS : ActionTypes[action.Type], -amount, street));
                }
            }
        }

        /// <summary>
        /// Maps the document's action types to hand action types; ReadActions may turn BB into
        /// POSTS.
        /// </summary>
        private static readonly Dictionary<Model.ActionType, HandActionType> ActionTypes = new Dictionary<Model.ActionType, HandActionType>
        {
            { Model.ActionType.Fold, HandActionType.FOLD },
            { Model.ActionType.SB, HandActionType.SMALL_BLIND },
            { Model.ActionType.BB, HandActionType.BIG_BLIND },
            { Model.ActionType.Call, HandActionType.CALL },
            { Model.ActionType.Check, HandActionType.CHECK },
            { Model.ActionType.Bet, HandActionType.BET },
            { Model.ActionType.Ante, HandActionType.ANTE },
            { Model.ActionType.RaiseTo, HandActionType.RAISE },
            { Model.ActionType.Straddle, HandActionType.STRADDLE }
        };

        private static decimal LowestPost(List<Model.Action> actions, Model.ActionType type)
        {
            // The smallest sum of that type, or 0 when none was posted; a larger BB is then marked
            // as a post.
            return actions.Where(action => action.Type == type).Select(action => action.Sum).DefaultIfEmpty().Min();
        }

        /// <summary>
        /// "10+1" is prize pool and rake, "10+5+1" prize pool, knockout and rake; an amount that
        /// does not parse counts as 0.
        /// </summary>
        private static Buyin ParseBuyIn(string text)
        {
            // Missing text gives a single part of 0; each part is parsed with currency style and
            // invariant culture, so "10.50+1" gives 10.5 and 1.
            decimal[] parts = (text ?? string.Empty).Split('+').Select(part => decimal.TryParse(part, NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal value) ? value : 0m).ToArray();
            // Only three parts mark a knockout; with four or more, the first is still the prize
            // pool and the last the rake.
            bool isKnockout = parts.Length == 3;
            // A single part, such as "10", gives prize pool 10 and rake 0.
            return new Buyin { PrizePoolValue = parts[0], KnockoutValue = isKnockout ? parts[1] : 0m, Rake = parts.Length > 1 ? parts[parts.Length - 1] : 0m, IsKnockout = isKnockout };
        }

        /// <summary>
        /// The document's cards, suit then rank ("HA", "D10"), as cards written rank then suit
        /// ("Ah", "Td"); a hidden card is left out.
        /// </summary>
        private static IEnumerable<Card> ParseCards(string text)
        {
            // Tokens shorter than two characters are dropped; the rank is kept as written, only 10
            // shortened to T, and the suit is lower-cased, so "S9" gives "9s".
            return (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(card => card.Length >= 2)
                .Select(card => new Card((card.Substring(1) == "10" ? "T" : card.Substring(1)) + char.ToLowerInvariant(card[0])));
        }
    }
}
