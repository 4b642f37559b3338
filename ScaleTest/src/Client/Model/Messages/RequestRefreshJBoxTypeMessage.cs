/*
 * A data-free TinyMessenger message asking for a JBox type refresh; Sender is always null.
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
