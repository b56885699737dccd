using System;
using System.Collections.Generic;
using System.Linq;
using AbCommons.ViewModels;
using ChuckCore.Perform;
using WashAndGo.Api;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// Holds the state shown while cleaning runs, plus the list of existing backups.
    /// </summary>
    public class WashAndGoViewModel : BaseViewModel
    {
        #region Variables


        private ActionStep? _currentAction;
        private List<CleanProtocol> _backups;
        private WAndGoState _currentState;
        private bool _hasProgressPercentage;
        private int _actualProgressPercentage;
        private long _filesInDatabase;
        private string _currentDetailedAction;
        private string _fileTraces;
        private string _registryTraces;
        private double _traceSize;


        public string CurrentDetailedAction
        {
            get => _currentDetailedAction;
            set => SetProperty(ref _currentDetailedAction, value);
        }
        public string RegistryTraces
        {
            get => _registryTraces;
            set => SetProperty( ref _registryTraces, value );
        }

        public string FileTraces
        {
            get => _fileTraces;
            set => SetProperty( ref _fileTraces, value );
        }

        /// <summary>
        /// The current clean action is proceses on the background
        /// </summary>
        public ActionStep? CurrentAction
        {
            get => _currentAction;
            set => SetProperty(ref _currentAction, value);
        }

        /// <summary>
        /// A list with all existing backups
        /// </summary>
        public List<CleanProtocol> Backups
        {
            get => _backups;
            set => SetProperty(ref _backups, value);
        }

        /// <summary>
        /// The view model for the setting view
        /// </summary>
        public SettingsViewModel Settings { get; set; }

        /// <summary>
        /// How much safe space do we save?
        /// </summary>
        public double TraceSize
        {
            get => _traceSize;
            set => SetProperty(ref _traceSize, value);
        }

        /// <summary>
        /// How much files do we track in the database?
        /// </summary>
        public long FilesInDatabase
        {
            get => _filesInDatabase;
            set => SetProperty(ref _filesInDatabase, value);
        }

        /// <summary>
        /// What's our current state?
        /// </summary>
        public WAndGoState CurrentState
        {
            get => _currentState;
            set => SetProperty(ref _currentState, value);
        }

        /// <summary>
        /// The progress so far
        /// </summary>
        public int ActualProgressPercentage
        {
            get => _actualProgressPercentage;
            set => SetProperty(ref _actualProgressPercentage, value);
        }

        /// <summary>
        /// Did we use a progress action?
        /// </summary>
        public bool HasProgressPercentage
        {
            get => _hasProgressPercentage;
            set => SetProperty(ref _hasProgressPercentage, value);
        }
        #endregion
        public WashAndGoViewModel()
        {
            CurrentDetailedAction = string.Empty;
            // The trace counts start as the text "0", so the view shows zero before the first
            // scan.
            RegistryTraces = "0";
            FileTraces = "0";
        }
        /// <summary>
        /// An existing list is replaced by an empty one first, with a change raised. If no backups
        /// are found, Backups keeps that empty list, or stays null.
        /// </summary>
        public void LoadBackUps()
        {
            if (Backups != null)
            {
                Backups = new List<CleanProtocol>();
            }
            // BackupDirectory must form an absolute URI, or the Uri constructor throws.
            List<CleanProtocol> backups = CleanProtocol.FromPath(new Uri(App.Settings.BackupDirectory));
            // Backups are ordered newest first by their time.
            if ( backups.Count > 0 ) Backups = backups.OrderByDescending( p => p.Time ).ToList();
        }
    }
}
