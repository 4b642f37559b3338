/*
 * Exception type adding no members; its constructors pass the message and inner exception straight
 * to Exception.
 */
using System;

namespace Core.Enums
{
    public class InvalidUnitsException : Exception
    {
        public InvalidUnitsException() { }
        public InvalidUnitsException(string message) : base(message) { }
        public InvalidUnitsException(string message, Exception inner) : base(message, inner) { }
    }
}
