using System.Collections.Generic;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Players;

namespace NortaZa.HandHistories.Parsers
{
    public static class HandActionUtils
    {
        /// <summary>
        /// The actions with the one that brings a player's money put in up to the starting stack
        /// made an all-in of its type.
        /// </summary>
        public static List<HandAction> UpdateAllInActions(PlayerList players, List<HandAction> handActions)
        {
            Dictionary<string, decimal> invested = new Dictionary<string, decimal>();
            List<HandAction> result = new List<HandAction>();
            foreach (HandAction action in handActions)
            {
                Player player = players[action.PlayerName];
                if (player == null || !action.IsGameAction || action.Amount >= 0m || action is AllInAction)
                {
                    result.Add(action);
                    continue;
                }
                invested.TryGetValue(action.PlayerName, out decimal total);
                invested[action.PlayerName] = total -= action.Amount;
                result.Add(total >= player.StartingStack ? new AllInAction(action.PlayerName, action.Amount, action.Street, action.HandActionType) : action);
            }
            return result;
        }

        /// <summary>
        /// The actions street by street, in their recorded order within a street.
        /// </summary>
        public static List<HandAction> Order(List<HandAction> handActions)
        {
            return handActions.OrderBy(action => action.Street).ToList();
        }
    }
}
