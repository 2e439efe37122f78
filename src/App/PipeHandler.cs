using Records;

namespace App
{
    /// <summary>
    /// Told of a pipe's connections, and handed the raw messages that the receivers log.
    /// </summary>
    internal interface PipeHandler
    {
        void Initialize(RecordData recordData);

        void LogMessage(string data);

        void Flush();

        void OnConnected();

        void OnDisconnected();
    }
}
