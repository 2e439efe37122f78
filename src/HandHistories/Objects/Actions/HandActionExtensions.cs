/*
 * Filters a hand's actions to one street, lazily and in their recorded order; HandHistory.PreFlop
 * reads through it.
 */
using System.Collections.Generic;
using System.Linq;

namespace HandHistories.Objects.Actions
{
    public static class HandActionExtensions
    {
        public static IEnumerable<HandAction> Street(this IEnumerable<HandAction> handActions, Cards.Street street)
        {
            return handActions.Where(action => action.Street == street);
        }
    }
}
