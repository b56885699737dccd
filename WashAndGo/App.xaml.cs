using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using AbApi;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLog;
using AbLog.Commons.Interfaces;
using AbLogHelper;
using WashAndGo.Helper;
using WashAndGo.Model.Settings;
using MessageBoxHelper;
using WashAndGo.Services;
using WashAndGo.ViewModel.ViewModels;
using Application = System.Windows.Application;

namespace WashAndGo
{
    /// <summary>
    /// The program: sets up the shared log, the application information, the string table and the
    /// settings before any view is shown.
    /// </summary>
    public partial class App : Application
    {
        public static WashAndGoSettings Settings { get; private set; }
        public static EventAggregator EventAggregator { get; } = new EventAggregator();
        public static bool IsLanvenex { get; set; }
        public static bool IsLanvenexOnline { get; set; }
        public static NotifyIcon TrayIcon { get; } = new NotifyIcon { Text = "WashAndGo" };
        internal static ProcessWatcher BackgroundCleaner { get; private set; }

        /// <summary>
        /// The older screens' names: the root's settings view model, and the state of the older
        /// cleaner form, whose scan is the cleaning screen's.
        /// </summary>
        public static SettingsViewModel SettingsVM { get; private set; }
        public static WAndGoVM MainViewModel { get; private set; }

        private IAbLog _log;
        private WashAndGoBaseViewModel _washAndGoBaseViewModel;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var appInformation = CreateAppInformation();
            _log = new FileLog(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "WashAndGo.log"));
            AbLogInstance.Instance = _log;

            AbstractApplication.AppInformation = appInformation;
            AbstractApplication.Language = new AbLanguage.Language(ReadStringTable(Resources));
            AbstractApplication.Log = _log;

            var commandLineResult = CommandLineApi.ExecuteCommandLineCommandsAndShutdownIfNecessary(e.Args);
            if (commandLineResult != null)
            {
                _log.Error("Command line", commandLineResult);
            }
            else if (e.Args.Contains("-uninstall", StringComparer.OrdinalIgnoreCase))
            {
                // The uninstall is reported and the application shuts down: the start ends here.
                return;
            }

            Settings = WashAndGoSettings.Load();
            // Old backups, reports and logs go on a worker thread, so the window is not held up.
            Task.Run(() => DirectoryCleaner.CleanupBackupsAndLogs(_log));
            BackgroundCleaner = new ProcessWatcher();

            _washAndGoBaseViewModel = new WashAndGoBaseViewModel(_log);
            SettingsVM = _washAndGoBaseViewModel.SettingsViewModel;
            MessageBoxServiceHelper.Instance = new MessageBoxService(_washAndGoBaseViewModel, _log);

            // On the first start the tour comes first; its view model clears the flag.
            var onboardingViewModel = Settings.ShowOnboardingOnStart ? new OnboardingViewModel(_log, _washAndGoBaseViewModel) : null;
            MainWindow = new WashAndGo.MainWindow(_washAndGoBaseViewModel, onboardingViewModel);
            // It reads the cleaning screen's search through the window.
            MainViewModel = new WAndGoVM();
            if (onboardingViewModel != null)
            {
                _washAndGoBaseViewModel.MainWindowViewModel.SelectedView = WashAndGo.MainWindow.OnboardingView;
            }
            MainWindow.Show();
        }

        /// <summary>
        /// The program's information (its local data folder, version and debug flag), also that of
        /// the scheduled cleanup.
        /// </summary>
        public static AppInformation CreateAppInformation()
        {
            return new AppInformation
            {
                CompanyName = "Obrotia",
                AppName = "WashAndGo",
                Version = double.Parse(Assembly.GetExecutingAssembly().GetName().Version.ToString(2), CultureInfo.InvariantCulture),
#if DEBUG
                DebugMode = true,
#endif
            };
        }

        /// <summary>
        /// The strings of the given resources' merged dictionaries (the string table), by key.
        /// </summary>
        public static Dictionary<string, string> ReadStringTable(ResourceDictionary resources)
        {
            var strings = new Dictionary<string, string>();
            foreach (var dictionary in resources.MergedDictionaries)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (entry.Key is string key && entry.Value is string text)
                    {
                        strings[key] = text;
                    }
                }
            }
            return strings;
        }

        /// <summary>
        /// The free version offers the full version's features through the shop.
        /// </summary>
        public void OpenFreeScreen(string source)
        {
            _log?.Info($"Free version screen from {source}");
            Process.Start(Settings.GetTranslatedString("dlg.buy.link"));
        }
    }
}
