using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using WashAndGo.Api.Model;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Dialog.Schedule;
using WashAndGo.Model.Enums;

namespace WashAndGo.Model.Settings
{
    /// <summary>
    /// The program's settings (App.Settings), kept as JSON in the application's local data folder.
    /// Every change raises PropertyChanged; nothing is written before Save.
    /// </summary>
    public class WashAndGoSettings : BaseSettings, ISettings
    {
        private const string SettingsFileName = "WashAndGoSettings.json";
        private const string BackupFolderName = "Backups";

        /// <summary>
        /// A last cleaning on this date means that none has happened yet.
        /// </summary>
        public static readonly DateTime NeverCleaned = new DateTime(2000, 1, 1);

        private string _filePath;
        private string _backupDirectory;
        private bool _backupActive = true;
        private bool _protectBackupWithPassword;
        private string _cryptedBackupPassword;
        private ReportFileType _selectedExportFileType;
        private MaxBackupSize _selectedMaxBackupSize;
        private KeepFileTime _selectedKeepFileTime;
        private bool _automationActive;
        private bool _cleaningActive;
        private AutoClean _autoCleaning;
        /// <summary>
        /// The timing containers start non-null, so a schedule can be shown before any is stored.
        /// </summary>
        private DailyContainer _autoCleaningDailyTiming = new DailyContainer();
        private WeeklyContainer _autoCleaningWeeklyTiming = new WeeklyContainer();
        private bool _autoCleanAfterScan;
        private bool _showAmPmTime;
        private bool _showOnboardingOnStart = true;
        private DateTime _lastCleaning = NeverCleaned;
        private CleaningResultValueObject _lastCleaningResult;
        /// <summary>
        /// Starts empty, not null. Changing items in the list raises no PropertyChanged; only
        /// assigning a new list does.
        /// </summary>
        private List<CleaningException> _cleaningExceptions = new List<CleaningException>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Where the backups and protocols go. Setting it also makes it the backup folder of the
        /// cleaning (Backup.DefaultBackupFolder).
        /// </summary>
        public string BackupDirectory
        {
            get => _backupDirectory;
            set
            {
                // Only a real change updates the cleaning's folder and notifies BackupFolder, so
                // setting the same path again has no effect.
                if (SetProperty(ref _backupDirectory, value))
                {
                    // A static shared by the cleaning: the last settings object to change its
                    // folder decides where backups go.
                    WashAndGo.Api.Backup.DefaultBackupFolder = value;
                    InvokePropertyChanged(nameof(BackupFolder));
                }
            }
        }

        /// <summary>
        /// The older screens' name for BackupDirectory: the same value.
        /// </summary>
        [JsonIgnore]
        public string BackupFolder
        {
            // Kept out of the JSON by the attribute, so the file stores the folder only under
            // BackupDirectory.
            get => BackupDirectory;
            set => BackupDirectory = value;
        }

        public bool BackupActive
        {
            get => _backupActive;
            set => SetProperty(ref _backupActive, value);
        }

        public bool ProtectBackupWithPassword
        {
            get => _protectBackupWithPassword;
            set => SetProperty(ref _protectBackupWithPassword, value);
        }

        /// <summary>
        /// The backup password as StringEncryptionHelper.EncryptString gives it.
        /// </summary>
        public string CryptedBackupPassword
        {
            get => _cryptedBackupPassword;
            set => SetProperty(ref _cryptedBackupPassword, value);
        }

        public ReportFileType SelectedExportFileType
        {
            get => _selectedExportFileType;
            set => SetProperty(ref _selectedExportFileType, value);
        }

        public MaxBackupSize SelectedMaxBackupSize
        {
            get => _selectedMaxBackupSize;
            set => SetProperty(ref _selectedMaxBackupSize, value);
        }

        public KeepFileTime SelectedKeepFileTime
        {
            get => _selectedKeepFileTime;
            set => SetProperty(ref _selectedKeepFileTime, value);
        }

        public bool AutomationActive
        {
            get => _automationActive;
            set => SetProperty(ref _automationActive, value);
        }

        public bool CleaningActive
        {
            get => _cleaningActive;
            set => SetProperty(ref _cleaningActive, value);
        }

        public AutoClean AutoCleaning
        {
            get => _autoCleaning;
            set => SetProperty(ref _autoCleaning, value);
        }

        public DailyContainer AutoCleaningDailyTiming
        {
            get => _autoCleaningDailyTiming;
            set => SetProperty(ref _autoCleaningDailyTiming, value);
        }

        public WeeklyContainer AutoCleaningWeeklyTiming
        {
            get => _autoCleaningWeeklyTiming;
            set => SetProperty(ref _autoCleaningWeeklyTiming, value);
        }

        public bool AutoCleanAfterScan
        {
            get => _autoCleanAfterScan;
            set => SetProperty(ref _autoCleanAfterScan, value);
        }

        public bool ShowAmPmTime
        {
            get => _showAmPmTime;
            set => SetProperty(ref _showAmPmTime, value);
        }

        public bool ShowOnboardingOnStart
        {
            get => _showOnboardingOnStart;
            set => SetProperty(ref _showOnboardingOnStart, value);
        }

        /// <summary>
        /// NeverCleaned (2000-01-01) until the first cleaning.
        /// </summary>
        public DateTime LastCleaning
        {
            get => _lastCleaning;
            set
            {
                if (SetProperty(ref _lastCleaning, value))
                {
                    // Bindings to the alias LastClean update too; the alias is not stored either.
                    InvokePropertyChanged(nameof(LastClean));
                }
            }
        }

        /// <summary>
        /// The older screens' name for LastCleaning: the same value.
        /// </summary>
        [JsonIgnore]
        public DateTime LastClean
        {
            get => LastCleaning;
            set => LastCleaning = value;
        }

        public CleaningResultValueObject LastCleaningResult
        {
            get => _lastCleaningResult;
            set => SetProperty(ref _lastCleaningResult, value);
        }

        public List<CleaningException> CleaningExceptions
        {
            get => _cleaningExceptions;
            set => SetProperty(ref _cleaningExceptions, value);
        }

        /// <summary>
        /// Read from the current language on each call and never stored.
        /// </summary>
        [JsonIgnore]
        public bool IsGermanLanguage => AbstractApplication.Language.IsGermanSelected;

        /// <summary>
        /// The settings file in the application's local data folder.
        /// </summary>
        public static WashAndGoSettings Load()
        {
            return Load(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), SettingsFileName));
        }

        /// <summary>
        /// A missing file gives the defaults. Without a stored backup folder the backups go to
        /// "Backups" beside the settings file, which is &lt;local data&gt;\Backups.
        /// </summary>
        public static WashAndGoSettings Load(string filePath)
        {
            var settings = Load<WashAndGoSettings>(filePath);
            // The path comes from the argument rather than the file, so Save writes back to where
            // the settings were read.
            settings._filePath = filePath;
            if (string.IsNullOrEmpty(settings.BackupDirectory))
            {
                // Goes through the setter, so the cleaning's DefaultBackupFolder is set and
                // PropertyChanged fires. For example, <local data>\WashAndGoSettings.json gives
                // <local data>\Backups.
                settings.BackupDirectory = Path.Combine(Path.GetDirectoryName(filePath), BackupFolderName);
            }
            return settings;
        }

        /// <summary>
        /// Writes the settings to the file they were loaded from.
        /// </summary>
        public void Save()
        {
            // _filePath is set only in Load(string).
            Save(_filePath);
        }

        public string GetTranslatedString(string key)
        {
            return AbstractApplication.Language.GetTranslation(key);
        }

        private bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values change nothing and raise nothing. Lists and containers compare by
            // reference unless their type overrides Equals.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            // The field is set first so handlers already read the new value.
            InvokePropertyChanged(propertyName);
            return true;
        }

        private void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
