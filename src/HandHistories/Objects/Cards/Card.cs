namespace HandHistories.Objects.Cards
{
    /// <summary>
    /// One card, written rank then suit, such as "Ah" or "Td".
    /// </summary>
    public class Card
    {
        private readonly string text;

        public Card(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }
}
