/*
 * Exception type adding nothing to Exception; the third constructor keeps the underlying cause as
 * InnerException.
 */
using System;

namespace Core.Enums
{
    public class InvalidWeighModeException : Exception
    {
        public InvalidWeighModeException() { }
        public InvalidWeighModeException(string message) : base(message) { }
        public InvalidWeighModeException(string message, Exception inner) : base(message, inner) { }
    }
}
