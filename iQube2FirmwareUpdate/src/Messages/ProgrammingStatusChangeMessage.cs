/*
 * Carries one line of progress text from the update service to the view model, which shows it as
 * Status.
 */
using GalaSoft.MvvmLight.Messaging;

namespace iQube2FirmwareUpdate.Messages
{
    public class ProgrammingStatusChangeMessage : GenericMessage<string>
    {
        public ProgrammingStatusChangeMessage(string content)
            : base(content)
        {}

        public ProgrammingStatusChangeMessage(object sender, string content)
            : base(sender, content)
        {}
    }
}
