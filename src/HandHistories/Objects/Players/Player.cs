/*
 * One seated player of a hand: seat, starting chips, the document's win and bet amounts, and any
 * known hole cards.
 */
using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Players
{
    public class Player
    {
        public string PlayerName { get; set; }

        public int SeatNumber { get; set; }

        public decimal StartingStack { get; set; }

        public decimal Win { get; set; }

        public decimal Bet { get; set; }

        public HoleCards HoleCards { get; set; }

        /// <summary>
        /// False both for null and for empty HoleCards; the parser gives unknown cards as an empty
        /// list.
        /// </summary>
        public bool hasHoleCards => HoleCards != null && HoleCards.Count > 0;
    }
}
