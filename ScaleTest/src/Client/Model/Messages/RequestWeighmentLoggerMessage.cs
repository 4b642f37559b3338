/*
 * Bundles a timestamp and an IClsmSnapshot into a TinyMessenger message for weighment logging.
 * Both values are read-only after construction, and Sender is always null.
 */
using System;
using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestWeighmentLoggerMessage : ITinyMessage
    {
        public object Sender { get; }

        public RequestWeighmentLoggerMessage(DateTime timeStamp, IClsmSnapshot commandSnapshot)
        {
            TimeStamp = timeStamp;
            CommandSnapshot = commandSnapshot;
            Sender = null;
        }

        public IClsmSnapshot CommandSnapshot { get; }

        public DateTime TimeStamp { get; }
    }
}
