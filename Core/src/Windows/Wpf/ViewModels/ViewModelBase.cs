/*
 * Base for view models. Property values live in a concurrent store keyed by property name, which
 * derived classes read and write through GetValue and SetValue with a property expression.
 * PropertyChanged is raised only when a value actually changes. Validation errors that the view
 * reports are kept by key and read back either per property or all together. Close only asks a
 * listener to close the view, and Dispose passes on to OnDispose.
 */
namespace Core.Windows.Wpf.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Base view model: property values kept by name and raised on change, UI validation errors
    /// reported by the view, close requests and disposal.
    /// </summary>
    public abstract class ViewModelBase : IViewModel
    {
        // View models set their properties from worker threads as well as the UI thread.
        private readonly ConcurrentDictionary<string, object> m_values = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Keyed by each error's Key, so several errors can belong to one property.
        /// </summary>
        private readonly Dictionary<string, UiValidationError> m_uiValidationErrors = new Dictionary<string, UiValidationError>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action RequestClose;

        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// All messages, one a line, or an empty string when there are none.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, m_uiValidationErrors.Values.Select(x => x.ErrorMessage));

        /// <summary>
        /// The first stored error for the named property, or null if it has none.
        /// </summary>
        public string this[string columnName] =>
            m_uiValidationErrors.Values.FirstOrDefault(x => x.PropertyName == columnName)?.ErrorMessage;

        public void AddUiValidationError(UiValidationError uiValidationError)
        {
            // Adding an error with a key that is already stored replaces that error.
            m_uiValidationErrors[uiValidationError.Key] = uiValidationError;
        }

        public void RemoveUiValidationError(UiValidationError uiValidationError)
        {
            // Removal goes by key alone, and a key that is not stored is ignored.
            m_uiValidationErrors.Remove(uiValidationError.Key);
        }

        public virtual void Cleanup()
        {
        }

        public void Close()
        {
            // Does nothing if no view has subscribed.
            RequestClose?.Invoke();
        }

        public void Dispose()
        {
            // Cleanup is not called here; derived classes put their disposal work in OnDispose.
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        protected T GetValue<T>(Expression<Func<T>> propertySelector)
        {
            // A property never set reads as default(T), for example 0 for an int or null for a
            // string.
            return m_values.TryGetValue(GetPropertyName(propertySelector), out var value) ? (T)value : default(T);
        }

        protected void SetValue<T>(Expression<Func<T>> propertySelector, T value)
        {
            var propertyName = GetPropertyName(propertySelector);
            // Equals compares boxed value types by value. A value set for the first time still
            // raises the event: calling SetValue(() => Count, 0) on an unset Count stores 0 and
            // notifies, even though GetValue already returned 0.
            if (m_values.TryGetValue(propertyName, out var current) && Equals(current, value))
            {
                return;
            }

            m_values[propertyName] = value;
            // Raised on the thread that set the value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertySelector)
        {
            // The selector must be a plain member access such as () => Name; any other body fails
            // the MemberExpression cast with an InvalidCastException.
            return ((MemberExpression)propertySelector.Body).Member.Name;
        }
    }
}
