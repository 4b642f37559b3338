/*
 * A TinyMessenger message carrying a file path that is read-only after construction; Sender is
 * always null.
 */
using TinyMessenger;

namespace Client.Model.Messages
{
    public class ResponseConfigurationOpenFileDialogMessage : ITinyMessage
    {
        public ResponseConfigurationOpenFileDialogMessage(string filePath)
        {
            FilePath = filePath;
            Sender = null;
        }

        public object Sender { get; }
        public string FilePath { get; }
    }
}
