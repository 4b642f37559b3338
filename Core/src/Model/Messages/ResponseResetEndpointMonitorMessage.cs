/*
 * Reply message that reports a single success flag over the TinyMessenger bus; Sender is always
 * null.
 */
using TinyMessenger;

namespace Core.Model.Messages
{
    public class ResponseResetEndpointMonitorMessage: ITinyMessage
    {
        // From ITinyMessage
        public object Sender { get; }

        public ResponseResetEndpointMonitorMessage(bool success)
        {
            Success = success;
            Sender = null;
        }

        public bool Success { get; }
    }
}
