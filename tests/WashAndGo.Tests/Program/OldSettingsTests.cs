using System;
using System.Collections.Generic;
using System.IO;
using AbSettingsKeeper;
using AbSettingsKeeper.Managers;
using WashAndGo.Api;
using WashAndGo.Dialog;
using WashAndGo.Dialog.Schedule;
using Xunit;

namespace WashAndGo.Tests.Program
{
    /// <summary>
    /// The older static settings (WashAndGo.Settings), kept by the settings keeper in Settings.xml in
    /// the application's folder under the local application data (which Mono takes from XDG_DATA_HOME).
    /// </summary>
    [Collection("Environment")]
    public sealed class OldSettingsTests : IDisposable
    {
        /// <summary>
        /// The data home, the keeper and the backup folder are static, shared state. All three are
        /// saved here and restored in Dispose.
        /// </summary>
        private readonly string _savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly SettingsKeeper _savedKeeper = Settings.SettingsKeeper;
        private readonly string _savedBackupFolder = Backup.DefaultBackupFolder;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "oldsettings-" + Guid.NewGuid().ToString("N"));

        public OldSettingsTests()
        {
            Directory.CreateDirectory(_root);
            // This must be set before NewKeeper runs, so the keeper's Settings.xml lands under
            // _root.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
            Settings.SettingsKeeper = NewKeeper();
        }

        public void Dispose()
        {
            Settings.SettingsKeeper = _savedKeeper;
            Backup.DefaultBackupFolder = _savedBackupFolder;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _savedDataHome);
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The keeper the program makes at start.
        /// </summary>
        private static SettingsKeeper NewKeeper() => new SettingsKeeper(ManagerType.XML, Settings.ApplicationName, true);

        [Fact]
        public void OldSettingsComeBackAfterARestart()
        {
            var backups = Path.Combine(_root, "Backups");
            Settings.BackupFolder = backups;
            Settings.ScanRegistry = false;
            Settings.WindowSizeW = 800.5;
            Settings.DeleteMethod = Shredder.Shredder.DeleteMethods.SHREDDER_FAST;
            Settings.LastClean = new DateTime(2024, 5, 17, 9, 30, 0);
            Settings.SearchExceptions = new List<SearchException> { new SearchException { Path = @"C:\Games" } };
            Settings.ProtocolsType = ProtocolsType.Counter;
            Settings.BrowserAction = CloseBrowser.Actions.CloseBrowser;
            Settings.AutoCleaningForce = false;

            // A new keeper reads Settings.xml again, as at a restart. Everything asserted below
            // comes back from the file.
            Settings.SettingsKeeper = NewKeeper();

            Assert.True(File.Exists(Path.Combine(_root, "WashAndGo", "Settings.xml")));
            // The folder reads back with a trailing backslash, and Backup.DefaultBackupFolder
            // takes the same value.
            Assert.Equal(backups + "\\", Settings.BackupFolder);
            Assert.Equal(backups + "\\", Backup.DefaultBackupFolder);
            Assert.False(Settings.ScanRegistry);
            Assert.Equal(800.5, Settings.WindowSizeW);
            Assert.Equal(Shredder.Shredder.DeleteMethods.SHREDDER_FAST, Settings.DeleteMethod);
            Assert.Equal(new DateTime(2024, 5, 17, 9, 30, 0), Settings.LastClean);
            Assert.Equal(@"C:\Games", Assert.Single(Settings.SearchExceptions).Path);
            Assert.Equal(ProtocolsType.Counter, Settings.ProtocolsType);
            Assert.Equal(CloseBrowser.Actions.CloseBrowser, Settings.BrowserAction);
            Assert.False(Settings.AutoCleaningForce);
        }

        [Fact]
        public void UnknownStoredNumbersReadAsTheDefaultChoice()
        {
            // Numbers outside each enum are stored directly, bypassing the typed setters.
            Settings.SettingsKeeper.SetEntry("BrowserAction", 7);
            Settings.SettingsKeeper.SetEntry("EmailClientAction", 7);
            Settings.SettingsKeeper.SetEntry("ProtocolsType", 9);

            Assert.Equal(CloseBrowser.Actions.IgnoreBrowser, Settings.BrowserAction);
            Assert.Equal(CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT, Settings.EmailClientAction);
            Assert.Equal(ProtocolsType.Days, Settings.ProtocolsType);
        }

        [Theory]
        [InlineData(42, true)]
        [InlineData(17, false)]
        public void TheDrawnNumberDecidesTheLiteRegistryDisplay(int drawn, bool expected)
        {
            // Only the stored number decides: 42 reads as true, 17 as false.
            Settings.SettingsKeeper.SetEntry("DisplayLiteReg", drawn);

            Assert.Equal(expected, Settings.DisplayLiteReg);
        }

        [Fact]
        public void TheFirstReadOfTheLiteRegistryDisplayKeepsItsDraw()
        {
            // The first read stores its draw, so a fresh keeper reading Settings.xml gives the
            // same value.
            var first = Settings.DisplayLiteReg;

            Settings.SettingsKeeper = NewKeeper();

            Assert.Equal(first, Settings.DisplayLiteReg);
        }

        [Fact]
        public void AStoredTimingIsReadByItsStoredType()
        {
            var daily = new DailyContainer { Hour = 7, Minute = 45, Interval = 2, EveryWorkday = true };
            // The timing is stored as serialized text, and its type is kept under a key of its
            // own. That type decides which container the text is read back as.
            Settings.SettingsKeeper.SetEntry("AutoCleaningOwnTiming", SerializationHelper.Serialize(daily));
            Settings.SettingsKeeper.SetEntry("autoCleaningOwnTimingType", (int)Container.Types.Daily);

            var timing = Assert.IsType<DailyContainer>(Settings.AutoCleaningOwnTiming);

            Assert.Equal((7, 45, 2, true), (timing.Hour, timing.Minute, timing.Interval, timing.EveryWorkday));
        }
    }
}
