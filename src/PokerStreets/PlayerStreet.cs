namespace PokerStreets
{
    /// <summary>
    /// A player's name with a street, such as the street the player folded on.
    /// </summary>
    internal class PlayerStreet<TName, TStreet>
    {
        public PlayerStreet(TName playerName, TStreet street)
        {
            PlayerName = playerName;
            Street = street;
        }

        public TName PlayerName { get; }

        public TStreet Street { get; }
    }
}
