using App;

namespace PipeTransport
{
    /// <summary>
    /// What a feed hands to the receiver of a connection: its pipe handler and its data type.
    /// </summary>
    internal class PipeServerModule
    {
        private PipeHandler handler;
        private string dataType;

        public PipeHandler Handler() => handler;

        public void SetHandler(PipeHandler value) => handler = value;

        public void SetDataType(string value) => dataType = value;
    }
}
