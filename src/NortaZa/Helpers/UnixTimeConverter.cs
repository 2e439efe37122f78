using System;

namespace NortaZa.Helpers
{
    internal static class UnixTimeConverter
    {
        /// <summary>The UTC time of a Unix time in seconds.</summary>
        public static DateTime ToDateTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }
    }
}
