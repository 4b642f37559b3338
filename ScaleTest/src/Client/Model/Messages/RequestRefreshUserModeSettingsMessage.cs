/*
 * A data-free TinyMessenger message asking to refresh user mode settings; Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshUserModeSettingsMessage : ITinyMessage
    {
        public RequestRefreshUserModeSettingsMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
