/*
 * A TinyMessenger message carrying a single settable RequestStart flag for data logging; Sender is
 * always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestDataLoggingMessage : ITinyMessage
    {
        public object Sender { get; }

        public RequestDataLoggingMessage(bool requestStart)
        {
            RequestStart = requestStart;
            Sender = null;
        }
        
        public bool RequestStart { get; set; }
    }
}
