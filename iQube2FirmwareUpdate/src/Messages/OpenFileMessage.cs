/*
 * Carries the firmware file path chosen in the window's open dialog to the view model's Filename.
 */
using GalaSoft.MvvmLight.Messaging;

namespace iQube2FirmwareUpdate.Messages
{
    public class OpenFileMessage : GenericMessage<string>
    {
        public OpenFileMessage(string content)
            : base(content)
        {}

        public OpenFileMessage(object sender, object target, string content)
            : base(sender, target, content)
        {}
    }
}
