/*
 * Exception type with no state of its own. It offers the usual empty, message-only and
 * message-plus-cause constructors.
 */
using System;

namespace Core.Enums
{
    public class InvalidScaleStatusException : Exception
    {
        public InvalidScaleStatusException() { }
        public InvalidScaleStatusException(string message) : base(message) { }
        public InvalidScaleStatusException(string message, Exception inner) : base(message, inner) { }
    }
}
