/*
 * A TinyMessenger message for a save-file dialog. It carries the CommandType the request concerns,
 * which is fixed at construction, and a default extension and filter, which stay settable. Sender
 * is always null.
 */
using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestConfigurationSaveFileDialogMessage : ITinyMessage
    {
        public RequestConfigurationSaveFileDialogMessage(
            CommandType command,
            string defaultExt,
            string fileFilter)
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
