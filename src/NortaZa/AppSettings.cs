using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using ParserFactories;
using RegistrationState;

namespace NortaZa
{
    /// <summary>
    /// Reads the program's settings from the appSettings of its App.config, once.
    /// </summary>
    internal static class AppSettings
    {
        private static readonly NameValueCollection Settings = new NameValueCollection(ConfigurationManager.AppSettings);

        public static bool GetIsLoggingEnabled()
        {
            return bool.TryParse(Get("IsLoggingEnabled"), out bool value) && value;
        }

        public static OutputFormat GetOutputFormat()
        {
            return Parse<OutputFormat>("OutputFormat");
        }

        public static DataBase GetDatabase()
        {
            return Parse<DataBase>("Database");
        }

        public static ParserKind GetAutoImport()
        {
            return Parse<ParserKind>("AutoImport");
        }

        public static string GetHeroName()
        {
            return Get("HeroName");
        }

        public static string GetLicenseServerUrl()
        {
            return Get("LicenseServerUrl");
        }

        /// <summary>
        /// The serial held for a product, under "CashSerial" or "TournamentsSerial".
        /// </summary>
        public static string GetSerial(RegistrationProduct product)
        {
            return Get(product + "Serial");
        }

        /// <summary>
        /// Null when no offset is set; otherwise a TimeSpan such as "02:00" or "-05:00".
        /// </summary>
        public static ComboBoxItemTimeZone GetTimeZoneOffset()
        {
            string text = Get("TimeZoneOffset");
            return string.IsNullOrWhiteSpace(text) ? null : new ComboBoxItemTimeZone { Value = TimeSpan.Parse(text, CultureInfo.InvariantCulture) };
        }

        private static string Get(string key)
        {
            return Settings[key];
        }

        private static T Parse<T>(string key) where T : struct
        {
            return (T)Enum.Parse(typeof(T), Get(key), true);
        }
    }
}
