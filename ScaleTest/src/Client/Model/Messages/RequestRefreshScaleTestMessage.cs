/*
 * A data-free TinyMessenger message asking to refresh the scale test; Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshScaleTestMessage : ITinyMessage
    {
        public RequestRefreshScaleTestMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
