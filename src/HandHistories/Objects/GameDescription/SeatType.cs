using System;

namespace HandHistories.Objects.GameDescription
{
    public class SeatType
    {
        public int MaxPlayers { get; private set; }

        /// <summary>
        /// A table of two to ten seats; another size throws only when throwOnInvalid is set.
        /// </summary>
        public static SeatType FromMaxPlayers(int maxPlayers, bool throwOnInvalid)
        {
            if (throwOnInvalid && (maxPlayers < 2 || maxPlayers > 10))
            {
                throw new ArgumentOutOfRangeException(nameof(maxPlayers), maxPlayers, "A table has two to ten seats.");
            }
            return new SeatType { MaxPlayers = maxPlayers };
        }
    }
}
