/*
 * Post-processes a parsed HandHistory in place, deriving per-player bets, total pot, rake, show
 * and winnings actions and uncalled-bet refunds, and reordering actions into seat order per
 * street. Every method reads or changes the HandActions list and Players collection of the history
 * it is given, so the order of calls matters. CalculateUncalledBets adjusts WINS actions, which
 * AddWinningActions creates. UpdateAllInActions and SortHandActions swap in a new HandActions list
 * instead of editing the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
namespace NortaZa.HandHistories.Parsers
{
    /// <summary>
    /// Has only static members, so no state is kept between calls.
    /// </summary>
    public class HandHistoryUtils
    {
        /// <summary>
        /// A player counts as showing if they have at least one action and none of them is a fold;
        /// players with no actions never appear because grouping runs over actions.
        /// </summary>
        public static void AddShowActions(HandHistory handHistory)
        {
            string[] playerNamesShowingCards = (from p in handHistory.HandActions
                                                group p by p.PlayerName into grouped
                                                let playerFolded = grouped.Any((x) => x.IsFold)
                                                where !playerFolded
                                                select grouped.Key).ToArray();
            // With only one unfolded player the hand ended uncontested, so no SHOW actions are
            // added; otherwise each survivor gets one with amount 0 on the Showdown street.
            if (playerNamesShowingCards.Length > 1)
            {
                foreach (var playerName in playerNamesShowingCards)
                {
                    HandAction showAction = new HandAction(playerName, HandActionType.SHOW, 0, Street.Showdown);
                    handHistory.HandActions.Add(showAction);
                }
            }
        }
        /// <summary>
        /// Appends one WINS action per player whose Win is positive; nothing checks for existing
        /// WINS actions, so each call adds another set.
        /// </summary>
        public static void AddWinningActions(HandHistory handHistory)
        {
            foreach (var winningPlayer in handHistory.Players.Where(p => p.Win > 0))
            {
                WinningsAction winAction = new WinningsAction(winningPlayer.PlayerName, HandActionType.WINS, winningPlayer.Win, 0, 0);
                handHistory.HandActions.Add(winAction);
            }
        }
        /// <summary>
        /// Outlays are read as negative amounts, so a player's bet is the absolute sum of their
        /// negative actions; for example, posts -1 and raises -3 give Bet 4, and positive amounts
        /// such as winnings are ignored.
        /// </summary>
        public static void CalculateBets(HandHistory handHistory)
        {
            var bets = handHistory.HandActions
                .GroupBy(p => p.PlayerName)
                .Select(x => new { PlayerName = x.Key, Bet = x.Where(a => a.Amount < 0).Sum(a => a.Amount) })
                .ToDictionary(a => a.PlayerName, a => Math.Abs(a.Bet));
            foreach (var player in handHistory.Players)
            {
                // Players with no actions keep whatever Bet they already had.
                if (bets.ContainsKey(player.PlayerName))
                {
                    player.Bet = bets[player.PlayerName];
                }
            }
        }
        public static void CalculateTotalPot(HandHistory handHistory)
        {
            // Any non-winnings action with a positive amount offsets the negative outlays before
            // the absolute value is taken.
            handHistory.TotalPot = Math.Abs(handHistory.HandActions.Where(x => !x.IsWinningsAction).Sum(a => a.Amount));
        }
        public static void RemoveSittingOutPlayers(HandHistory handHistory)
        {
            // Removal works on a copied array, so removing from Players does not disturb the loop.
            Player[] players = handHistory.Players.ToArray();
            for (int i = 0; i < players.Length; i++)
            {
                var player = players[i];
                bool hasPerformedActions = handHistory.HandActions.Any(x => x.PlayerName == player.PlayerName);
                if (!hasPerformedActions)
                {
                    handHistory.Players.Remove(player);
                    // Hero is cleared when the hero is removed, so it never points to a player no
                    // longer at the table.
                    if (handHistory.Hero == player)
                    {
                        handHistory.Hero = null;
                    }
                }
            }
        }
        public static void UpdateAllInActions(HandHistory handHistory)
        {
            List<HandAction> actions = HandActionUtils.UpdateAllInActions(handHistory.Players, handHistory.HandActions);
            // The ordered list replaces HandActions, so any earlier reference to the old list no
            // longer reflects the hand.
            handHistory.HandActions = HandActionUtils.Order(actions);
        }
        public static void CalculateUncalledBets(HandHistory handHistory, bool winsIncludeUncalledBet)
        {
            if (handHistory == null || handHistory.HandActions.Count == 0)
                return;

            var playerContribution = new Dictionary<string, decimal>();

            decimal totalActionAmount = 0;

            // Antes and Showdown or Summary actions are left out here; antes are added back later
            // as pot money only, so they never decide who over-bet.
            foreach (var a in handHistory.HandActions.Where(x => (x.IsGameAction || x.HandActionType == HandActionType.UNCALLED_BET) && x.HandActionType != HandActionType.ANTE && x.Street != Street.Showdown && x.Street != Street.Summary))
            {
                if (!playerContribution.ContainsKey(a.PlayerName))
                    playerContribution.Add(a.PlayerName, 0);
                // A post above the big blind counts only the big blind toward the player's
                // contribution, and the excess becomes dead money; with a big blind of 2, a post
                // of 3 adds 2 to the contribution and 1 to totalActionAmount.
                if (a.HandActionType == HandActionType.POSTS && Math.Abs(a.Amount) > handHistory.GameDescription.Limit.BigBlind)
                {
                    playerContribution[a.PlayerName] += handHistory.GameDescription.Limit.BigBlind;
                    totalActionAmount += Math.Abs(a.Amount) - handHistory.GameDescription.Limit.BigBlind;
                }
                else
                {
                    // A post by a player who also straddled counts wholly as dead money, so it
                    // does not inflate that player's matched contribution.
                    if (a.HandActionType == HandActionType.POSTS && handHistory.HandActions.Any(x => x.HandActionType == HandActionType.STRADDLE && x.PlayerName == a.PlayerName))
                    {
                        totalActionAmount += Math.Abs(a.Amount);
                    }
                    else
                    {
                        // Outlays are negative, so negating them gives a positive contribution,
                        // while a positive UNCALLED_BET amount lowers it.
                        playerContribution[a.PlayerName] += a.Amount * -1;
                    }
                }
            }

            // Default pairs start at value 0, so only positive contributions can become the top
            // two.
            var highestContribution = new KeyValuePair<string, decimal>();
            var secondHighestContribution = new KeyValuePair<string, decimal>();

            // With A 10, B 4 and C 4, highest is A and second is 4, giving an uncalled bet of 6; a
            // tie for highest makes the difference 0.
            foreach (var pair in playerContribution)
            {
                if (pair.Value > highestContribution.Value)
                {
                    secondHighestContribution = highestContribution;
                    highestContribution = pair;
                }
                else if (pair.Value > secondHighestContribution.Value)
                {
                    secondHighestContribution = pair;
                }
            }

            var uncalledBet = highestContribution.Value - secondHighestContribution.Value;
            // A tie or a single contributor with nothing above second place ends here with no
            // change.
            if (uncalledBet <= 0) return;

            var potSize = handHistory.WinningActions.Sum(x => x.Amount);
            // Money actually at risk is dead money plus antes plus all contributions less the
            // unmatched part; with contributions 10 and 4, an ante total of 1 and an uncalled 6,
            // this is 9.
            totalActionAmount += Math.Abs(handHistory.HandActions.Where(x => x.HandActionType == HandActionType.ANTE).Sum(x => x.Amount)) + playerContribution.Sum(x => x.Value) - uncalledBet;

            // If recorded winnings exceed the money at risk, for example 15 against 9, the WINS
            // amount must include the refund, so it is taken back out; the flag forces this.
            if (potSize > totalActionAmount || winsIncludeUncalledBet)
            {
                var pot = handHistory.HandActions.FirstOrDefault(x => x.HandActionType == HandActionType.WINS && x.PlayerName == highestContribution.Key);
                if (pot != null)
                {
                    pot.Amount -= uncalledBet;
                    // Players is looked up by name, and a missing entry is reported as an invalid
                    // hand.
                    var uncalledBetActionPlayer = handHistory.Players[highestContribution.Key];
                    if (uncalledBetActionPlayer == null)
                    {
                        throw new InvalidHandException(string.Empty, "unable to find player with PlayerName: " + highestContribution.Key + " in calculating uncalled bets.");
                    }
                    if (uncalledBetActionPlayer.Win > 0)
                    {
                        uncalledBetActionPlayer.Win -= uncalledBet;
                    }
                    // A WINS action reduced to zero means the player only got their own bet back,
                    // so it is removed.
                    if (pot.Amount == 0)
                    {
                        handHistory.HandActions.Remove(pot);
                    }
                }
            }

            // The refund is placed on the street of the top contributor's last game action; a
            // player whose last action was a fold gets no refund action.
            var lastPlayerAction = handHistory.HandActions.LastOrDefault(x => x.PlayerName == highestContribution.Key && x.IsGameAction);
            if (lastPlayerAction == null)
                throw new InvalidOperationException("unable to find last player action in calculating uncalled bets.");
            if (lastPlayerAction.IsFold)
                return;

            var uncalledBetAction = new HandAction(highestContribution.Key, HandActionType.UNCALLED_BET, uncalledBet, lastPlayerAction.Street);
            var lastStreetAction = handHistory.HandActions.Street(lastPlayerAction.Street).LastOrDefault();
            var pos = handHistory.HandActions.IndexOf(lastStreetAction);
            // Inserted right after the last action of that street, so it follows all betting on
            // the street where the unmatched bet was made.
            handHistory.HandActions.Insert(pos + 1, uncalledBetAction);
        }
        public static void SortHandActions(HandHistory handHistory)
        {
            var dealerButtonPosition = handHistory.DealerButtonPosition;
            // Rotates seats to start just after the button and end on it; with seats 1 to 6 and
            // the button on 3 the order is 4, 5, 6, 1, 2, 3. This holds only when Players is in
            // ascending seat order.
            var players = handHistory.Players.SkipWhile((x) => x.SeatNumber <= dealerButtonPosition).Concat(handHistory.Players.TakeWhile((x) => x.SeatNumber <= dealerButtonPosition)).ToArray();
            var playingOrder = createPlayingOrderDictionary(players);
            List<HandAction> sortedHandActions = new List<HandAction>();
            // Heads-up, the reversed rotation puts the button first, and it orders every preflop
            // action, blinds included.
            if (playingOrder.Count == 2)
            {
                var playingOrderHeadsUp = createPlayingOrderDictionary(players.Reverse());
                sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrderHeadsUp, (x) => x.Street == Street.Preflop));
            }
            else
            {
                // The number of blind and straddle actions is used as the count of seats to skip,
                // so voluntary preflop action starts after the last poster; with a small and big
                // blind at six seats, the seat after the big blind acts first.
                var bbPlayer = handHistory.PreFlop.Count(x => x.HandActionType == HandActionType.SMALL_BLIND || x.HandActionType == HandActionType.BIG_BLIND || x.HandActionType == HandActionType.STRADDLE);
                var playingOrderPreFlop = createPlayingOrderDictionary(Enumerable.Concat(players.Skip(bbPlayer), players.Take(bbPlayer)).ToArray());

                // Preflop goes antes first, then other blinds, then the remaining actions in
                // preflop order.
                sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Preflop && x.HandActionType == HandActionType.ANTE));
                sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Preflop && x.IsBlinds && !(x.HandActionType == HandActionType.ANTE)));
                sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrderPreFlop, (x) => x.Street == Street.Preflop && !x.IsBlinds));
            }
            sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Flop));
            sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Turn));
            sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.River));
            sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Showdown));
            sortedHandActions.AddRange(WhereOrdered(handHistory.HandActions, playingOrder, (x) => x.Street == Street.Summary));
            handHistory.HandActions = sortedHandActions;
        }
        /// <summary>
        /// Maps each name to its position in the given order; a repeated name keeps its first
        /// position.
        /// </summary>
        private static Dictionary<string, int> createPlayingOrderDictionary(IEnumerable<Player> players)
        {
            return players.Select((x, index) => new
            {
                PlayerName = x.PlayerName,
                Index = index
            }).GroupBy((x) => x.PlayerName).ToDictionary(x => x.Key, x => x.FirstOrDefault().Index);
        }
        /// <summary>
        /// Interleaves actions round by round, taking one action per player in seat order each pass
        /// while keeping each player's own order; A with [raise, call] and B with [call] gives A
        /// raise, B call, A call.
        /// </summary>
        private static List<HandAction> WhereOrdered(List<HandAction> handActions, Dictionary<string, int> playingOrder, Func<HandAction, bool> predicate)
        {
            List<HandAction> filteredActions = handActions.Where(predicate).ToList();
            if (filteredActions.Count == 0)
            {
                return filteredActions;
            }
            List<HandAction> orderedActions = new List<HandAction>();
            bool unknownPlayer = false;
            var actionsByPlayer = filteredActions
                .GroupBy(x => x.PlayerName)
                .Select(x => new { PlayerName = x.Key, PlayerActions = x.ToList() })
                .OrderBy(x =>
                {
                    // The key selector runs during ToList, so the flag is set before it is checked
                    // below.
                    if (!playingOrder.ContainsKey(x.PlayerName))
                    {
                        unknownPlayer = true;
                        return int.MaxValue;
                    }
                    return playingOrder[x.PlayerName];
                })
                .ToList();
            if (unknownPlayer)
            {
                // If any actor is missing from the order, the filtered actions are returned in
                // their original order.
                return filteredActions;
            }
            while (orderedActions.Count != filteredActions.Count)
            {
                // Iterating a snapshot lets empty players be dropped during the pass; each pass
                // adds at least one action until all are placed, so the loop ends.
                foreach (var playerActions in actionsByPlayer.ToArray())
                {
                    var action = playerActions.PlayerActions.FirstOrDefault();
                    if (action != null)
                    {
                        orderedActions.Add(action);
                        playerActions.PlayerActions.Remove(action);
                    }
                    else
                    {
                        actionsByPlayer.Remove(playerActions);
                    }
                }
            }
            return orderedActions;
        }
        public static void IdentifyBets(HandHistory handHistory)
        {
            // Only streets that sort after Preflop and before Showdown in the enum are processed.
            var query = from h in handHistory.HandActions
                        group h by h.Street into grouped
                        where grouped.Key > Street.Preflop && grouped.Key < Street.Showdown
                        select grouped.ToArray();
            foreach (var streetActions in query)
            {
                ProcessStreetActions(streetActions);
            }
        }
        /// <summary>
        /// Scans a street in order and stops at the first bet or raise; a raise with no earlier bet
        /// on the street is relabelled BET, and an all-in changes its SourceActionType instead.
        /// </summary>
        private static void ProcessStreetActions(HandAction[] streetActions)
        {
            foreach (var action in streetActions)
            {
                if (action.IsBet())
                {
                    break;
                }
                if (action.IsRaise())
                {
                    var allInAction = action as AllInAction;
                    if (allInAction != null)
                    {
                        allInAction.SourceActionType = HandActionType.BET;
                    }
                    else
                    {
                        action.HandActionType = HandActionType.BET;
                    }
                    break;
                }
            }
        }
        public static void CalculateRake(HandHistory history)
        {
            history.Rake = PokerHandAnalysis.PotCalculator.CalculateRake(history);
        }
        public static int ShiftPlayerSeat(int seat, int shift, int tableType)
        {
            // Seats are 1-based and wrap within tableType; seat 5 shifted by 3 at a table of 6
            // gives (5+3+6-1)%6+1 = 2. Adding tableType keeps the dividend non-negative for shifts
            // down to -tableType.
            return (seat + shift + tableType - 1) % tableType + 1;
        }
    }
}
