/*
 * A data-free TinyMessenger message asking to refresh scale communications settings; Sender is
 * always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshScaleCommunicationsSettingsMessage : ITinyMessage
    {
        public object Sender { get; }

        public RequestRefreshScaleCommunicationsSettingsMessage()
        {
            Sender = null;
        }
    }
}
