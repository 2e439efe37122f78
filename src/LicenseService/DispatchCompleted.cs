/*
 * Completion of an asynchronous Dispatch call: the delegate receives the args, whose Result holds
 * the returned bytes.
 */
using System;
using System.ComponentModel;

namespace LicenseService
{
    internal delegate void DispatchCompletedEventHandler(object sender, DispatchCompletedEventArgs e);

    internal class DispatchCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public DispatchCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public byte[] Result
        {
            get
            {
                // Per AsyncCompletedEventArgs, this throws when the call failed or was cancelled,
                // so Result is read only from a completed call.
                RaiseExceptionIfNecessary();
                return (byte[])results[0];
            }
        }
    }
}
