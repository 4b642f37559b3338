/*
 * A TinyMessenger message carrying a default extension and file filter for an open-file dialog.
 * Both stay settable after construction, and Sender is always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestConfigurationOpenFileDialogMessage : ITinyMessage
    {
        public RequestConfigurationOpenFileDialogMessage(
            string defaultExt,
            string fileFilter)
        {
            DefaultExt = defaultExt;
            FileFilter = fileFilter;
            
            Sender = null;
        }
        
        public object Sender { get; }
        public string DefaultExt { get; set; }
        public string FileFilter { get; set; }
    }
}
