using System;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;

namespace Client.Model.Messages
{
    /// <summary>
    /// MVVM Light message asking the view to show a dialog. Either the confirm/cancel pair with
    /// ActionResult or the single button with Action is set, never both.
    /// </summary>
    public class DialogMessage : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogMessage" /> class.
        /// </summary>
        /// <param name="isError">Whether or not the message is for an error.</param>
        /// <param name="message">The message being conveyed.</param>
        /// <param name="title">The message's title.</param>
        /// <param name="confirmButtonText">The text for the confirmation button.</param>
        /// <param name="cancelButtonText">The text for the cancel button.</param>
        /// <param name="action">The callback for the result of the dialog.</param>
        public DialogMessage(bool isError, string message, string title, string confirmButtonText, string cancelButtonText, Action<bool> action)
        {
            IsError = isError;
            Message = message;
            Title = title;
            ConfirmButtonText = confirmButtonText;
            CancelButtonText = cancelButtonText;
            ActionResult = action;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="DialogMessage"/> class.
        /// </summary>
        /// <param name="isError">Whether or not the message is for an error.</param>        
        /// <param name="message">The message being conveyed.</param>        
        /// <param name="title">The message'es title.</param>        
        /// <param name="buttonText">The text for the button.</param>        
        /// <param name="action">The callback for the result of the dialog.</param>        
        public DialogMessage(bool isError, string message, string title, string buttonText, Action action)
        {
            IsError = isError;
            Message = message;
            Title = title;
            ButtonText = buttonText;
            Action = action;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="DialogMessage"/> class.
        /// </summary>
        /// <param name="message">The message being conveyed.</param>        
        /// <param name="title">The message's title.</param>        
        /// <param name="buttonText">The text for the button.</param>        
        /// <param name="action">The callback for the result of the dialog.</param>        
        public DialogMessage(string message, string title, string buttonText, Action action) : this(false, message, title, buttonText, action)
        {

        }

        /// <summary>       
        /// Initializes a new instance of the
        /// <see cref="DialogMessage"/> class.
        /// </summary>
        /// <param name="error">An exception thrown with the details of the
        ///     error.</param>
        /// <param name="title">The message's title.</param>        
        /// <param name="buttonText">The text for the button.</param>        
        /// <param name="action">The callback for the result of the dialog.</param>        
        public DialogMessage(Exception error, string title, string buttonText, Action action) : this(true, error.Message, title, buttonText, action)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogMessage" /> class.
        /// </summary>
        /// <param name="message">The message being conveyed.</param>        
        /// <param name="title">The message's title.</param>
        public DialogMessage(string message, string title) : this(message, title, "Ok", null)
        {

        }

        /// <summary>
        /// Gets the callback for the result of the dialog.
        /// </summary>
        public Action Action { get; }

        /// <summary>
        /// Gets the callback for the confirm or cancel of the dialog.
        /// </summary>
        public Action<bool> ActionResult { get; }

        /// <summary>
        /// Gets the text for the button.
        /// </summary>
        public string ButtonText { get; }

        /// <summary>
        /// Gets the text for the cancel button.
        /// </summary>
        public string CancelButtonText { get; }

        /// <summary>
        /// Gets the text for the confirm button.
        /// </summary>
        public string ConfirmButtonText { get; }

        /// <summary>
        /// Whether the dialog should display red as an error message or not.
        /// </summary>
        public bool IsError { get; }

        /// <summary>
        /// Gets the message being conveyed.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the message's title.
        /// </summary>
        public string Title { get; }
    }
}
