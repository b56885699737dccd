using System;
using System.Windows;
using System.Windows.Input;
using WashAndGo.Position;

namespace WashAndGo.ViewModel.Commands
{
    /// <summary>
    /// Minimizes the main window. It is disabled while the window is already minimized.
    /// </summary>
    public class MinimizeApplicationCommand
        : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            // Restoring the window changes CanExecute back, so bound controls query it then too.
            Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;

            // Tells bound controls to query CanExecute again.
            if (CanExecuteChanged == null) return;
            CanExecuteChanged(this, EventArgs.Empty);
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                return false;
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
