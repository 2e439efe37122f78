/*
 * ExportHand parses the document's content into a hand, replaces its seat type with one built from
 * the document's revision, and sets the document's owner name to a title built from the hand. It
 * then shifts seat numbers to suit the configured database and renders the hand with a renderer
 * created for the given reference id. NormalizeSeats reads MaxPlayers from the seat type set
 * earlier, so the seat type must be assigned before seats are normalized.
 */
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
        /// Seat offsets keyed by maximum players, used for every database except HM2; all offsets
        /// here are zero.
        /// </summary>
        static readonly Dictionary<int, int> DefaultSeatShifts = new Dictionary<int, int>
        {
            { 4, 0 }, { 6, 0 }, { 8, 0 }, { 9, 0 }, { 10, 0 }
        };

        /// <summary>
        /// Under HM2, 4-max and 6-max tables get an offset of -1. Sizes missing from both maps,
        /// such as 2 or 3, log a warning and leave the seats unchanged.
        /// </summary>
        static readonly Dictionary<int, int> Hm2SeatShifts = new Dictionary<int, int>
        {
            { 4, -1 }, { 6, -1 }, { 8, 0 }, { 9, 0 }, { 10, 0 }
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportHand(
            Documents.PageDocument document,
            string referenceId)
        {
            HandHistory handHistory = new HandHistoryParser().ParseFullHandHistory(document.GetContent(), null, false, false);
            // This overrides whatever seat type the parser produced.
            handHistory.GameDescription.SeatType = HandHistories.Objects.GameDescription.SeatType.FromMaxPlayers(document.GetRevision(), false);
            document.SetOwnerName(BuildHandTitle(handHistory));
            NormalizeSeats(handHistory);

            HandHistoryRenderer renderer = new HandHistoryRenderer(referenceId);
            return renderer.FormatHandHistory(handHistory);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BuildHandTitle(HandHistory handHistory)
        {
            string header =
                $"Quarefen Hand #{handHistory.HandId}: Table ";

            // The game name is reordered first, and then "NoLimit" is shortened to "NL".
            String gameName = ReorderGameName(HandHistoryRenderer.GetGameTypeName(handHistory.GameDescription.GameType)).Replace("NoLimit", "NL");
            if (handHistory.GameDescription.IsTournament)
            {
                return header + $"{handHistory.GameDescription.Tournament.TournamentId} " + $"{handHistory.TableName} - {gameName}";
            }
            else
            {
                // For a cash game, both blinds get a "$" prefix, so table "Alpha" with blinds 1
                // and 2 gives "Table Alpha - $1/$2 - " followed by the game name.
                return $"{header}{handHistory.TableName} - ${handHistory.GameDescription.Limit.SmallBlind}/${handHistory.GameDescription.Limit.BigBlind} - {gameName}";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReorderGameName(string gameName)
        {
            var markers = new[] { StringTable.GetString(53668), StringTable.GetString(53678), StringTable.GetString(53688) };
            var idx = -1;
            // The loop stops at the first marker found after position 0. If no marker qualifies,
            // idx keeps the result for the last marker, which is then 0 or -1.
            foreach (var marker in markers)
            {
                idx = gameName.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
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
            var database = AppSettings.GetDatabase();
            // With a hero and PT4 or HM3, seats stay as parsed. Without a hero, the shift runs for
            // every database.
            if (handHistory.Hero != null)
            {
                if (database == DataBase.PT4 || database == DataBase.HM3)
                {
                    return;
                }
            }

            var shiftMap = database == DataBase.HM2 ? Hm2SeatShifts : DefaultSeatShifts;
            var maxSeat = handHistory.GameDescription.SeatType.MaxPlayers;
            int shiftValue;
            if (!shiftMap.TryGetValue(maxSeat, out shiftValue))
            {
                Log2.Warn(LogSource.GetCurrentMethod(), typeof(HandHistoryConverter), string.Format(StringTable.GetString(53698), maxSeat, handHistory.Hero?.PlayerName));
                return;
            }

            var isButtonProcessed = false;
            // The button is moved at most once, for the first player whose original seat matches
            // it. The flag stops a later player whose original seat equals the new button value
            // from moving it again.
            foreach (var player in handHistory.Players)
            {
                var seat = HandHistoryUtils.ShiftPlayerSeat(player.SeatNumber, shiftValue, maxSeat);
                if (!isButtonProcessed && handHistory.DealerButtonPosition == player.SeatNumber)
                {
                    handHistory.DealerButtonPosition = seat;
                    isButtonProcessed = true;
                }

                // The seat is overwritten only after the button check, because that check compares
                // against the original seat.
                player.SeatNumber = seat;
            }
        }
    }
}
