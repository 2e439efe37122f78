using System.Collections.Generic;

namespace HandHistories.Objects.Cards
{
    public class BoardCards : List<Card>
    {
        public BoardCards(IEnumerable<Card> cards) : base(cards)
        {
        }

        /// <summary>
        /// The street that the board reaches: the flop at three cards, the turn at four, the river
        /// at five.
        /// </summary>
        public Street Street => Count >= 5 ? Street.River : Count == 4 ? Street.Turn : Count == 3 ? Street.Flop : Street.Preflop;

        public string ToString(string separator) => string.Join(separator, this);
    }
}
