using System;
using System.Windows;
using System.Windows.Input;

namespace WashFusion.ViewModel.Commands
{
    public class MinimizeApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises CanExecuteChanged so bound controls query CanExecute again, which is false once
        /// minimized.
        /// </summary>
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return Application.Current.MainWindow.WindowState != WindowState.Minimized;
        }
    }
}
