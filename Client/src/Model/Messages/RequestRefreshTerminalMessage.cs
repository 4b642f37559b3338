/*
 * A TinyMessenger message with no payload, named for refreshing the terminal; Sender is always
 * null.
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
