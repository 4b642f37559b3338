/*
 * A TinyMessenger message with no payload, named for refreshing scale communications settings;
 * Sender is always null.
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
