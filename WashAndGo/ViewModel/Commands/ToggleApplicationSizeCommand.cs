/*
 * Switches the main window between maximized and normal size as a WPF command that can always run,
 * and raises its own CanExecuteChanged after each switch.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WashAndGo.Position;

namespace WashAndGo.ViewModel.Commands
{
    public class ToggleApplicationSizeCommand
        : ICommand
    {
        public void Execute(object parameter)
        {
            // Any state other than Maximized, including Minimized, becomes Maximized.
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;

            if (CanExecuteChanged == null) return;
            CanExecuteChanged(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {            
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
