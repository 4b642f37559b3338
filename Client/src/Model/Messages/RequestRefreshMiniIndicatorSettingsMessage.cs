/*
 * A TinyMessenger message with no payload, named for refreshing mini indicator settings; Sender is
 * always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshMiniIndicatorSettingsMessage : ITinyMessage
    {
        public RequestRefreshMiniIndicatorSettingsMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
