/*
 * Defines a plain exception type whose two constructors pass through to Exception, with or without
 * a message.
 */
using System;

namespace Core.IO.Drivers
{
    /// <summary>
    /// Adds no fields or behaviour beyond its base class.
    /// </summary>
    public class CommandNotImplementedException
        : Exception
    {
        #region - Constructors -

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandNotImplementedException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandNotImplementedException(string message) : base(message)
        {
        }

        #endregion
    }
}
