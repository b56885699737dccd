/*
 * Backs a rename dialog for a cleaning plan. The constructor copies the plan's current name into
 * Name. UpdateNameCommand writes the edited value back to the plan and raises ButtonClicked with
 * OK, and CancelCommand raises Cancel without touching the plan.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels {
    public class ChangeAutomationNameDialogViewModel : BaseViewModel, IAbMessageBoxResultCommand {
        private readonly IAbLog _log;
        private readonly CleaningPlanViewModel _cleaningPlanViewModel;
        private string _name;

        public string Name {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public ICommand CancelCommand { get; }
        public ICommand UpdateNameCommand { get; }

        public event ButtonClicked ButtonClicked;

        public ChangeAutomationNameDialogViewModel (IAbLog log, CleaningPlanViewModel cleaningPlanViewModel) {
            _log = log;
            _cleaningPlanViewModel = cleaningPlanViewModel;
            Name = _cleaningPlanViewModel.Name;
            CancelCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            UpdateNameCommand = new RelayCommand(UpdateName, CanUpdateName);
        }

        /// <summary>
        /// Blank or whitespace-only names keep the update command disabled, so the plan never
        /// receives an empty name through this dialog.
        /// </summary>
        private bool CanUpdateName (object obj) {
            return !string.IsNullOrWhiteSpace(Name);
        }

        private void UpdateName (object obj) {
            // Logged before the assignment so the message still shows the old name next to the new
            // one.
            _log.Debug($"Updating automation job name from '{_cleaningPlanViewModel.Name}' to '{Name}'");
            _cleaningPlanViewModel.Name = Name;
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));

        }
    }
}
