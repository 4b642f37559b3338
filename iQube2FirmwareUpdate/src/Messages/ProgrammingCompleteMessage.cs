using System;

using GalaSoft.MvvmLight.Messaging;

namespace iQube2FirmwareUpdate.Messages
{
    /// <summary>
    /// Content is true when connect, erase, program and verify all succeeded; Exception holds the last
    /// recorded error, or null.
    /// </summary>
    public class ProgrammingCompleteMessage : GenericMessage<bool>
    {
        public ProgrammingCompleteMessage(bool content)
            : base(content)
        {}

        public ProgrammingCompleteMessage(object sender, bool content)
            : base(sender, content)
        {}

        public bool Status => Content;
        /// <summary>
        /// Set with an initializer after construction; it stays null when nothing failed.
        /// </summary>
        public Exception Exception { get; set; } = null;
    }
}
