/*
 * A tournament buy-in split into prize pool, knockout bounty and rake, as the parser's ParseBuyIn
 * fills it.
 */
namespace HandHistories.Objects.GameDescription
{
    public class Buyin
    {
        public decimal PrizePoolValue { get; set; }

        public decimal KnockoutValue { get; set; }

        public decimal Rake { get; set; }

        public bool IsKnockout { get; set; }
    }
}
