/*
 * A TinyMessenger message with no payload, named for refreshing user mode settings; Sender is
 * always null.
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
