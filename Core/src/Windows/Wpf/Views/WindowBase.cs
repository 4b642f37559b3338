/*
 * Window counterpart of UserControlBase: while loaded it catches Validation.Error from its
 * content, reports exception-based binding errors to a ViewModelBase DataContext as
 * UiValidationError items, and hands other rule failures to ProcessAdditionalRules.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Core.Windows.Wpf.ViewModels;
using System.Text;

namespace Core.Windows.Wpf.Views
{
    /// <summary>
    /// Base window that is DataContext aware for ViewModelBase
    /// </summary>
    public class WindowBase : Window
    {
        // Cache the delegate so that it can be removed
        // See: https://docs.microsoft.com/en-us/dotnet/api/system.delegate#Anchor_4

        private RoutedEventHandler? m_errorEventRoutedEventHandler;

        public WindowBase()
        {
            // Process validation errors
            Loaded += (sender, e) =>
            {
                m_errorEventRoutedEventHandler = new RoutedEventHandler(HandleExceptionValidationErrors);
                // With handledEventsToo set, errors a child already handled still arrive.
                AddHandler(Validation.ErrorEvent, m_errorEventRoutedEventHandler, true);
            };

            Unloaded += (sender, e) =>
            {
                // The handler stored on Loaded is the one removed; a later Loaded adds a fresh
                // one.
                RemoveHandler(Validation.ErrorEvent, m_errorEventRoutedEventHandler!);
                m_errorEventRoutedEventHandler = null;
            };
        }
 
        /// <summary>
        /// Override to react to failures of other rules; by default nothing happens.
        /// </summary>
        protected virtual void ProcessAdditionalRules(ValidationErrorEventArgs args)
        {
        }

        private void HandleExceptionValidationErrors(object? sender, RoutedEventArgs e)
        {
            if (e is ValidationErrorEventArgs args)
            {
                if (args.Error.RuleInError is ExceptionValidationRule)
                {
                    if (args.Error.BindingInError is BindingExpression bindingExpression)
                    {
                        // Exception errors are ignored unless the DataContext is a ViewModelBase.
                        if (DataContext is ViewModelBase viewModelBase)
                        {
                            var dataItemName = bindingExpression.DataItem.ToString();
                            // Path.Path is the binding's path text, e.g. "Customer.Name", used as
                            // the PropertyName.
                            var path = bindingExpression.ParentBinding.Path.Path;
                            var errorMessageBuilder = new StringBuilder();

                            // Joins one line per exception error on the source element, so a
                            // second error on the same element repeats the path.
                            foreach (var error in Validation.GetErrors((DependencyObject)args.OriginalSource))
                            {
                                if (error.RuleInError is ExceptionValidationRule)
                                {
                                    errorMessageBuilder.AppendFormat("{0} has error", path);
                                    errorMessageBuilder.AppendLine(error.Exception?.InnerException?.Message ??
                                                             error.ErrorContent.ToString());
                                }
                            }

                            // Removed builds the error from the same item and path as Added, so
                            // both share one Key.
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
                                // Only reached with a value outside Added and Removed.
                                throw new ArgumentOutOfRangeException(nameof(args.Action),
                                    args.Action, 
                                    "Action value was not programmed.");
                            }
                        }
                    }
                }
                else
                {
                    // Every non-exception rule failure goes here, for both Added and Removed.
                    ProcessAdditionalRules(args);
                }
            }
        }
    }
}
