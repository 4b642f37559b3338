/*
 * A TinyMessenger message with no payload, named for refreshing the JBox type; Sender is always
 * null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshJBoxTypeMessage : ITinyMessage
    {
        public RequestRefreshJBoxTypeMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
