using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Services;
using WashAndGo.Helper;
using WashAndGo.Model.Enums;
using WashAndGo.Services;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The cleaning wizard: introduction, scan, options, cleaning and result. It runs the scan and
    /// the cleanup through the scan-and-clean service and hands its events to the step view models.
    /// </summary>
    public class CleaningViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;
        private readonly Dispatcher _dispatcher;
        private readonly WgoApiService _wgoApiService;
        private ResultStepViewModel _resultStepViewModel;
        private CleaningProgressStep _status;
        private bool _scanCancelled;
        private bool _cleaning;

        /// <summary>
        /// Raised when a cleanup has finished; the dashboard records the last cleaning.
        /// </summary>
        public static event EventHandler CleaningDone;

        public CleaningResultService CleaningResultService { get; }
        /// <summary>
        /// Runs the scan and the cleanup; the older cleaner form hands on to it as well.
        /// </summary>
        public WgoApiService WgoApiService => _wgoApiService;
        public WorkerService WorkerService { get; }

        public IntroductionStepViewModel IntroductionStepViewModel { get; }
        public ScanningStepViewModel ScanningStepViewModel { get; }
        public OptionsStepViewModel OptionsStepViewModel { get; }
        public CleaningStepViewModel CleaningStepViewModel { get; }

        /// <summary>
        /// Created on first use: it reads the statistics, which the owner creates after this view model.
        /// </summary>
        public ResultStepViewModel ResultStepViewModel => _resultStepViewModel ??= new ResultStepViewModel(_log, _washAndGoBaseViewModel);

        public CleaningProgressStep Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public bool ScanCancelled
        {
            get => _scanCancelled;
            set => SetProperty(ref _scanCancelled, value);
        }

        public ICommand StartScanCommand { get; }
        public ICommand CancelBackupCommand { get; }
        public ICommand CancelCleaningCommand { get; }

        /// <summary>
        /// The scan-and-clean service with the program's name, version and texts; the PDF report
        /// gets the program's images (Resources/Images/Report).
        /// </summary>
        public static WgoApiService CreateWgoApiService(IAbLog log, CleaningResultService cleaningResultService)
        {
            Uri ReportImage(string name) => new Uri($"pack://application:,,,/WashAndGo;component/Resources/Images/Report/{name}.png");
            return WgoApiFactory.CreateWgoApiService(log, AbstractApplication.AppInformation.AppName, cleaningResultService, AbstractApplication.Language.GetTranslation,
                AbstractApplication.AppInformation.Version, ReportImage("Logo"), ReportImage("Header"), ReportImage("Footer"), ReportImage("Watermark"));
        }

        public CleaningViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
            _dispatcher = Dispatcher.CurrentDispatcher;

            CleaningResultService = new CleaningResultService(log, AbstractApplication.AppInformation);
            WorkerService = new WorkerService(CleaningResultService);
            _wgoApiService = CreateWgoApiService(log, CleaningResultService);

            IntroductionStepViewModel = new IntroductionStepViewModel(log, this, WorkerService);
            ScanningStepViewModel = new ScanningStepViewModel(log, this);
            OptionsStepViewModel = new OptionsStepViewModel(log, this, _dispatcher, washAndGoBaseViewModel);
            CleaningStepViewModel = new CleaningStepViewModel(log, this);

            _wgoApiService.ScanStatusChanged += ScanningStepViewModel.OnScanStatusChanged;
            _wgoApiService.ScanCancelled += ScanningStepViewModel.OnScanCancelled;
            _wgoApiService.ScanFinished += ScanningStepViewModel.OnScanFinished;
            _wgoApiService.ScanFinished += OnScanFinished;
            _wgoApiService.CleanupProgressChanged += OnCleanupProgressChanged;
            _wgoApiService.CleanupFinished += OnCleanupFinished;

            StartScanCommand = new RelayCommand(x => StartScan(), x => CanStartScan());
            CancelBackupCommand = new RelayCommand(x => CancelCleanup());
            CancelCleaningCommand = new RelayCommand(x => CancelCleanup());
        }

        private bool CanStartScan()
        {
            return WorkerService.IsWashAndGoReady && !_cleaning && Status != CleaningProgressStep.Scanning;
        }

        /// <summary>
        /// Checks for running browsers first: their data is left out of this scan, or they are
        /// closed, or the scan is not started, as the user chooses.
        /// </summary>
        public void StartScan()
        {
            var search = _wgoApiService.PrepareScan(App.Settings.CleaningExceptions.Where(exception => exception.IsChecked).Select(exception => exception.Text), App.Settings.IsGermanLanguage);
            if (!ApplicationCheckHelper.CheckForRunningBrowsers(ExternalApplicationPolicy.AskFirst, search, AbstractApplication.Language.GetTranslation, _log, _washAndGoBaseViewModel.MainWindowViewModel))
            {
                _log?.Info("Scan not started: running browsers");
                return;
            }

            ResetSteps();
            ScanCancelled = false;
            Status = CleaningProgressStep.Scanning;
            _wgoApiService.StartScan();
        }

        public void CancelScan()
        {
            ScanCancelled = true;
            Status = CleaningProgressStep.ScanCancelled;
            _wgoApiService.CancelScan();
        }

        private void OnScanFinished(object sender, ScanFinishedEventArgs e)
        {
            if (e.Cancelled || e.FinishedWithError)
            {
                _log?.Info($"Scan ended (cancelled: {e.Cancelled}, error: {e.FinishedWithError})");
                _dispatcher.Invoke(ResetView);
                return;
            }

            OptionsStepViewModel.SetCleaningCategories(e.CleaningModeResults);
            OptionsStepViewModel.RefreshBackupSettings();
            _dispatcher.Invoke(() => Status = CleaningProgressStep.OptionsStep);
        }

        public bool CanStartCleanup()
        {
            return !_cleaning && Status == CleaningProgressStep.OptionsStep;
        }

        /// <summary>
        /// Cleans the chosen mode, with the backup as chosen for this run; the backup password is
        /// decrypted from the settings when the backups are protected.
        /// </summary>
        public void StartCleanup(List<CleaningModeResultViewModel> cleaningModeResultViewModels, CleaningMode cleaningMode, bool backup)
        {
            var cleaningModeResult = cleaningModeResultViewModels.First(x => x.CleaningMode == cleaningMode).CleaningModeResult;
            var password = App.Settings.ProtectBackupWithPassword ? StringEncryptionHelper.DecryptString(App.Settings.CryptedBackupPassword) : null;

            _cleaning = true;
            CleaningStepViewModel.ResetView();
            CleaningStepViewModel.CreateBackup = backup;
            Status = CleaningProgressStep.Cleaning;
            _log?.Info($"Cleaning {cleaningMode} (backup: {backup})");
            _wgoApiService.StartCleanup(cleaningModeResult, backup, App.Settings.BackupDirectory, GetReportType(App.Settings.SelectedExportFileType), password);
        }

        private void CancelCleanup()
        {
            Status = CleaningProgressStep.CleaningCancelled;
            _wgoApiService.CancelCleanup();
        }

        private void OnCleanupProgressChanged(object sender, WgoApiProgressEventArgs e)
        {
            _dispatcher.Invoke(() =>
            {
                CleaningStepViewModel.ProgressValue = e.ProgressValue;
                CleaningStepViewModel.RemovedEntries = e.CurrentOffset;
            });
        }

        /// <summary>
        /// The service has stored the result for the statistics; the steps, the result screen and
        /// the dashboard show it.
        /// </summary>
        private void OnCleanupFinished(object sender, CleanupFinishedEventArgs e)
        {
            _dispatcher.Invoke(() =>
            {
                _cleaning = false;
                if (e.Result != null)
                {
                    CleaningStepViewModel.UpdateCleaningResult(e.Result);
                    ResultStepViewModel.UpdateLatestReportPath(e.Result.ReportFile);
                    _washAndGoBaseViewModel.CleaningResultViewModel.UpdateCleaningResult(e.Result);
                }
                CleaningDone?.Invoke(this, EventArgs.Empty);
                CommandManager.InvalidateRequerySuggested();
            });
        }

        public static ReportType GetReportType(ReportFileType reportFileType)
        {
            switch (reportFileType)
            {
                case ReportFileType.Pdf:
                    return ReportType.PDF;
                case ReportFileType.Text:
                    return ReportType.TEXT;
                default:
                    return ReportType.NO_REPORT;
            }
        }

        private void ResetSteps()
        {
            ScanningStepViewModel.ResetView();
            OptionsStepViewModel.ResetView();
            CleaningStepViewModel.ResetView();
            ResultStepViewModel.ResetView();
        }

        /// <summary>
        /// Back to the introduction, with the steps cleared.
        /// </summary>
        public void ResetView()
        {
            ResetSteps();
            Status = CleaningProgressStep.Introduction;
        }
    }
}
