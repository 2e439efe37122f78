/*
 * A message sink with the same Initialize as IHandReceiver, kept as its own service type.
 */
namespace PipeTransport
{
    internal interface IScreenNameReceiver : MessageSink
    {
        void Initialize(PipeServerModule configuration);
    }
}
