using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using AbCommons.Helper;
using AbDefault;
using AbLog;
using AbLog.Commons.Interfaces;
using AbLogHelper;
using AbNotification;
using AbNotification.ViewModel.ViewModels;
using AbRegistration;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Commons.Model.Storage.v2;
using WashAndGo.Commons.Services;
using WashAndGo.Helper;
using WashAndGo.Model.Settings;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.CleanUp
{
    /// <summary>
    /// The program a cleaning plan's scheduled task starts ("WashAndGo.CleanUp.exe -jobId:&lt;id&gt;"):
    /// it cleans in the plan's cleaning mode as the cleaning screen does, with the program's
    /// settings, and ends when the cleaning has ended. It shows no window.
    /// </summary>
    public class CleanUpApplication : Application
    {
        private const string JobIdArgument = "-jobId:";

        private IAbLog _log;
        private EventWaitHandle _cleanUpRunning;
        private NotificationService _notificationService;

        [STAThread]
        public static void Main()
        {
            // No window is shown, so the process never ends on its own: every path below must call
            // Shutdown, and the run ends only there.
            new CleanUpApplication { ShutdownMode = ShutdownMode.OnExplicitShutdown }.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var appInformation = App.CreateAppInformation();
            // One log file per run, named by the start time as yyyyMMdd_HHmmss. Two runs that
            // start in the same second share a file name.
            _log = new FileLog(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "CleaningProcessLogs", DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log"));
            AbLogInstance.Instance = _log;
            // The English dictionary must be merged before ReadStringTable reads Resources on the
            // next lines, or the translations are missing.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/WashAndGo;component/Resources/Languages/English.xaml") });
            AbstractApplication.AppInformation = appInformation;
            AbstractApplication.Language = new AbLanguage.Language(App.ReadStringTable(Resources));
            AbstractApplication.Log = _log;

            // Takes the first argument that starts with "-jobId:", in any case. Example:
            // "-jobId:abc" gives "abc". With no such argument, jobId is null.
            var jobId = e.Args.FirstOrDefault(arg => arg.StartsWith(JobIdArgument, StringComparison.OrdinalIgnoreCase))?.Substring(JobIdArgument.Length);
            var automationService = new AutomationService(_log, AbstractApplication.Language, appInformation,
                new StorageEndpoint<List<AutomationSettings>>(_log, ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "automations.json"));
            var plan = automationService.GetSettings().FirstOrDefault(setting => setting.SettingId == jobId);
            if (plan == null || !plan.Enabled)
            {
                _log.Info($"No enabled cleaning plan '{jobId}': nothing to clean");
                Shutdown();
                return;
            }

            // The free version offers Radical through the shop only.
            if (plan.CleaningMode == CleaningMode.Radical && string.IsNullOrEmpty(AbRegistrationFacade.GetUserEmail()))
            {
                _log.Info($"Cleaning plan '{plan.JobName}' is Radical, which the free version does not clean");
                Shutdown();
                return;
            }

            // The program keeps its own cleaning back while this event exists.
            _cleanUpRunning = new EventWaitHandle(false, EventResetMode.ManualReset, "Obrotia.WashAndGo.CleanUp");
            // Without notifications _notificationService stays null, which the null-conditional
            // calls later in this class allow for.
            if (plan.ShowNotifications)
            {
                _notificationService = new NotificationService(_log, appInformation, appInformation.AppName, (AbLanguage.Language)AbstractApplication.Language,
                    new Dictionary<string, string> { ["StartNotificationString"] = "WashAndGo.CleanUp.Notification.Start" }, new NotificationManager());
            }

            Clean(plan, WashAndGoSettings.Load());
        }

        /// <summary>
        /// The browser check leaves the running browsers' data out, the scan runs, and the plan's
        /// cleaning mode is cleaned with the categories the scan selected.
        /// </summary>
        private void Clean(AutomationSettings plan, WashAndGoSettings settings)
        {
            _log.Info($"Cleaning plan '{plan.JobName}': {plan.CleaningMode}");
            var wgoApiService = CleaningViewModel.CreateWgoApiService(_log, new CleaningResultService(_log, AbstractApplication.AppInformation));
            var search = wgoApiService.PrepareScan(settings.CleaningExceptions.Where(exception => exception.IsChecked).Select(exception => exception.Text), settings.IsGermanLanguage);
            // Runs before StartScan, so the running browsers are dealt with before the scan
            // starts.
            ApplicationCheckHelper.CheckForRunningBrowsers(ExternalApplicationPolicy.Ignore, search, AbstractApplication.Language.GetTranslation, _log);
            // Both handlers are attached before StartScan, so neither event can be raised before
            // its handler is in place.
            wgoApiService.ScanFinished += (sender, args) =>
            {
                // A cancelled or failed scan ends the run without cleaning. Shutdown goes through
                // the Dispatcher because this handler may run on another thread.
                if (args.Cancelled || args.FinishedWithError)
                {
                    Dispatcher.Invoke(Shutdown);
                    return;
                }

                // The password is decrypted only when the backup is password-protected. Otherwise
                // null is passed.
                var password = settings.ProtectBackupWithPassword ? StringEncryptionHelper.DecryptString(settings.CryptedBackupPassword) : null;
                // First throws when the scan results hold no entry for the plan's cleaning mode.
                wgoApiService.StartCleanup(args.CleaningModeResults.First(result => result.CleaningMode == plan.CleaningMode), settings.BackupActive, settings.BackupDirectory,
                    CleaningViewModel.GetReportType(settings.SelectedExportFileType), password);
            };
            wgoApiService.CleanupFinished += (sender, args) => Dispatcher.Invoke(() =>
            {
                _notificationService?.ShowNotification(new NotificationViewModel
                {
                    Title = AbstractApplication.AppInformation.AppName,
                    Text = string.Format(AbstractApplication.Language.GetTranslation("WashAndGo.CleanUp.Notification.Result"), args.Result.Traces,
                        DataSizeStringHelper.GetStringForDataSize(args.Result.SizeInMB, DataSize.MB))
                });
                // Called after the notification, so the run ends once the result has been shown.
                Shutdown();
            });
            wgoApiService.StartScan();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Early exits leave the service and the event null, hence the null-conditional calls.
            _notificationService?.Close();
            _cleanUpRunning?.Dispose();
            _log?.Info("Scheduled cleanup ended");
            base.OnExit(e);
        }
    }
}
