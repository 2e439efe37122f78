/*
 * Tournament id and buy-in; the parser fills it for cash hands too, with a null or empty id.
 */
namespace HandHistories.Objects.GameDescription
{
    public class TournamentDescriptor
    {
        public string TournamentId { get; set; }

        public Buyin BuyIn { get; set; }
    }
}
