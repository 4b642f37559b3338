using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    /// <summary>
    /// Reply to RequestConfigurationSaveFileDialogMessage; Command echoes the request's command.
    /// </summary>
    public class ResponseConfigurationSaveFileDialogMessage : ITinyMessage
    {
        public ResponseConfigurationSaveFileDialogMessage(string filePath, CommandType command)
        {
            FilePath = filePath;
            Command = command;
            Sender = null;
        }

        public object Sender { get; }

        /// <summary>
        ///     Used to correlate the request to the response.
        /// </summary>
        public CommandType Command { get; }

        /// <summary>
        ///     The path of the file created.
        /// </summary>
        public string FilePath { get; }
        
    }
}
