/*
 * Wraps one installed application for the unused-apps list. It exposes the app's name, paths,
 * size, a last-used date and an icon with its size, plus commands to open its folder, run it and
 * uninstall it. Opening and running check the file system to decide whether they are enabled, and
 * they log failures as warnings instead of throwing. Uninstalling asks for confirmation before
 * handing off to UnusedAppService.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using MessageBoxHelper;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Helper;
using WashAndGo.Services;

namespace WashAndGo.ViewModel.ViewModels
{
    public class UnusedAppViewModel : BaseViewModel
    {
        #region constants
        private const string _runToolTipTranslationKey = "WashAndGo.Tools.Uninstall.List.ToolTip.RunApp";
        private const string _runDisabledToolTipTranslationKey = "WashAndGo.Tools.Uninstall.List.ToolTip.RunApp.Disabled";
        #endregion

        #region fields and properties
        private readonly ILanguage _language;
        private readonly Model.InstalledAppInfoEx _unusedApp;
        private readonly UnusedAppService _unusedAppService;

        public object Glyph { get; }
        public double GlyphHeight { get; }
        public double GlyphWidth { get; }
        public DateTime LastUsedDate { get; private set; }
        public string Name => _unusedApp.DisplayName;
        public string InstallPath => _unusedApp.InstallLocation;
        public string Executable => _unusedApp.Executable;
        public string UninstallExecutable => _unusedApp.UninstallExecutable;
        public double Size => _unusedApp.Size;
        /// <summary>
        /// False only when neither LastRun nor InstallDate was set.
        /// </summary>
        public bool LastUsedDateExists => LastUsedDate != DateTime.MinValue;
        public string SizeValueString => DataSizeStringHelper.GetStringForDataSize(Size, DataSize.B);
        /// <summary>
        /// Evaluates CanRun each time it is read and picks the disabled tooltip when the app cannot
        /// be started.
        /// </summary>
        public string RunToolTip => _language.GetTranslation(RunCommand.CanExecute(null)? _runToolTipTranslationKey : _runDisabledToolTipTranslationKey);
        #endregion

        #region commands
        public ICommand OpenFolderCommand { get; }
        public ICommand RunCommand { get; }
        public ICommand UninstallCommand { get; set; }
        #endregion

        #region constructors
        public UnusedAppViewModel(ILanguage language, Model.InstalledAppInfoEx unusedApp, UnusedAppService unusedAppService)
        {
            _language = language;
            _unusedApp = unusedApp;
            _unusedAppService = unusedAppService;

            // Takes the later of last run and install date, counting a null date as
            // DateTime.MinValue ticks. With LastRun missing and InstallDate set, the install date
            // is used; with both missing, the result is MinValue.
            this.LastUsedDate = new DateTime(Math.Max(unusedApp.LastRun?.Ticks ?? DateTime.MinValue.Ticks, unusedApp.InstallDate?.Ticks ?? DateTime.MinValue.Ticks));
            (var icon, var height, var width) = unusedApp.CreateIconDataTemplate();
            Glyph = icon;
            GlyphHeight = height;
            GlyphWidth = width;
            OpenFolderCommand = new RelayCommand(OpenFolder, CanOpenFolder);
            RunCommand = new RelayCommand(Run, CanRun);
            UninstallCommand = new RelayCommand(async (x) => await Uninstall(x));

            _language.LanguageChanged += LanguageChanged;
        }
        #endregion

        #region language event handling
        private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
        {
            // Re-raises the values whose displayed text can depend on the language, so bindings
            // read them again.
            InvokePropertyChanged(nameof(LastUsedDate));
            InvokePropertyChanged(nameof(SizeValueString));
        }
        #endregion

        #region commands private functions
        private bool CanOpenFolder(object obj)
        {
            return Directory.Exists(InstallPath);
        }

        private void OpenFolder(object obj)
        {
            try
            {
                // Failures of any kind are caught and logged, and the command does not rethrow.
                Process.Start(InstallPath, "");
            }
            catch
            {
                AbstractApplication.Log?.Warn($"Error while opening application folder '{Name}': {InstallPath}");
            }
        }

        private bool CanRun(object obj)
        {
            // An app is runnable only when its executable exists and is not itself the
            // uninstaller.
            var executableExists = !string.IsNullOrWhiteSpace(Executable) && File.Exists(Executable);
            // With Executable "dir\setup.exe" and UninstallExecutable "dir\setup.exe /remove", the
            // strings share a prefix, so the app counts as its own uninstaller and Run is
            // disabled. A blank uninstaller string or a null executable passes this check.
            var isAppNotUninstaller = string.IsNullOrWhiteSpace(UninstallExecutable) || Executable == null || !UninstallExecutable.StartsWith(Executable);
            return executableExists && isAppNotUninstaller;
        }

        private void Run(object obj)
        {
            try
            {
                Process.Start(Executable, "");
            }
            catch
            {
                AbstractApplication.Log?.Warn($"Error while starting application '{Name}': {Executable}");
            }
        }

        private async Task Uninstall(object obj)
        {
            // A missing message box service gives null, which ?? false treats as No, so nothing is
            // uninstalled; Name is passed to the dialog as an argument.
            if (MessageBoxServiceHelper.Instance?.Show("WashAndGo.Dialog.Uninstall.Title", "WashAndGo.Dialog.Uninstall.Desc", null, MessageBoxButton.YesNo, MessageBoxFlag.Warning, arguments: Name) ?? false)
            {
                await _unusedAppService.UninstallProgramAsync(UninstallExecutable, Name);
                // Logged only after the service call has completed.
                AbstractApplication.Log?.Info($"Uninstalling application '{Name}' ({UninstallExecutable})");
            }
        }
        #endregion
    }
}
