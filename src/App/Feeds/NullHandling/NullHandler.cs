/*
 * Implements PipeHandler with empty methods, so code given this handler can flush, log and report
 * connection changes with no effect.
 */
namespace App.Feeds.NullHandling
{
    using Records;

    internal class NullHandler : PipeHandler
    {
        public void Flush()
        {
        }

        public void Initialize(RecordData recordData)
        {
        }

        public void LogMessage(string data)
        {
        }

        public void OnConnected()
        {
        }

        public void OnDisconnected()
        {
        }
    }
}
