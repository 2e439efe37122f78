using System;

namespace PipeTransport
{
    /// <summary>
    /// Takes the messages of one pipe connection, each as its bytes.
    /// </summary>
    internal interface MessageSink : IDisposable
    {
        void HandleMessage(byte[] socketData);
    }
}
