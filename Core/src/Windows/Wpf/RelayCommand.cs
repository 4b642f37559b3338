using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Core.Windows.Wpf
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// This class is available in MVVMLight, consider using RelayCommand<T> or RelayCommand
    /// </summary>
    [Obsolete("Use RelayCommand or RelayCommand<T> in MVVMLight")]
    public class RelayCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Required; the constructor rejects null.
        /// </summary>
        private readonly Action<object?> m_execute;
        /// <summary>
        /// Optional; null means the command can always run.
        /// </summary>
        private readonly Predicate<object?>? m_canExecute;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="RelayCommand"/>.
        /// </summary>
        /// <param name="execute">Command to execute. The Parameters are the Commands's user parameters.</param>
        /// <param name="canExecute">Predicates to determine if command should execute. The Parameters are the Commands's user parameters.
        /// If set to NULL, the CanExecute method will always return TRUE
        /// Commands will be automatically requeried after this method is executed </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="execute"/> is <see langword="null"/>.
        /// </exception>
        public RelayCommand(Action<object?> execute, Predicate<object?>? canExecute)
        {
            // Failing here surfaces a missing delegate at construction instead of on first use.
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RelayCommand"/>.
        /// </summary>
        /// <param name="execute">Method to execute. The object parameter is the Command's parameter set by the binding engine.</param>
        public RelayCommand(Action<object?> execute)
            :this(execute, null)
        {
        }

        #endregion // Constructors

        #region ICommand Members

        /// <summary>
        /// ICommand.CanExecuteChanged implementation
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            // Subscriptions go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
            // its own input and focus changes. This class has no way to raise the event itself.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        ///<summary>
        ///Defines the method that determines whether the command can execute in its current state.
        ///</summary>
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        ///<returns>
        ///true if this command can be executed; otherwise, false.
        ///</returns>
        [DebuggerStepThrough]
        public bool CanExecute(object? parameter)
        {
            // Null predicate means always executable.
            return m_canExecute == null || m_canExecute(parameter);
        }

        ///<summary>
        ///Defines the method to be called when the command is invoked.
        ///</summary>
        ///<param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object? parameter)
        {
            // CanExecute is not rechecked here; the command source is expected to do that.
            m_execute(parameter);
        }

        #endregion
    }
}
