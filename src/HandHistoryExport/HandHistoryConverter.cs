using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using NortaZa;
using NortaZa.HandHistories.Parsers;
using Documents;
using HandHistoryFormatting;
using Errors;
using Diagnostics2;
using HandHistories.Objects.Hand;
using Resources;

namespace HandHistoryExport
{
    static class HandHistoryConverter
    {
        /// <summary>
        /// Every supported table size maps to zero here, so outside HM2 seats keep their numbers
        /// and only an unlisted size stops normalization.
        /// </summary>
        static readonly Dictionary<int, int> DefaultSeatShifts = new Dictionary<int, int>
        {
            { 4, 0 }, { 6, 0 }, { 8, 0 }, { 9, 0 }, { 10, 0 }
        };

        /// <summary>
        /// HM2 moves seats down by one on 4- and 6-max tables only; 8-, 9- and 10-max tables keep
        /// their numbers.
        /// </summary>
        static readonly Dictionary<int, int> Hm2SeatShifts = new Dictionary<int, int>
        {
            { 4, -1 }, { 6, -1 }, { 8, 0 }, { 9, 0 }, { 10, 0 }
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportHand(
            Documents.PageDocument handHistoryDetails,
            string referenceId)
        {
            HandHistory handHistory = new HandHistoryParser().ParseFullHandHistory(handHistoryDetails.GetContent(), null, false, false);
            // Seat type must be set before NormalizeSeats, which reads MaxPlayers to pick the
            // shift.
            handHistory.GameDescription.SeatType = HandHistories.Objects.GameDescription.SeatType.FromMaxPlayers(handHistoryDetails.GetRevision(), false);
            // The owner name is set from the title before seats are shifted.
            handHistoryDetails.SetOwnerName(BuildHandTitle(handHistory));
            NormalizeSeats(handHistory);

            HandHistoryRenderer generator = new HandHistoryRenderer(referenceId);
            return generator.FormatHandHistory(handHistory);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BuildHandTitle(HandHistory handHistory)
        {
            string strHeader =
                $"Quarefen Hand #{handHistory.HandId}: Table ";

            // The game name is reordered first, then "NoLimit" is shortened to "NL" in the result.
            String hhType = ReorderGameName(HandHistoryRenderer.GetGameTypeName(handHistory.GameDescription.GameType)).Replace("NoLimit", "NL");
            // Tournament titles show the tournament id, and cash titles show the blinds with
            // dollar signs.
            if (handHistory.GameDescription.IsTournament)
            {
                return strHeader + $"{handHistory.GameDescription.Tournament.TournamentId} " + $"{handHistory.TableName} - {hhType}";
            }
            else
            {
                return $"{strHeader}{handHistory.TableName} - ${handHistory.GameDescription.Limit.SmallBlind}/${handHistory.GameDescription.Limit.BigBlind} - {hhType}";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReorderGameName(string gameName)
        {
            var canNames = new[] { StringTable.GetString(53668), StringTable.GetString(53678), StringTable.GetString(53688) };
            var idx = -1;
            foreach (var canName in canNames)
            {
                idx = gameName.IndexOf(canName, StringComparison.OrdinalIgnoreCase);
                // Only a match after position 0 ends the search.
                if (idx > 0)
                {
                    break;
                }
            }
            
            // A name with no match after position 0 stays as it is. Otherwise the matched name and
            // everything after it move to the front; the text before it, less its last character,
            // goes after the separator.
            if (idx <= 0)
            {
                return gameName;
            }
            return gameName.Substring(idx) + StringTable.GetString(34222) + gameName.Substring(0, idx - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void NormalizeSeats(HandHistory handHistory)
        {
            // normalize seats
            var db = AppSettings.GetDatabase();
            // With a hero present, PT4 and HM3 keep seats as parsed.
            if (handHistory.Hero != null)
            {
                if (db == DataBase.PT4 || db == DataBase.HM3)
                {
                    return;
                }
            }

            var shiftMap = db == DataBase.HM2 ? Hm2SeatShifts : DefaultSeatShifts;
            var maxSeat = handHistory.GameDescription.SeatType.MaxPlayers;
            int shiftValue;
            // A table size missing from the map is logged, and seats stay unchanged.
            if (!shiftMap.TryGetValue(maxSeat, out shiftValue))
            {
                Log2.Warn(LogSource.GetCurrentMethod(), typeof(HandHistoryConverter), string.Format(StringTable.GetString(53698), maxSeat, handHistory.Hero?.PlayerName));
                return;
            }

            var isButtonProcessed = false;
            foreach (var player in handHistory.Players)
            {
                var seat = HandHistoryUtils.ShiftPlayerSeat(player.SeatNumber, shiftValue, maxSeat);
                // The button is compared with old seat numbers, and the flag stops a later player
                // from moving it again once it holds a shifted number.
                if (!isButtonProcessed && handHistory.DealerButtonPosition == player.SeatNumber)
                {
                    handHistory.DealerButtonPosition = seat;
                    isButtonProcessed = true;
                }

                player.SeatNumber = seat;
            }
        }
    }
}
