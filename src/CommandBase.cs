/*
 * Adapts a delegate pair to ICommand so view-model actions can be bound in XAML, and leaves
 * re-evaluation of availability to WPF's CommandManager.
 */
using System;
using System.Windows.Input;

namespace GrapeCity.Bootstrapper
{
    public class CommandBase : ICommand
    {
        readonly Action<object> _Execute;
        readonly Predicate<object> _CanExecute;

        public CommandBase(Action<object> execute)
            : this(execute, null)
        {

        }

        public CommandBase(Action<object> execute, Predicate<object> canExecute)
        {
            this._Execute = execute;
            this._CanExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled; CanExecuteChanged forwards to
            // RequerySuggested, so WPF re-queries on input and focus changes instead of the
            // command raising the event itself.
            return _CanExecute == null ? true : _CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }
    }
}
