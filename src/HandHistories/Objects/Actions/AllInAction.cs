using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>
    /// An action that puts a player's last chips in; SourceActionType is the action it was.
    /// </summary>
    public class AllInAction : HandAction
    {
        public AllInAction(string playerName, decimal amount, Street street, HandActionType sourceActionType) : base(playerName, HandActionType.ALL_IN, amount, street, true)
        {
            SourceActionType = sourceActionType;
        }

        public HandActionType SourceActionType { get; set; }

        protected override HandActionType MadeActionType => SourceActionType;
    }
}
