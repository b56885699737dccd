/*
 * Switches the main window between maximized and normal on each execution; any other state, such
 * as minimized, becomes maximized.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WashFusion.ViewModel.Commands
{
    public class ToggleApplicationSizeCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = (Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            // CanExecute is always true, yet listeners are still told to query it again after each
            // toggle.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
