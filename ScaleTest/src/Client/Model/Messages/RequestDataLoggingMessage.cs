using TinyMessenger;

namespace Client.Model.Messages
{
    /// <summary>
    /// Starts or stops data logging; Sender is always null.
    /// </summary>
    public class RequestDataLoggingMessage : ITinyMessage
    {
        public object Sender { get; }

        public RequestDataLoggingMessage(bool requestStart)
        {
            RequestStart = requestStart;
            Sender = null;
        }

        // True to start logging, false to stop logging.
        public bool RequestStart { get; set; }
    }
}
