/*
 * Carries a string to be written to a file over TinyMessenger; Data stays settable and Sender is
 * always null.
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
