using System;
using System.Windows.Input;

namespace AD9914.Commands
{
    /// <summary>
    /// A command made of an action and an optional test of whether it may run; WPF asks the test
    /// again whenever its CommandManager suggests a requery.
    /// </summary>
    public class DelegatedCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public DelegatedCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegatedCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return (_canExecute == null) || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
