using System;
using System.Globalization;

namespace NortaZa
{
    internal static class HostEnvironment
    {
        /// <summary>
        /// Whether the host has no application-data folder, so there are no tracker
        /// settings to install into.
        /// </summary>
        public static bool IsApplicationDataMissing()
        {
            return string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }

        /// <summary>
        /// The name shown for a seat whose player has none, by its seat number.
        /// </summary>
        public static string GetDefaultPlayerName(int id)
        {
            return "Player" + id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
