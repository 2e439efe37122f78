using System.Collections.Generic;
using System.Linq;

namespace HandHistories.Objects.Cards
{
    public class HoleCards : List<Card>
    {
        public HoleCards(IEnumerable<Card> cards) : base(cards)
        {
        }

        /// <summary>The first count cards, joined with the separator.</summary>
        public string ToString(string separator, int count) => string.Join(separator, this.Take(count));
    }
}
