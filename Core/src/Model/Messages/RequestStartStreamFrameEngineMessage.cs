/*
 * Message with no payload; its only member is a Sender set to null.
 */
using TinyMessenger;

namespace Core.Model.Messages
{
    public class RequestStartStreamFrameEngineMessage : ITinyMessage
    {
        public RequestStartStreamFrameEngineMessage()
        {
            Sender = null;
        }

        // From ITinyMessage
        public object Sender { get; }

    }
}
