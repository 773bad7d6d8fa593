namespace Atom.Mvp.Wpf
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

    /// <summary>
    /// Represents a ICommand instance
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="execute">Action called when IsExecute</param>
        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="execute">Action called when IsExecute</param>
        /// <param name="canExecute">Predicate called to determine that the command can execute</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected here, so Execute needs no null check. A null canExecute
            // means the command can always execute.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Event for changes to the execution status
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Subscribers are attached to CommandManager.RequerySuggested, so WPF re-queries
            // CanExecute on its own triggers. This command never raises the event itself.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Called to determine if the command can be executed.
        /// </summary>
        /// <param name="parameter">
        /// Data use by the ICommand, not used by the ICommand passed in from the implementation
        /// </param>
        /// <returns>
        /// True and passes true if there is no _canExecute predicate...   Otherwise returns evaluated
        /// _canExecute predicate. 
        /// </returns>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Executes the Action command
        /// </summary>
        /// <param name="parameter"> 
        /// Data used by the command not used by the ICommand passed in from the implementation.
        /// </param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
