/*
 * Computes pot figures from a hand's action list: chips invested by all non-winnings actions, and
 * rake as the stated total pot minus the summed winnings.
 */
using System;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Hand;

namespace PokerHandAnalysis {
	internal static class PotCalculator {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static decimal GetTotalInvested(HandHistory hand)
		{
			// Abs makes the result non-negative whatever the sign of the amounts; a sum of -3.5
			// returns 3.5.
			return Math.Abs(hand.HandActions.Where(p => !p.IsWinningsAction).Sum(p => p.Amount));
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static decimal CalculateRake(HandHistory hand)
		{
			var winnings = hand.HandActions.Where(p => p.IsWinningsAction).Sum(p => p.Amount);

			// Example: a pot of 10 with winnings of 9.5 gives a rake of 0.5.
			return hand.TotalPot.Value - winnings;
		}
	}
}
