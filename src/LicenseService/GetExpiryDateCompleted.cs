/*
 * Completion of an asynchronous GetExpiryDate call: the delegate receives the args, whose Result
 * holds the returned date.
 */
using System;
using System.ComponentModel;

namespace LicenseService
{
    internal delegate void GetExpiryDateCompletedEventHandler(object sender, GetExpiryDateCompletedEventArgs e);

    internal class GetExpiryDateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetExpiryDateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public DateTime Result
        {
            get
            {
                // Throws when the call failed or was cancelled, before any result is read.
                RaiseExceptionIfNecessary();
                // The first result is unboxed as a DateTime; a null or another type throws here.
                return (DateTime)results[0];
            }
        }
    }
}
