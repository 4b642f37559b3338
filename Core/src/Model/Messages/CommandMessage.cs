/*
 * TinyMessenger message carrying a command type and a target scale id; Sender is always null.
 */
using Core.Model;
using TinyMessenger;

namespace Core.Model.Messages
{
    public class CommandMessage : ITinyMessage
    {

        #region Constructors

        /// <summary>
        /// The single-argument form targets scale id 0.
        /// </summary>
        public CommandMessage(CommandType command)
        {
            ScaleId = 0;
            Command = command;
            Sender = null;
        }
        public CommandMessage(int scaleId, CommandType command)
        {
            ScaleId = scaleId;
            Command = command;
            Sender = null;
        }

        #endregion

        #region Properties

        // From ITinyMessage
        public object Sender { get; }

        public int ScaleId { get; }

        public CommandType Command { get; }

        #endregion
    }
}
