using System;
using System.IO;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Model;
using WashAndGo.Model.Enums;
using WashAndGo.Model.Settings;
using Xunit;

namespace WashAndGo.Tests.Program
{
    /// <summary>
    /// The program's settings (App.Settings) in a settings file of a temporary folder.
    /// </summary>
    public sealed class WashAndGoSettingsTests : IDisposable
    {
        /// <summary>
        /// The folder is not created here, so Dispose deletes it only if a test or Save made it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

        private string SettingsFile => Path.Combine(_folder, "WashAndGoSettings.json");

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void SavedSettingsComeBackWhenLoadedAgain()
        {
            // Loads a file that does not exist yet, which gives the defaults to start from.
            var settings = WashAndGoSettings.Load(SettingsFile);
            var backups = Path.Combine(_folder, "MyBackups");
            settings.BackupFolder = backups;
            settings.BackupActive = false;
            settings.ProtectBackupWithPassword = true;
            settings.CryptedBackupPassword = "c2VjcmV0";
            settings.SelectedKeepFileTime = KeepFileTime.ThreeWeeks;
            settings.SelectedMaxBackupSize = MaxBackupSize.FiveGB;
            settings.SelectedExportFileType = ReportFileType.Text;
            settings.AutoCleaning = AutoClean.WeeklySchedule;
            settings.AutomationActive = true;
            settings.ShowOnboardingOnStart = false;
            settings.LastCleaning = new DateTime(2024, 5, 17, 9, 30, 0);
            // Stored as CategoryResults but read back through fileCats keyed by
            // Filecategories.temp, where 100 is the value checked.
            settings.LastCleaningResult = new CleaningResultValueObject { SizeInMB = 120, ReportFile = "report.pdf", CategoryResults = { new CleaningCategoryResult(CleaningCategory.Temp, 100, 10) } };
            settings.CleaningExceptions.Add(new CleaningException { Text = "Steam", IsChecked = true });
            settings.Save();

            var reloaded = WashAndGoSettings.Load(SettingsFile);

            // BackupDirectory and BackupFolder both read back the folder that was set.
            Assert.Equal(backups, reloaded.BackupDirectory);
            Assert.Equal(backups, reloaded.BackupFolder);
            Assert.False(reloaded.BackupActive);
            Assert.True(reloaded.ProtectBackupWithPassword);
            Assert.Equal("c2VjcmV0", reloaded.CryptedBackupPassword);
            Assert.Equal(KeepFileTime.ThreeWeeks, reloaded.SelectedKeepFileTime);
            Assert.Equal(MaxBackupSize.FiveGB, reloaded.SelectedMaxBackupSize);
            Assert.Equal(ReportFileType.Text, reloaded.SelectedExportFileType);
            Assert.Equal(AutoClean.WeeklySchedule, reloaded.AutoCleaning);
            Assert.True(reloaded.AutomationActive);
            Assert.False(reloaded.ShowOnboardingOnStart);
            // Set through LastCleaning but read back through LastClean.
            Assert.Equal(new DateTime(2024, 5, 17, 9, 30, 0), reloaded.LastClean);
            Assert.Equal(("report.pdf", 100d), (reloaded.LastCleaningResult.ReportFile, reloaded.LastCleaningResult.fileCats[Filecategories.temp]));
            var exception = Assert.Single(reloaded.CleaningExceptions);
            Assert.Equal(("Steam", true), (exception.Text, exception.IsChecked));
        }

        [Fact]
        public void SettingsMissingFromTheFileKeepTheirDefaults()
        {
            Directory.CreateDirectory(_folder);
            // A file holding one setting only; every other setting must fall back to its default.
            File.WriteAllText(SettingsFile, "{ \"BackupActive\": false }");

            var settings = WashAndGoSettings.Load(SettingsFile);

            Assert.False(settings.BackupActive);
            Assert.True(settings.ShowOnboardingOnStart);
            // LastCleaning defaults to the first day of 2000.
            Assert.Equal(new DateTime(2000, 1, 1), settings.LastCleaning);
            // The default backup folder is Backups next to the settings file.
            Assert.Equal(Path.Combine(_folder, "Backups"), settings.BackupDirectory);
            Assert.NotNull(settings.CleaningExceptions);
        }

    }
}
