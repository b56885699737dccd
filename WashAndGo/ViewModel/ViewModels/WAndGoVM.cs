/*
 * Holds the observable state of a cleaning run for data binding: the current step and its detail
 * text, trace counts and size, database file count, progress, overall state, result, tools and
 * backups. Every property except Settings and CurrentSearch raises PropertyChanged through
 * SetField, and only when its value actually changes. LoadBackUps refreshes BackUps from the
 * configured backup folder.
 */
using ChuckCore.Perform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AbCommons.Enums;
using AbCommons.Helper;
using AbCommons.Interfaces;
using AbCommons.Model;
using AbCommons.Singleton;
using AbCommons.Threads;
using AbCommons.Types;
using AbDefault;
using AbDefault.ViewModel.ViewModels.Support;
using AbLogger;
using AbRegistration;
using NmGui.Model.ValueObject;
using WashAndGo.Api;
using WashAndGo.Forms.Cleaner;
using WashAndGo.Model;
using WashAndGo.Model.Tools;
using WashAndGo.Model.ValueObject;

namespace WashAndGo.ViewModel.ViewModels
{
    public class WAndGoVM : INotifyPropertyChanged
    {
        private string _currentDetailedAction;
        private string _registryTraces;
        private string _fileTraces;
        private ActionStep? _currentAction;
        private List<CleanProtocol> _backUps;
        private List<ToolValueObject> _tools;
        private SettingsViewModel _settings;
        private string _traceSize;
        private long _filesInDatabase;
        private WAndGoState _currentState;
        private int _actualProgressPercentage;
        private bool _hasProgressPercentage;
        private CleaningResultValueObject _cleaningResult;

        /// <summary>
        /// Taken from Main.CurrentSearch once, at construction; later changes there are not seen
        /// here, and the setter raises no notification.
        /// </summary>
        public Search CurrentSearch { get; set; } = Main.CurrentSearch;

        public WAndGoVM()
        {
            // Starts with empty detail text and zero counts as text, so bindings show zero traces
            // before any search has run.
            CurrentDetailedAction = string.Empty;
            RegistryTraces = 0.ToString();
            FileTraces = 0.ToString();
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters need not pass it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate,
            // even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality; for the List properties that is reference
            // equality, so changing a list in place raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        public string CurrentDetailedAction
        {
            get { return _currentDetailedAction; }
            set
            {
                SetField(ref _currentDetailedAction, value);
            }
        }

        public string RegistryTraces
        {
            get { return _registryTraces; }
            set
            {
                SetField(ref _registryTraces, value);
            }
        }

        public string FileTraces
        {
            get { return _fileTraces; }
            set
            {
                SetField(ref _fileTraces, value);
            }
        }

        public ActionStep? CurrentAction
        {
            get { return _currentAction; }
            set
            {
                SetField(ref _currentAction, value);
            }
        }

        public List<CleanProtocol> BackUps
        {
            get { return _backUps; }
            set
            {
                SetField(ref _backUps, value);
            }
        }

        /// <summary>
        /// A current list is replaced by an empty one, with notification. If the folder yields no
        /// backups, BackUps remains that empty list, or null if it was never set. Otherwise the
        /// backups are sorted newest first.
        /// </summary>
        public void LoadBackUps()
        {
            // Assigning a new list rather than clearing the old one gives the view a new
            // reference, which SetField treats as a change.
            if (BackUps != null)
                BackUps = new List<CleanProtocol>();
            // The folder path from the settings goes through the Uri constructor, which throws for
            // a relative or malformed path.
            List<CleanProtocol> backUps = CleanProtocol.FromPath(new Uri(App.Settings.BackupFolder));
            if (backUps.Count > 0)
                BackUps = backUps.OrderByDescending(p => p.Time).ToList();
        }

        public List<ToolValueObject> Tools
        {
            get
            {
                return _tools;
            }
            set { SetField(ref _tools, value); }
        }

        public SettingsViewModel Settings
        {
            get { return _settings; }
            // Plain assignment with no notification, so bindings see a new SettingsViewModel only
            // when they read this property again.
            set { _settings = value; }
        }

        public string TraceSize
        {
            get { return _traceSize; }
            set
            {
                SetField(ref _traceSize, value);
            }
        }

        public long FilesInDatabase
        {
            get { return _filesInDatabase; }
            set
            {
                SetField(ref _filesInDatabase, value);
            }
        }

        public WAndGoState CurrentState
        {
            get { return _currentState; }
            set { SetField(ref _currentState, value); }
        }

        public int ActualProgressPercentage
        {
            get { return _actualProgressPercentage; }
            set { SetField(ref _actualProgressPercentage, value); }
        }

        public bool HasProgressPercentage
        {
            get { return _hasProgressPercentage; }
            set { SetField(ref _hasProgressPercentage, value); }
        }

        public CleaningResultValueObject CleaningResult
        {
            get { return _cleaningResult; }
            set { SetField(ref _cleaningResult, value); }
        }
    }
}
