/*
 * Minimizes the application's main window as a WPF command, and reports itself unavailable while
 * that window is already minimized. Availability is checked again on each requery cycle of the
 * command manager.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WashAndGo.Position;

namespace WashAndGo.ViewModel.Commands
{
    public class MinimizeApplicationCommand
        : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;

            // Forces an immediate requery, so controls bound to this command disable right after
            // minimizing instead of waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        public bool CanExecute(object parameter)
        {
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                return false;
            return true;
        }

        /// <summary>
        /// Follows CommandManager.RequerySuggested, so bound controls query CanExecute again also
        /// when the window is restored.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
