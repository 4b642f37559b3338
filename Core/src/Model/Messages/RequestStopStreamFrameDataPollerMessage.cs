/*
 * Message with no payload for the TinyMessenger bus; its only property, Sender, is set to null by
 * the sole constructor.
 */
using TinyMessenger;

namespace Core.Model.Messages
{
    public class RequestStopStreamFrameDataPollerMessage : ITinyMessage
    {
        #region Constructors

        public RequestStopStreamFrameDataPollerMessage()
        {
            Sender = null;
        }
        #endregion

        #region Properties

        // From ITinyMessage
        public object Sender { get; }

        #endregion
    }
}
