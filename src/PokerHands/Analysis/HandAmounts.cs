/*
 * Computes per-hand amounts from a hand history: the total invested by non-winnings actions, and
 * the pot left after winnings are subtracted.
 */
using System;
using System.Linq;

namespace PokerHands.Analysis
{
    internal static class HandAmounts
    {
        public static decimal GetTotalInvested(HandHistories.Objects.Hand.HandHistory handHistory)
        {
            // Abs makes the sum non-negative, so actions of -2 and -5 give 7.
            return Math.Abs(handHistory.HandActions.Where(p => !p.IsWinningsAction).Sum(p => p.Amount));
        }
        public static decimal CalculateRake(HandHistories.Objects.Hand.HandHistory handHistory)
        {
            decimal winnings = handHistory.HandActions.Where(p => p.IsWinningsAction).Sum(p => p.Amount);
            // Reading Value throws if TotalPot holds no value.
            return handHistory.TotalPot.Value - winnings;
        }
    }
}
