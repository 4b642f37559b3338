/*
 * Carries a file path over TinyMessenger after an open-file dialog. The path is read-only once
 * built, and Sender is always null.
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

        /// <summary>
        ///     The path of the file requested.
        /// </summary>
        public string FilePath { get; }
    }
}
