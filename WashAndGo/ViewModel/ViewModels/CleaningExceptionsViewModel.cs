/*
 * Edits the list of cleaning exception patterns. The collection is filled from App.Settings at
 * construction, and each add, delete or check change is applied to both the collection and
 * App.Settings.CleaningExceptions, then saved at once. HasEntries and AllChecked are computed from
 * the collection, so the methods that change it announce those properties by hand. Back clears the
 * input and switches the main window to the settings view through the shared base view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using WashAndGo.ViewModel.Language;
using WashAndGo.Model;
using System;

namespace WashAndGo.ViewModel.ViewModels
{
    public class CleaningExceptionsViewModel : BaseViewModel
    {
        #region Variables

        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private string _exceptionPattern;

        public ObservableCollection<CleaningException> CleaningExceptions { get; }
        /// <summary>
        /// Computed, so Add, Delete and InitList raise its change explicitly.
        /// </summary>
        public bool HasEntries => CleaningExceptions.Any();

        public bool AllChecked
        {
            get => CleaningExceptions.All(ce => ce.IsChecked);
            set
            {

                // Only items whose state differs are changed; if none differ, the setter returns
                // without raising any change.
                IEnumerable<CleaningException> lstToCheck = CleaningExceptions.Where(i => i.IsChecked != value);

                if (!lstToCheck.Any()) return;

                foreach (CleaningException item in lstToCheck)
                {
                    item.IsChecked = value;
                }

                InvokePropertyChanged(nameof(CleaningExceptions));
            }
        }

        public string ExceptionPattern
        {
            get => _exceptionPattern;
            set => SetProperty(ref _exceptionPattern, value);
        }

        #endregion

        #region Commands

        public ICommand BackCommand { get; }
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand CheckCommand { get; }

        #endregion

        public CleaningExceptionsViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel)
        {
            BackCommand = new RelayCommand(Back);
            AddCommand = new RelayCommand(Add, CanAdd);
            DeleteCommand = new RelayCommandGeneric<CleaningException>(Delete);
            CheckCommand = new RelayCommand(CheckChanged);

            CleaningExceptions = new();

            _washAndGoBaseViewModel = washAndGoBaseViewModel;

            InitList();
        }

        private bool CanAdd(object obj)
        {
            // Rejects blank input and any pattern that contains an existing entry's text, ignoring
            // case. With "temp" stored, both "TEMP" and "mytemp.log" are refused, but "tem" is
            // allowed.
            return !string.IsNullOrWhiteSpace(ExceptionPattern) &&
                   !CleaningExceptions.Any(ce => ExceptionPattern.IndexOf(ce.Text, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }

        private void InitList()
        {
            // The collection holds the same CleaningException instances as the settings list, so
            // toggling IsChecked changes the settings entries too.
            foreach (CleaningException cleaningException in App.Settings.CleaningExceptions)
            {
                CleaningExceptions.Add(cleaningException);
            }

            InvokePropertyChanged(nameof(HasEntries));
        }

        private void CheckChanged(object obj)
        {
            // Replaces the settings list with a copy of the current collection and saves it, then
            // has the view read AllChecked again.
            App.Settings.CleaningExceptions = CleaningExceptions.ToList();
            App.Settings.Save();
            InvokePropertyChanged(nameof(AllChecked));
        }

        private void Add(object obj)
        {
            var ce = new CleaningException()
                { Text = ExceptionPattern, IsChecked = true };
            // The same instance goes into both lists, which lets Delete remove it from both by
            // reference.
            CleaningExceptions.Add(ce);
            App.Settings.CleaningExceptions.Add(ce);
            App.Settings.Save();
            // Clearing the input makes CanAdd false until new text is typed.
            ExceptionPattern = string.Empty;

            InvokePropertyChanged(nameof(HasEntries));
        }

        private void Delete(CleaningException item)
        {
            CleaningExceptions.Remove(item);
            App.Settings.CleaningExceptions.Remove(item);
            App.Settings.Save();

            InvokePropertyChanged(nameof(HasEntries));
        }

        private void Back(object obj)
        {
            ExceptionPattern = string.Empty;
            // Navigation goes through the main window's ShowViewCommand with the settings view
            // name, so it takes the same path as any other view change.
            _washAndGoBaseViewModel.MainWindowViewModel.ShowViewCommand.Execute(_washAndGoBaseViewModel.MainWindowViewModel.SettingsView);
        }
    }
}
