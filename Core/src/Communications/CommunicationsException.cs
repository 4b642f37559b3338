/*
 * Exception type with no state of its own. It is marked serializable and keeps the protected
 * deserialization constructor, so instances can be serialized and rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Communications
{
    [Serializable()]
    public class CommunicationsException : System.Exception, ISerializable
    {
        public CommunicationsException() : base()
        { }

        public CommunicationsException(string message) : base(message)
        { }

        public CommunicationsException(string message, Exception e) : base(message, e)
        { }

        /// <summary>
        /// The runtime calls this during deserialization to restore the message and inner exception
        /// from the serialized data.
        /// </summary>
        protected CommunicationsException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
