// Stand-in for the maker's AbGui library (not in this tree): a command that calls the given delegate.
using System;
using System.Windows.Input;

namespace AbGui.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// The command can always run, so this never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
