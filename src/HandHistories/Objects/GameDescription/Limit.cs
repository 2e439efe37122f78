/*
 * A hand's blinds: the parser stores the lowest small and big blind posted, or 0 when none was
 * posted.
 */
namespace HandHistories.Objects.GameDescription
{
    public class Limit
    {
        public decimal SmallBlind { get; set; }

        public decimal BigBlind { get; set; }
    }
}
