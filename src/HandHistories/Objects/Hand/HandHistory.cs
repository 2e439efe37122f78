/*
 * One parsed hand, built by HandHistoryParser from an iPoker document and then completed by the
 * HandHistoryUtils steps; the players, actions and boards it holds are the lists the parser
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Players;

namespace HandHistories.Objects.Hand
{
    public class HandHistory
    {
        public ulong HandId { get; set; }

        public DateTime DateOfHandUtc { get; set; }

        public string TableName { get; set; }

        public GameDescriptor GameDescription { get; set; }

        public int DealerButtonPosition { get; set; }

        public PlayerList Players { get; set; }

        public Player Hero { get; set; }

        public string HeroName { get; set; }

        public List<HandAction> HandActions { get; set; }

        /// <summary>
        /// Filters HandActions each time it is read, so it throws while HandActions is null.
        /// </summary>
        public IEnumerable<HandAction> PreFlop => HandActions.Street(Street.Preflop);

        public IEnumerable<HandAction> WinningActions => HandActions.Where(action => action.IsWinningsAction);

        public decimal? TotalPot { get; set; }

        public decimal? Rake { get; set; }

        public BoardCards CommunityCards { get; set; }

        public bool IsRunItMultiple { get; set; }

        /// <summary>
        /// The parser sets an empty array when the board ran once; otherwise one board per run,
        /// each holding only the cards from the split round on.
        /// </summary>
        public BoardCards[] CommunityCardsMultipleRun { get; set; }
    }
}
