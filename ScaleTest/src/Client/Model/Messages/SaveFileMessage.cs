using GalaSoft.MvvmLight.Messaging;

namespace Client.Model.Messages
{
    /// <summary>
    /// MVVM Light message whose content is the file name to save to.
    /// </summary>
    public class SaveFileMessage : GenericMessage<string>
    {

        /// <summary>
        /// Initializes a new instance of the SaveFileMessage class.
        /// </summary>
        public SaveFileMessage(string saveFileName)
        : base(saveFileName)
        {
        }

        /// <summary>
        /// Filename simply exposes the base class's Content.
        /// </summary>
        public string Filename => Content;
    }
}
