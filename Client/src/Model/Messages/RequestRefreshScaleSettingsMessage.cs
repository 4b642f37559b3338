/*
 * A TinyMessenger message with no payload, named for refreshing scale settings; Sender is always
 * null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshScaleSettingsMessage : ITinyMessage
    {
        public RequestRefreshScaleSettingsMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
