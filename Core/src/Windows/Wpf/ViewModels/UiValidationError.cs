/*
 * Immutable record of one binding error shown in the UI, naming the data item, the bound property
 * path and the message.
 */
namespace Core.Windows.Wpf.ViewModels
{
    /// <summary>
    /// Model for UI Errors
    /// </summary>
    public class UiValidationError
    {
        public UiValidationError(string dataItemName, string propertyName, string errorMessage)
        {
            DataItemName = dataItemName;
            PropertyName = propertyName;
            ErrorMessage = errorMessage;
        }

        public string DataItemName { get; }

        public string ErrorMessage { get; }

        /// <summary>
        /// The message is not part of Key: item "Person" with property "Age" gives "Person:Age"
        /// whatever the error text.
        /// </summary>
        public string Key => DataItemName + ":" + PropertyName;

        public string PropertyName { get; }

        public override string ToString()
        {
            return "DataItem: " + DataItemName + ", PropertyName: " + PropertyName + ", Error: " + ErrorMessage;
        }
    }
}
