using System;
using System.Windows.Input;

namespace SetupWPF.Base.Command
{
    public class Command : ICommand
    {
        private readonly Action _targetExecuteMethod;

        public Command()
        {
        }

        public Command(Action executeMethod)
        {
            _targetExecuteMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return _targetExecuteMethod != null;
        }

        public virtual void Execute(object parameter)
        {
            _targetExecuteMethod?.Invoke();
        }
    }
}
