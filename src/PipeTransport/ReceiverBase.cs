namespace PipeTransport
{
    internal abstract class ReceiverBase
    {
        /// <summary>
        /// The message without the white space around it.
        /// </summary>
        protected string TrimSocketData(string socketData)
        {
            return socketData.Trim();
        }
    }
}
