/*
 * Turns one parsed HandHistory into a plain-text hand history in the order the text is read:
 * header lines, seats, the actions of each street under street headers, boards for a hand run more
 * than once, then a summary with pot, boards and a result line per seat. FormatHandHistory drives
 * everything and first stores the hand and the currency symbol in instance fields, which
 * FormatAction, FormatAmount, ResolvePlayerName and GetFoldDescription then read, so those helpers
 * depend on that call having set them. The thread culture is switched to invariant for the whole
 * render and restored afterwards, even when rendering throws.
 */
namespace HandHistoryFormatting
{
    using NortaZa.Helpers;
    using HandHistories.Objects.Actions;
    using HandHistories.Objects.Cards;
    using HandHistories.Objects.GameDescription;
    using HandHistories.Objects.Hand;
    using HandHistories.Objects.Players;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;

    internal class HandHistoryRenderer
    {
        /// <summary>
        /// Prefix for every printed amount; FormatHandHistory resets it for each hand, empty for
        /// tournaments and the string-table entry otherwise.
        /// </summary>
        private string currencySymbol;
        /// <summary>
        /// Hand being rendered, set at the start of FormatHandHistory and read by the helper
        /// methods for limits, players and actions.
        /// </summary>
        private HandHistory currentHand;
        private readonly string siteName;
        /// <summary>
        /// Labels for the first and second run; since there are only two, the run loops stop at two
        /// boards even if the hand has more.
        /// </summary>
        private static readonly string[] runNames;
        /// <summary>
        /// Display names per game type; a type missing from this map makes GetGameTypeName throw.
        /// </summary>
        private static readonly Dictionary<GameType, string> gameTypeNames;

        public HandHistoryRenderer(string siteName)
        {
            // Initial symbol only; FormatHandHistory sets it again for every hand.
            currencySymbol = Resources.StringTable.GetString(2644);
            this.siteName = siteName;
        }

        public string FormatHandHistory(HandHistory hand)
        {
            currentHand = hand;
            // Saved so the finally block can put the caller's culture back.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Dictionary<string, Street> streetByPlayer;
                // With the invariant culture, decimals interpolated into the text always use a dot
                // as decimal separator, whatever the machine's locale.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                var builder = new StringBuilder();
                if (hand.GameDescription.IsTournament)
                {
                    // Tournament amounts are chips, so every FormatAmount call for this hand prints
                    // no currency symbol.
                    this.currencySymbol = string.Empty;
                    // A knockout buy-in prints three parts (prize pool + bounty + rake), any other
                    // buy-in two; the symbol is already empty here, so the parts print as bare
                    // numbers.
                    string buyIn = hand.GameDescription.Tournament.BuyIn.IsKnockout ? $"{this.currencySymbol}{hand.GameDescription.Tournament.BuyIn.PrizePoolValue}+{this.currencySymbol}{hand.GameDescription.Tournament.BuyIn.KnockoutValue}+{this.currencySymbol}{hand.GameDescription.Tournament.BuyIn.Rake}" : $"{this.currencySymbol}{hand.GameDescription.Tournament.BuyIn.PrizePoolValue}+{this.currencySymbol}{hand.GameDescription.Tournament.BuyIn.Rake}";
                    builder.AppendLine($"{this.siteName} Hand #{hand.HandId} - Tournament #{hand.GameDescription.Tournament.TournamentId} - {buyIn} - {GetGameTypeName(hand.GameDescription.GameType)} ({hand.GameDescription.Limit.SmallBlind}/{hand.GameDescription.Limit.BigBlind}) - {hand.DateOfHandUtc.ToString("yyyy/MM/dd HH:mm:ss ET", CultureInfo.InvariantCulture)}");
                    builder.AppendLine($"Tournament #{hand.GameDescription.Tournament.TournamentId} , BetOnline Table {hand.TableName}{hand.GameDescription.SeatType.MaxPlayers} Max, Seat #{hand.DealerButtonPosition} is the button");
                }
                else
                {
                    this.currencySymbol = Resources.StringTable.GetString(2644);
                    builder.AppendLine($"{this.siteName} Hand #{hand.HandId}: {GetGameTypeName(hand.GameDescription.GameType)} ({hand.GameDescription.Limit.SmallBlind}/{hand.GameDescription.Limit.BigBlind}) - {hand.DateOfHandUtc.ToString("yyyy/MM/dd HH:mm:ss ET", CultureInfo.InvariantCulture)}");
                    builder.AppendLine($"{hand.TableName} Table '{hand.GameDescription.SeatType.MaxPlayers}{hand.DealerButtonPosition} is the button");
                }
                // Deferred query: it is evaluated again for the seat list, the remaining-player
                // filter and the summary loop, each time sorted by seat.
                var orderedPlayers = from x in hand.Players
                                     orderby x.SeatNumber
                                     select x;
                foreach (Player player in orderedPlayers)
                {
                    builder.AppendLine($"Seat {player.SeatNumber}{GetPlayerName(player)} ({FormatAmount(player.StartingStack)}) ");
                }
                // Ensures the hole-cards header and hero line are written once, right after the
                // leading blind actions.
                var beforeHoleCards = true;
                var currentStreet = Street.Preflop;
                // Per-street totals per player, cleared on every street change; FormatAction uses
                // them to compute raise-to amounts.
                var investedByPlayer = new Dictionary<string, decimal>();
                string smallBlindPlayer = string.Empty;
                string bigBlindPlayer = string.Empty;
                // Summary means the hand was not run more than once; otherwise this holds the
                // first street whose cards differ between runs.
                Street firstRunStreet = Street.Summary;
                if (hand.IsRunItMultiple)
                {
                    // The card count of the first run board picks the split street: 5 cards gives
                    // Flop, 2 gives Turn, any other count gives River.
                    int count = hand.CommunityCardsMultipleRun.First().Count;
                    firstRunStreet = count == 5 ? Street.Flop : ((count == 2) ? Street.Turn : Street.River);
                }
                string straddlePlayer = string.Empty;
                foreach (var action in hand.HandActions)
                {
                    // Showdown actions are not printed here, and the first Summary action ends the
                    // loop, so any action listed after it is never rendered.
                    if (action.Street != Street.Showdown)
                    {
                        if (action.Street == Street.Summary)
                        {
                            break;
                        }
                        // Blind actions are not counted as play, so they stay above the hole-cards
                        // header.
                        if (beforeHoleCards && !action.IsBlinds)
                        {
                            builder.AppendLine("*** HOLE CARDS ***");
                            if (hand.HeroName != null)
                            {
                                // The hero is matched by name; if no seated player matches, no
                                // dealt line is written, and null hole cards print as empty
                                // brackets.
                                Player hero = hand.Players.FirstOrDefault(x => x.PlayerName == hand.HeroName);
                                if (hero != null)
                                {
                                    builder.AppendLine($"Dealt to {GetPlayerName(hero)} [{hero.HoleCards?.ToString(" ", 4)}]");
                                }
                            }
                            beforeHoleCards = false;
                        }
                        // A new street prints its header, which throws if the board has too few
                        // cards for that street.
                        if (currentStreet != action.Street)
                        {
                            builder.AppendLine(FormatStreetHeader(action.Street, hand, (firstRunStreet <= action.Street) ? "*** RUN IT ONCE ***" : string.Empty));
                            currentStreet = action.Street;
                            investedByPlayer = new Dictionary<string, decimal>();
                        }
                        // Names kept for the summary position labels; a later small or big blind
                        // action overwrites an earlier one.
                        if (action.HandActionType == HandActionType.SMALL_BLIND)
                        {
                            smallBlindPlayer = action.PlayerName;
                        }
                        else if (action.HandActionType == HandActionType.BIG_BLIND)
                        {
                            bigBlindPlayer = action.PlayerName;
                        }
                        // A post by a player who also has a preflop STRADDLE is merged into one
                        // straddle line, e.g. post -1 and straddle -3 print as straddle 4.
                        if (action.HandActionType == HandActionType.POSTS)
                        {
                            var straddleAction = hand.PreFlop.FirstOrDefault(x => (x.PlayerName == action.PlayerName) && (x.HandActionType == HandActionType.STRADDLE));
                            if (straddleAction != null)
                            {
                                straddlePlayer = action.PlayerName;
                                var combinedStraddle = new HandAction(action.PlayerName, HandActionType.STRADDLE, Math.Abs(straddleAction.Amount + action.Amount), action.Street, false);
                                builder.AppendLine(FormatAction(combinedStraddle, investedByPlayer));
                                // Skips the ordinary print of the post, since the merged line
                                // already covers it.
                                continue;
                            }
                        }
                        // The merged player's own STRADDLE action is suppressed so it is not
                        // printed twice; only the last merged player is remembered.
                        if ((action.HandActionType != HandActionType.STRADDLE) || (action.PlayerName != straddlePlayer))
                        {
                            builder.AppendLine(FormatAction(action, investedByPlayer));
                        }
                    }
                }
                // When the board runs past the last street with actions, e.g. everyone all-in
                // preflop, headers for the remaining streets are still printed in order.
                if (hand.CommunityCards.Street > currentStreet)
                {
                    for (Street street = currentStreet + 1; street <= hand.CommunityCards.Street; street += 1)
                    {
                        builder.AppendLine(FormatStreetHeader(street, hand, (firstRunStreet <= street) ? "*** RUN IT ONCE ***" : string.Empty));
                    }
                }
                if (hand.IsRunItMultiple)
                {
                    // For each run, one line per street from the split street up to the last board
                    // street, built from the run's own cards where the runs differ.
                    for (int runIndex = 0; runIndex < Math.Min(hand.CommunityCardsMultipleRun.Length, runNames.Length); runIndex++)
                    {
                        BoardCards runCards = hand.CommunityCardsMultipleRun[runIndex];
                        string runName = runNames[runIndex];
                        for (Street runStreet = firstRunStreet; runStreet <= hand.CommunityCards.Street; runStreet += 1)
                        {
                            // Runs split at the flop take their flop from the run board; otherwise
                            // the shared flop of the main board is used.
                            string flopText = string.Join(" ", (firstRunStreet == Street.Flop) ? runCards.Take(3).Select(x => x.ToString()) : hand.CommunityCards.Take(3).Select(x => x.ToString()));
                            if (runStreet == Street.Flop)
                            {
                                builder.AppendLine($"*** {runName} RUN CARDS - {flopText}]");
                            }
                            int turnIndex = (firstRunStreet == Street.Flop) ? 3 : 0;
                            // Before the turn split the turn card comes from the main board;
                            // otherwise it is run card 3 for a flop split or run card 0 for a turn
                            // split.
                            Card turnCard = (firstRunStreet > Street.Turn) ? hand.CommunityCards[3] : runCards[turnIndex];
                            if (runStreet == Street.Turn)
                            {
                                builder.AppendLine($"*** {runName} RUN CARDS - {flopText} [{turnCard}] ***");
                            }
                            if (runStreet == Street.River)
                            {
                                // River index inside the run board: 1 for a turn split (cards
                                // turn, river), 4 for a flop split, 0 for a river split.
                                int riverIndex = (firstRunStreet == Street.Turn) ? 1 : ((firstRunStreet == Street.Flop) ? 4 : 0);
                                builder.AppendLine($"*** {runName} RUN CARDS - {flopText} [{turnCard}][{runCards[riverIndex]}] ***");
                            }
                        }
                    }
                }
                builder.AppendLine("*** SUMMARY ***");
                // Maps each folding player to the street of the fold; ToDictionary throws if one
                // player has two fold actions.
                streetByPlayer = hand.HandActions.Where(x => x.IsFold).Select(x => new PokerStreets.PlayerStreet<string, Street>(x.PlayerName, x.Street)).ToDictionary(x => x.PlayerName, x => x.Street);
                // Players without a fold, in seat order; their count decides how shown cards and
                // results are worded below.
                Player[] remainingPlayers = orderedPlayers.Where(x => !streetByPlayer.ContainsKey(x.PlayerName)).ToArray();
                foreach (Player player in remainingPlayers)
                {
                    // With two or more left each shows cards or says it did not show; a lone
                    // remaining player gets the mucked text.
                    var pocketstr = remainingPlayers.Length > 1 ? (player.hasHoleCards ? $"showed [{player.HoleCards.ToString(" ", 4)}]" : "did not show hand") : "Mucked hand";
                    builder.AppendLine($"{GetPlayerName(player)} {pocketstr}");
                }
                foreach (var winningAction in hand.WinningActions)
                {
                    // Throws through ResolvePlayerName if a winner's name matches no seated
                    // player.
                    builder.AppendLine($"{ResolvePlayerName(winningAction.PlayerName)} collected {FormatAmount(winningAction.Amount)}");
                }
                builder.AppendLine("");
                // A missing pot or rake prints as zero.
                builder.AppendLine($"Total pot {FormatAmount(hand.TotalPot ?? decimal.Zero)} | Rake {FormatAmount(hand.Rake ?? decimal.Zero)}");
                if (hand.CommunityCards.Count > 0)
                {
                    string boardText = hand.CommunityCards.ToString(" ");
                    string boardPrefix = hand.IsRunItMultiple ? "*** RUN IT ONCE ***" : string.Empty;
                    if (hand.IsRunItMultiple)
                    {
                        string boardsLabel = hand.CommunityCardsMultipleRun.Length < 2 ? "BOARD" : "BOARDS";
                        builder.AppendLine($"*** {boardsLabel}");
                    }
                    builder.AppendLine($"{boardPrefix}Board [{boardText}]");
                    if (hand.IsRunItMultiple)
                    {
                        for (int runIndex = 0; runIndex < Math.Min(hand.CommunityCardsMultipleRun.Length, runNames.Length); runIndex++)
                        {
                            string runName = runNames[runIndex];
                            string runBoardText = hand.CommunityCardsMultipleRun[runIndex].ToString(" ");
                            // Keeps the main board's leading text and replaces its tail with the
                            // run's cards, e.g. board "Ah Kd 7c 2s 9h" and run "Jc 3d" give "Ah Kd
                            // 7c Jc 3d"; Substring throws if the run text is longer than the board
                            // text.
                            runBoardText = boardText.Substring(0, boardText.Length - runBoardText.Length) + runBoardText;
                            builder.AppendLine($"{runName} Board [{runBoardText}]");
                        }
                    }
                }
                foreach (Player player in orderedPlayers)
                {
                    string result;
                    // The button label takes precedence over the blind labels when both apply to
                    // one seat.
                    string position = player.SeatNumber == hand.DealerButtonPosition ? " (button)" : ((player.PlayerName == smallBlindPlayer) ? " (small blind)" : ((player.PlayerName == bigBlindPlayer) ? " (big blind)" : string.Empty));
                    // Result order: folded players get the fold text, a lone survivor collects, a
                    // non-winner mucks or did not show, and a winner mucks and wins or collects.
                    if (streetByPlayer.TryGetValue(player.PlayerName, out var foldStreet))
                    {
                        result = GetFoldDescription(player, foldStreet);
                    }
                    else if (remainingPlayers.Length < 2)
                    {
                        result = $"collected ({FormatAmount(player.Win)})";
                    }
                    else if (player.Win == decimal.Zero)
                    {
                        result = player.hasHoleCards ? $"mucked [{player.HoleCards.ToString(" ", 4)}]" : "didn't show hand";
                    }
                    else
                    {
                        result = player.hasHoleCards ? $"mucked [{player.HoleCards.ToString(" ", 4)}], won ({FormatAmount(player.Win)})" : $"collected ({FormatAmount(player.Win)})";
                    }
                    builder.AppendLine(string.Format("Seat {0}: {1}{2}{3}", player.SeatNumber, GetPlayerName(player), position, result));
                }
                return builder.ToString();
            }
            catch
            {
                // Logs the failing hand id, then rethrows the original exception unchanged.
                Diagnostics2.Log2.Error(Errors.LogSource.GetCurrentMethod(), this, string.Format(Resources.StringTable.GetString(52348), hand.HandId));
                throw;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        private string GetFoldDescription(Player player, Street street)
        {
            // Counts any non-ante action with a non-zero amount anywhere in the hand as having put
            // money in.
            bool hasInvested = currentHand.HandActions.Any(x => x.PlayerName == player.PlayerName && x.HandActionType != HandActionType.ANTE && x.Amount != decimal.Zero);
            // The street is named only for folds after preflop; the losing suffix is added only
            // when the player invested nothing besides antes.
            string streetText = (street != Street.Preflop) ? $" separately {street}" : "";
            return $"showed {streetText}{(hasInvested ? string.Empty : " and lost with ")}";
        }

        private string FormatAction(HandAction action, Dictionary<string, decimal> investedByPlayer)
        {
            // First action of a player on this street starts the street total at zero.
            if (!investedByPlayer.ContainsKey(action.PlayerName))
            {
                investedByPlayer[action.PlayerName] = decimal.Zero;
            }
            // Antes are left out of the street total, so they never raise a later raise-to amount.
            if (action.HandActionType != HandActionType.ANTE)
            {
                investedByPlayer[action.PlayerName] += Math.Abs(action.Amount);
            }
            bool isAllIn = action.HandActionType == HandActionType.ALL_IN;
            // A typed all-in uses its source action type for the wording; an untyped ALL_IN
            // matches no case, so only the name and the all-in suffix print.
            HandActionType handActionType = (!isAllIn || !(action is AllInAction allInAction)) ? action.HandActionType : allInAction.SourceActionType;
            string text = string.Empty;
            switch (handActionType)
            {
                case HandActionType.ANTE:
                    text = $" ante {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.SMALL_BLIND:
                    text = $" small blind {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.BIG_BLIND:
                    text = $" big blind {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.STRADDLE:
                    text = $" straddle {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.POSTS:
                {
                    decimal postedAmount = Math.Abs(action.Amount);
                    // Posts are named by size: with blinds 1/2, a post of 1 reads small blind, 2
                    // reads big blind, 3 reads posts.
                    text = (postedAmount <= currentHand.GameDescription.Limit.BigBlind) ? ((postedAmount <= currentHand.GameDescription.Limit.SmallBlind) ? $" small blind {FormatAmount(action.Amount)}" : $" big blind {FormatAmount(action.Amount)}") : $" posts {FormatAmount(action.Amount)}";
                    break;
                }
                case HandActionType.FOLD:
                    text = " folds";
                    break;

                case HandActionType.CHECK:
                    text = " checks";
                    break;

                case HandActionType.CALL:
                    text = $" calls {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.BET:
                    text = $" bets {FormatAmount(action.Amount)}";
                    break;

                case HandActionType.RAISE:
                {
                    // Highest street total of any other player, zero when nobody else has acted on
                    // this street.
                    decimal highestOther = investedByPlayer.Where<KeyValuePair<string, decimal>>(x => x.Key != action.PlayerName).Select(x => x.Value).MaxOrDefault<decimal>();
                    // Already includes this raise, since the total was updated above; e.g. big
                    // blind 2 and a raise of 6 give raises 4 to 6.
                    decimal raisedTo = investedByPlayer[action.PlayerName];
                    decimal raisedBy = raisedTo - highestOther;
                    text = $" raises {FormatAmount(raisedBy)} to {FormatAmount(raisedTo)}";
                    break;
                }
                case HandActionType.UNCALLED_BET:
                    // Returned early, so an uncalled bet never gets the player prefix or the
                    // all-in suffix.
                    return $"Uncalled bet ({FormatAmount(action.Amount)}) returned to {ResolvePlayerName(action.PlayerName)}";
            }
            // Action types without a case keep empty text, so only the player name is printed.
            text = $"{ResolvePlayerName(action.PlayerName)} {text}";
            if (!isAllIn)
            {
                return text;
            }
            return $"{text} and is all-in";
        }

        /// <summary>
        /// Builds a street header with the cards dealt so far; prefix is inserted before the street
        /// name.
        /// </summary>
        private string FormatStreetHeader(Street street, HandHistory hand, string prefix)
        {
            string flopText;
            flopText = string.Join(" ", hand.CommunityCards.Take(3).Select(x => x.ToString()));
            if (street == Street.Flop)
            {
                return $"*** {prefix}FLOP ***[{flopText}]";
            }
            if (street == Street.Turn)
            {
                // A turn header needs a fourth board card, a river header a fifth; any street
                // other than flop, turn or river throws.
                if (hand.CommunityCards.Count < 4)
                {
                    throw new ArgumentOutOfRangeException("street");
                }
                return $"*** {prefix}TURN ***[ {flopText}{hand.CommunityCards[3]}]";
            }
            if (street == Street.River)
            {
                if (hand.CommunityCards.Count < 5)
                {
                    throw new ArgumentOutOfRangeException("street");
                }
                return $"*** {prefix}RIVER ***[{flopText}{hand.CommunityCards[3]}{hand.CommunityCards[4]}]";
            }
            throw new ArgumentException($"Streets {street} is invalid at this point");
        }

        /// <summary>
        /// Looks up the display name, throwing for unmapped game types; several types share one
        /// name.
        /// </summary>
        public static string GetGameTypeName(GameType gameType)
        {
            if (!gameTypeNames.TryGetValue(gameType, out string name))
            {
                throw new ArgumentException($"Invalid game type: {gameType}");
            }
            return name;
        }

        /// <summary>
        /// Single place that decides how a player's name is displayed; it currently returns the
        /// stored name unchanged.
        /// </summary>
        private string GetPlayerName(Player player)
        {
            return player.PlayerName;
        }

        /// <summary>
        /// Finds the first seated player with this name and throws if there is none, so every
        /// printed action or win belongs to a listed player.
        /// </summary>
        private string ResolvePlayerName(string playerName)
        {
            Player player = currentHand.Players.FirstOrDefault(x => x.PlayerName == playerName);
            if (player == null)
            {
                throw new ArgumentException($"Player with name {playerName} could not be found on this hand");
            }

            return GetPlayerName(player);
        }

        /// <summary>
        /// Prints the absolute value, so negative amounts, e.g. -3, are written as 3 after the
        /// symbol.
        /// </summary>
        private string FormatAmount(decimal amount)
        {
            return $"{this.currencySymbol}{Math.Abs(amount)}";
        }

        static HandHistoryRenderer()
        {
            // Two run labels, so at most two runs are ever printed.
            runNames = new string[] { "第一张", "第二张" };
            gameTypeNames = new Dictionary<GameType, string>
            {
                [GameType.Holdem] = "德州扑克(无限注)",
                [GameType.Holdem8or9] = "德州扑克(无限注)",
                [GameType.HoldHiLow8or9] = "埃霍德州扑克",
                [GameType.FiveCard] = "五张扑克（下注固定限注）",
                [GameType.Razz] = "替叉扑克",
                [GameType.RoyalStudHiLo] = "皇家诗都扑克混合高低",
                [GameType.SevenStud] = "诗都扑克(下注固定限注)",
                [GameType.SevenStudHiLo] = "诗都扑克混合高低（下注固定限注）",
                [GameType.Stud] = "诗都扑克混合高低（下注固定限注）",
                [GameType.StudHiLo] = "八游戏混合高低"
            };
        }
    }
}
