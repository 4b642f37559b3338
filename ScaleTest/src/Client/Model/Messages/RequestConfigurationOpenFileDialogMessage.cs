/*
 * Carries the default extension and file filter for an open-file dialog request over
 * TinyMessenger; both stay settable after construction, while the get-only Sender can only be
 * null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestConfigurationOpenFileDialogMessage : ITinyMessage
    {
        public RequestConfigurationOpenFileDialogMessage(string defaultExt, string fileFilter)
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
