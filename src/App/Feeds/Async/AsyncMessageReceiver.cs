/*
 * Receives raw pipe messages and forwards screen-name updates to the cache. HandleMessage decodes
 * the bytes as UTF-8 and drops NUL characters on the caller's thread. It then trims, optionally
 * logs and filters the text on a thread-pool task. Initialize must run first, because it supplies
 * the logger and reads the logging flag once.
 */
namespace App.Feeds.Async
{
    using NortaZa;
    using Diagnostics2;
    using Errors;
    using CommonServiceLocator;
    using PipeTransport;
    using System;
    using System.Threading.Tasks;

    internal class AsyncMessageReceiver : ReceiverBase, IScreenNameReceiver, MessageSink, IDisposable
    {
        private PipeHandler _appLogger;
        private bool _isLoggingEnabled;

        public void Initialize(PipeServerModule module)
        {
            _appLogger = module.Handler();
            _isLoggingEnabled = AppSettings.GetIsLoggingEnabled();
        }

        public void HandleMessage(byte[] socketData)
        {
            try
            {
                var pokerData = System.Text.Encoding.UTF8.GetString(socketData).Replace("\0", string.Empty);

                // The try/catch covers only the decoding and the scheduling. An exception inside
                // this task stays on the returned task, which is not awaited.
                Task.Run(() =>
                {
                    var trimPokerData = TrimSocketData(pokerData);

                    if (_appLogger != null && _isLoggingEnabled)
                    {
                        _appLogger.LogMessage(trimPokerData);
                    }

                    // Only messages that begin with the hash key and contain the screen-name key
                    // after position zero reach the cache.
                    if (trimPokerData.StartsWith(Constants.KeyScreenNameHash, StringComparison.OrdinalIgnoreCase)
                        && trimPokerData.LastIndexOf(Constants.KeyScreenName, StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        ServiceLocator.Current.GetInstance<CacheBase>().Update(trimPokerData);
                    }
                });
            }
            catch (Exception ex)
            {
                Log2.Error(LogSource.GetCurrentMethod(), this, Constants.PokerUpdateError, ex);
            }
        }

        public void Dispose()
        {
        }
    }
}
