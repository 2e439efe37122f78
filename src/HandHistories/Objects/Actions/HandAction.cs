using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>
    /// One action of a hand. Money put in is a negative amount; money won or returned is positive.
    /// </summary>
    public class HandAction
    {
        public HandAction(string playerName, HandActionType handActionType, decimal amount, Street street, bool isAllIn = false)
        {
            PlayerName = playerName;
            HandActionType = handActionType;
            Amount = amount;
            Street = street;
            IsAllIn = isAllIn;
        }

        public string PlayerName { get; }

        public HandActionType HandActionType { get; set; }

        public decimal Amount { get; set; }

        public Street Street { get; }

        public bool IsAllIn { get; }

        /// <summary>The action as made: an all-in counts as its source action.</summary>
        protected virtual HandActionType MadeActionType => HandActionType;

        public bool IsFold => HandActionType == HandActionType.FOLD;

        public bool IsWinningsAction => HandActionType == HandActionType.WINS;

        /// <summary>An action at the table: neither a show, a win nor a returned bet.</summary>
        public bool IsGameAction => HandActionType != HandActionType.SHOW && HandActionType != HandActionType.WINS && HandActionType != HandActionType.UNCALLED_BET;

        public bool IsBlinds => MadeActionType == HandActionType.SMALL_BLIND || MadeActionType == HandActionType.BIG_BLIND || MadeActionType == HandActionType.ANTE || MadeActionType == HandActionType.POSTS || MadeActionType == HandActionType.STRADDLE;

        public bool IsBet() => MadeActionType == HandActionType.BET;

        public bool IsRaise() => MadeActionType == HandActionType.RAISE;
    }
}
