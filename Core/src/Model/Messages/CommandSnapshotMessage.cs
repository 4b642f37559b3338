/*
 * Wraps one snapshot of any type T for the TinyMessenger bus with a null Sender. The payload is
 * set only by the constructor.
 */
using TinyMessenger;

namespace Core.Model.Messages
{
    public class CommandSnapshotMessage<T> : ITinyMessage
    {

        #region Constructors

        public CommandSnapshotMessage(T commandSnapshot)
        {
            CommandSnapshot = commandSnapshot;
            Sender = null;
        }

        #endregion

        #region Properties

        // From ITinyMessage
        public object Sender { get; }

        public T CommandSnapshot { get; private set; }
        #endregion
    }
}
