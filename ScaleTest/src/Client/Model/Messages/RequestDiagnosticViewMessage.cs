/*
 * A data-free TinyMessenger message asking for the diagnostic view; Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestDiagnosticViewMessage : ITinyMessage
    {
        public RequestDiagnosticViewMessage()
        {
            Sender = null;
        }

        public object Sender { get; }
    }
}
