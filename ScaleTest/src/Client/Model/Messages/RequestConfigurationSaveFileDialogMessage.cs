/*
 * Carries a save-file dialog request over TinyMessenger with its extension, filter and a
 * CommandType. Command is fixed at construction, the extension and filter stay settable, and
 * Sender is always null.
 */
using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestConfigurationSaveFileDialogMessage : ITinyMessage
    {
        public RequestConfigurationSaveFileDialogMessage(CommandType command, string defaultExt, string fileFilter)
        {
            Command = command;
            DefaultExt = defaultExt;
            FileFilter = fileFilter;
            Sender = null;
        }

        public object Sender { get; }

        public CommandType Command { get; }

        public string DefaultExt { get; set; }

        public string FileFilter { get; set; }
    }
}
