/*
 * An MVVM Light GenericMessage whose string content is a file name, exposed again as Filename.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Client.Model.Messages
{
    public class SaveFileMessage : GenericMessage<string>
    {
        public SaveFileMessage(string saveFileName)
            : base(saveFileName)
        {
        }

        public string Filename => Content;
    }
}
