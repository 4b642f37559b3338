/*
 * A TinyMessenger message for weighment logging that carries an IClsmSnapshot and a timestamp,
 * both read-only after construction; Sender is always null.
 */
using System;
using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestWeighmentLoggerMessage : ITinyMessage
    {
        public object Sender { get; }
        
        public RequestWeighmentLoggerMessage(
            DateTime timeStamp,
            IClsmSnapshot commandSnapshot)
        {
            TimeStamp = timeStamp;
            CommandSnapshot = commandSnapshot;
            Sender = null;
        }

        public IClsmSnapshot CommandSnapshot { get; }
        public DateTime TimeStamp { get; }
    }
}
