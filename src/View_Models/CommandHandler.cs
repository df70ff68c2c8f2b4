/*
 * Adapts an action and a can-execute predicate to WPF's ICommand, ignoring the command parameter.
 */
using System;
using System.Windows.Input;

namespace RaltaNix.View_Models
{
    class CommandHandler : ICommand
    {
        private Action _action;
        private Func<bool> _canExecute;

        public CommandHandler(Action action, Func<bool> canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Lets WPF re-query CanExecute whenever CommandManager suggests it, such as after
            // input or focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Both delegates must be non-null.
            return _canExecute.Invoke();
        }

        public void Execute(object parameter)
        {
            _action.Invoke();
        }
    }
}
