/*
 * Shared base for both command classes. Subclasses supply CanExecute and Execute, and
 * CanExecuteChanged subscriptions are forwarded to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace EvteRex.Commands
{
    public abstract class CommandBase : ICommand
    {
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
