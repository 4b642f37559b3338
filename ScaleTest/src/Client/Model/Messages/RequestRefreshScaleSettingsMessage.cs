/*
 * A data-free TinyMessenger message asking to refresh scale settings; Sender is always null.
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
