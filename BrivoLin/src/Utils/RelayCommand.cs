/*
 * Adapts a delegate and an optional predicate to ICommand so view models can bind actions to
 * controls; the constructor rejects a null action.
 */
using System;
using System.Windows.Input;

namespace BrivoLin.Utils
{
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> execute;
        readonly Predicate<object> canExecute;

        #endregion // Fields

        /// <summary>
        /// Create relay command
        /// </summary>
        /// <param name="exec">Execute action</param>
        public RelayCommand(Action<object> exec) : this(exec, null)
        {
        }

        /// <summary>
        /// Create relay command
        /// </summary>
        /// <param name="exec">Execute action</param>
        /// <param name="canExec">Can execute action</param>
        public RelayCommand(Action<object> exec, Predicate<object> canExec)
        {
            if (exec == null)
                throw new ArgumentNullException("execute");

            this.execute = exec;
            this.canExecute = canExec;
        }

        #region ICommand Members

        /// <summary>
        /// Forwards to CommandManager.RequerySuggested, so WPF re-asks CanExecute on its own
        /// triggers and this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            // With no predicate, the command can always execute.
            if (canExecute == null)
                return true;
            else
                return canExecute(parameters);
        }

        public void Execute(object parameters)
        {
            // Does not check CanExecute first; bound controls do that before calling.
            execute(parameters);
        }
        #endregion // ICommand Members
    }
}
