/*
 * A data-free TinyMessenger message asking to refresh mini indicator settings; Sender is always
 * null.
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
