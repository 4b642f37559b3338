/*
 * A TinyMessenger message with no payload, named for refreshing printer communications settings;
 * Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshPrinterCommunicationsSettingsMessage : ITinyMessage
    {
        public RequestRefreshPrinterCommunicationsSettingsMessage()
        {
            Sender = null;
        }
        
        public object Sender { get; }
    }
}
