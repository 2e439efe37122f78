using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>
    /// Money won from a pot, in the hand's summary.
    /// </summary>
    public class WinningsAction : HandAction
    {
        public WinningsAction(string playerName, HandActionType handActionType, decimal amount, int potNumber, int sidePotNumber) : base(playerName, handActionType, amount, Street.Summary)
        {
            PotNumber = potNumber;
            SidePotNumber = sidePotNumber;
        }

        public int PotNumber { get; }

        public int SidePotNumber { get; }
    }
}
