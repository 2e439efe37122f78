/*
 * A hand's streets in play order; sorting by street and the parser's round-number cast rely on
 * these values.
 */
namespace HandHistories.Objects.Cards
{
    public enum Street
    {
        Preflop,
        Flop,
        Turn,
        River,
        Showdown,
        Summary
    }
}
