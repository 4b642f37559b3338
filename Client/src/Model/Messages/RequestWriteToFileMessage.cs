/*
 * A TinyMessenger message carrying a settable Data string for writing to a file; Sender is always
 * null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestWriteToFileMessage : ITinyMessage
    {
        public RequestWriteToFileMessage(string data)
        {
            Data = data;
            Sender = null;
        }

        public object Sender { get; }
        public string Data { get; set; }
    }
}
