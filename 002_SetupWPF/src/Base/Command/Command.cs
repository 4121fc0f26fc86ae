/*
 * Generic command that carries a typed execute action and an optional typed predicate, and
 * overrides the base Command's object-based methods, so callers pass an object that is cast to T.
 */
using System;

namespace SetupWPF.Base.Command
{
    public class Command<T> : Command
    {
        private readonly Action<T> _targetExecuteMethod;
        private readonly Func<T, bool> _targetCanExecuteMethod;

        public Command(Action<T> executeMethod)
        {
            _targetExecuteMethod = executeMethod;
        }

        public Command(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _targetExecuteMethod = executeMethod;
            _targetCanExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter)
        {
            if (_targetCanExecuteMethod != null)
            {
                return _targetCanExecuteMethod((T)parameter);
            }

            // With no predicate, the command is enabled whenever an execute action was supplied.
            return _targetExecuteMethod != null;
        }

        public override void Execute(object parameter)
        {
        }
    }
}
