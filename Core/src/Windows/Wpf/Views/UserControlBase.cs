/*
 * Base UserControl that forwards exception-based binding errors from its content to the
 * ViewModelBase in its DataContext. It listens to Validation.Error while loaded, turns each added
 * or removed error into a UiValidationError, and passes other rule failures to an overridable
 * hook.
 */
using Core.Windows.Wpf.ViewModels;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Core.Windows.Wpf.Views
{
    /// <summary>
    /// Base user control that is DataContext aware for ViewModelBase
    /// </summary>
    ///
    public class UserControlBase : UserControl
    {
        // Cache the delegate so that it can be removed
        // See: https://docs.microsoft.com/en-us/dotnet/api/system.delegate#Anchor_4

        private RoutedEventHandler? m_errorEventRoutedEventHandler;

        public UserControlBase()
        {
            // Process validation errors
            Loaded += (sender, e) =>
            {
                m_errorEventRoutedEventHandler = new RoutedEventHandler(HandleExceptionValidationErrors);
                // Passing true receives Validation.Error even after a child marked it handled; the
                // event only arrives from bindings with NotifyOnValidationError set.
                AddHandler(Validation.ErrorEvent, m_errorEventRoutedEventHandler, true);
            };

            Unloaded += (sender, e) =>
            {
                // Loaded and Unloaded can each fire more than once, so the handler is removed here
                // and added again on the next Loaded.
                RemoveHandler(Validation.ErrorEvent, m_errorEventRoutedEventHandler!);
                m_errorEventRoutedEventHandler = null;
            };
        }


        /// <summary>
        /// Empty by default; receives Added and Removed events whose rule is not
        /// ExceptionValidationRule, such as DataErrorValidationRule failures.
        /// </summary>
        protected virtual void ProcessAdditionalRules(ValidationErrorEventArgs args)
        {
        }


        private void HandleExceptionValidationErrors(object? sender, RoutedEventArgs e)
        {
            if (e is ValidationErrorEventArgs args)
            {
                // ExceptionValidationRule covers exceptions thrown while converting or setting the
                // source value.
                if (args.Error.RuleInError is ExceptionValidationRule)
                {
                    if (args.Error.BindingInError is BindingExpression bindingExpression)
                    {
                        // With no ViewModelBase as DataContext, exception errors are dropped.
                        if (DataContext is ViewModelBase viewModelBase)
                        {
                            // DataItem is the binding's source object; without a ToString override
                            // this is its type's full name.
                            var dataItemName = bindingExpression.DataItem.ToString();
                            var path = bindingExpression.ParentBinding.Path.Path;
                            var errorMessageBuilder = new StringBuilder();

                            // The message covers every exception error currently on the element
                            // raising the event, not just the one in args.
                            foreach (var error in Validation.GetErrors((DependencyObject)args.OriginalSource))
                            {
                                if (error.RuleInError is ExceptionValidationRule)
                                {
                                    errorMessageBuilder.AppendFormat("{0} has error", path);
                                    // A setter exception reaches the binding wrapped, so the inner
                                    // message is preferred, with ErrorContent as fallback.
                                    errorMessageBuilder.AppendLine(error.Exception?.InnerException?.Message ??
                                                                   error.ErrorContent.ToString());
                                }
                            }

                            if (args.Action == ValidationErrorEventAction.Added)
                            {
                                var uiValidationError =
                                    new UiValidationError(dataItemName, path, errorMessageBuilder.ToString());
                                viewModelBase.AddUiValidationError(uiValidationError);
                            }
                            else if (args.Action == ValidationErrorEventAction.Removed)
                            {
                                var uiValidationError =
                                    new UiValidationError(dataItemName, path, errorMessageBuilder.ToString());
                                viewModelBase.RemoveUiValidationError(uiValidationError);
                            }
                            else
                            {
                                // ValidationErrorEventAction defines only Added and Removed, so
                                // this is reached only with an undefined value.
                                throw new System.ArgumentOutOfRangeException(nameof(args.Action),
                                    args.Action,
                                    "Action value was not programmed.");
                            }
                        }
                    }
                }
                else
                {
                    ProcessAdditionalRules(args);
                }
            }
        }


        /// <summary>
        /// Calls Cleanup on the ViewModelBase set as DataContext.
        /// </summary>
        public void Cleanup()
        {
            // Does nothing when the DataContext is not a ViewModelBase.
            if (DataContext is ViewModelBase viewModelBase)
            {
                viewModelBase.Cleanup();
            }
        }
    }
}
