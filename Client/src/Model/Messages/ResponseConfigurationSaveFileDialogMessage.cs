/*
 * A TinyMessenger message carrying a file path together with a CommandType, both read-only after
 * construction; Sender is always null.
 */
using Core.Model;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class ResponseConfigurationSaveFileDialogMessage : ITinyMessage
    {
        public ResponseConfigurationSaveFileDialogMessage(
            string filePath,
            CommandType command)
        {
            FilePath = filePath;
            Command = command;
            
            Sender = null;
        }
        
        public object Sender { get; }
        public CommandType Command { get; }
        public string FilePath { get; }
    }
}
