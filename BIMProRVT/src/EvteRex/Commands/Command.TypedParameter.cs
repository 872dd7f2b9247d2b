/*
 * Adapts a pair of delegates typed on T into a WPF command. The untyped command parameter is
 * pattern-matched to T before either delegate is called.
 */
using System;

namespace EvteRex.Commands
{
    public class Command<T> : CommandBase
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public Command(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            if (this.canExecute == null)
                return true;


            if (parameter is T typedParam)
                return canExecute(typedParam);
            else 
                return canExecute(default(T));

        }

        public override void Execute(object parameter)
        {
            if (parameter is T typedParam)
                execute(typedParam);
            else if (parameter == null && typeof(T).IsClass)
                execute(default(T));
        }
    }
}
