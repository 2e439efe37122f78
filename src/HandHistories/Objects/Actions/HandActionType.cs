/*
 * The kinds of hand action; HandAction's IsBlinds and IsGameAction, and the parser's action map,
 * test against these values.
 */
namespace HandHistories.Objects.Actions
{
    public enum HandActionType
    {
        SMALL_BLIND,
        BIG_BLIND,
        ANTE,
        POSTS,
        STRADDLE,
        FOLD,
        CHECK,
        CALL,
        BET,
        RAISE,
        ALL_IN,
        UNCALLED_BET,
        SHOW,
        WINS
    }
}
