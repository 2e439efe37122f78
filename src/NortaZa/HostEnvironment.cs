using System;
using System.Globalization;

namespace NortaZa
{
    internal static class HostEnvironment
    {
        /// <summary>
        /// Reading: whether the host has no application-data folder, so there are no tracker
        /// settings to install into.
        /// </summary>
        public static bool IsApplicationDataMissing()
        {
            return string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }

        /// <summary>
        /// Reading: the name shown for a seat whose player has none, by its seat number.
        /// </summary>
        public static string GetDefaultPlayerName(int id)
        {
            return "Player" + id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
