using System;
using Diagnostics2;
using Errors;
using NortaZa;
using pn9km5G3YGXSGAgaT9O;
using RegistrationState;

namespace Hv7TiffG7E34ljfZZNy
{
    internal static class FrmRegistration
    {
        /// <summary>
        /// Whether the product is registered: the licence server, asked for the serial that the
        /// settings hold for the product, answers an expiry date still to come. No serial, no
        /// server, an error or a refusal: not registered.
        /// </summary>
        public static bool ffKiMpONgh(RegistrationProduct product)
        {
            string serial = AppSettings.GetSerial(product);
            if (string.IsNullOrWhiteSpace(serial) || string.IsNullOrWhiteSpace(AppSettings.GetLicenseServerUrl()))
            {
                Log2.C0qgCNU00B(LogSource.GetCurrentMethod(), "No serial or licence server is set for " + product + ".");
                return false;
            }
            try
            {
                using (xl74tUGlkutDMIMacsm client = new xl74tUGlkutDMIMacsm())
                {
                    return client.GetExpiryDate(serial) > DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log2.Error(LogSource.GetCurrentMethod(), typeof(FrmRegistration), "The licence server did not register " + product + ".", ex);
                return false;
            }
        }
    }
}
