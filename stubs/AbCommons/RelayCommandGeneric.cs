// Stand-in for the maker's AbCommons library (not in this tree): a command that hands its typed parameter to the given delegate.
using System;
using System.Windows.Input;

namespace AbCommons.Commands
{
    public class RelayCommandGeneric<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommandGeneric(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
