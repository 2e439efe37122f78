/*
 * Game variants; the parser takes the first one whose name is a word of the document's game type,
 * else Holdem.
 */
namespace HandHistories.Objects.GameDescription
{
    public enum GameType
    {
        Holdem,
        Holdem8or9,
        HoldHiLow8or9,
        FiveCard,
        Razz,
        RoyalStudHiLo,
        SevenStud,
        SevenStudHiLo,
        Stud,
        StudHiLo
    }
}
