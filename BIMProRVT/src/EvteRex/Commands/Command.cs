/*
 * Adapts untyped execute and can-execute delegates into a WPF command, passing the parameter
 * through unchanged.
 */
using System;

namespace EvteRex.Commands
{
    public class Command : CommandBase
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public Command(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            // With no predicate the command is enabled for every parameter, null included.
            if (this.canExecute == null)
                return true;

            return this.canExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            // The execute delegate is called as given; nothing here checks it for null.
            this.execute(parameter);
        }
    }
}
