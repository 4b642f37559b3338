/*
 * Carries a dialog request over the MVVM Light messenger: title, message, error flag and buttons.
 * It comes in two forms. One has confirm and cancel buttons with an Action<bool>. The other has a
 * single button with a plain Action. The two-button constructor leaves ButtonText and Action null.
 * The single-button constructors leave ConfirmButtonText, CancelButtonText and ActionResult null.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace Client.Model.Messages
{
    public class DialogMessage : MessageBase
    {
        public DialogMessage(bool isError, string message, string title, string confirmButtonText, 
            string cancelButtonText, Action<bool> action)
        {
            IsError = isError;
            Message = message;
            Title = title;
            ConfirmButtonText = confirmButtonText;
            CancelButtonText = cancelButtonText;
            ActionResult = action;
        }
        
        public DialogMessage(bool isError, string message, string title, string buttonText, Action action)
        {
            IsError = isError;
            Message = message;
            Title = title;
            ButtonText = buttonText;
            Action = action;
        }
        
        /// <summary>
        /// Plain single-button dialog with IsError false.
        /// </summary>
        public DialogMessage(string message, string title, string buttonText, Action action)
            : this(false, message, title, buttonText, action)
        {
        }

        /// <summary>
        /// Sets IsError and keeps only error.Message; a null error throws before the chained
        /// constructor runs.
        /// </summary>
        public DialogMessage(Exception error, string title, string buttonText, Action action)
            : this(true, error.Message, title, buttonText, action)
        {
        }
        
        /// <summary>
        /// Defaults to an "Ok" button with a null Action, so receivers must allow for no callback.
        /// </summary>
        public DialogMessage(string message, string title)
            : this(message, title, "Ok", null)
        {
        }

        public Action Action { get; }
        public Action<bool> ActionResult { get; }
        public string ButtonText { get; }
        public string CancelButtonText { get; }
        public string ConfirmButtonText { get; }
        public bool IsError { get; }
        public string Message { get; }
        public string Title { get; }
    }
}
