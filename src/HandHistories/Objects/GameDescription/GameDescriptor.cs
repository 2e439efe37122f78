/*
 * The game, table size, blinds and tournament details of one hand, filled by the parser from the
 * document's general section.
 */
namespace HandHistories.Objects.GameDescription
{
    public class GameDescriptor
    {
        public GameType GameType { get; set; }

        public SeatType SeatType { get; set; }

        public Limit Limit { get; set; }

        public bool IsTournament { get; set; }

        public TournamentDescriptor Tournament { get; set; }
    }
}
