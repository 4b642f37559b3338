/*
 * A data-free TinyMessenger message asking to refresh the terminal; Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshTerminalMessage : ITinyMessage
    {
        public RequestRefreshTerminalMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
