using System;
using System.Linq;
using Resources;

namespace Formatting
{
    /// <summary>
    /// Card text from the feed's notation, rank then suit ("Ah", "Td") joined with the separator
    /// that the hand converter joins them with, to the document's: suit then rank ("HA", "D10"),
    /// separated by spaces. A token shorter than a card, such as a hidden card, stays as it is.
    /// </summary>
    internal class CardTextTransformer : ITextTransformer
    {
        public string Transform(string text)
        {
            var cards = text.Split(new[] { StringTable.GetString(34222) }, StringSplitOptions.RemoveEmptyEntries)
                .Select(card => card.Length < 2 ? card : char.ToUpperInvariant(card[card.Length - 1]) + Rank(card.Substring(0, card.Length - 1)));
            return string.Join(" ", cards);
        }

        private static string Rank(string rank)
        {
            rank = rank.ToUpperInvariant();
            return rank == "T" ? "10" : rank;
        }
    }
}
