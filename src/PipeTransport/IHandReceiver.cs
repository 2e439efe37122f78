/*
 * A message sink that also takes a feed's PipeServerModule through Initialize.
 */
namespace PipeTransport
{
    internal interface IHandReceiver : MessageSink
    {
        void Initialize(PipeServerModule configuration);
    }
}
