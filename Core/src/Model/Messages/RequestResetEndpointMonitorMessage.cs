/*
 * Message with no payload; its only member is a Sender that is always null.
 */
using TinyMessenger;

namespace Core.Model.Messages
{
    public class RequestResetEndpointMonitorMessage: ITinyMessage
    {
        // From ITinyMessage
        public object Sender { get; }

        public RequestResetEndpointMonitorMessage()
        {
            Sender = null;
        }
    }
}
