/*
 * Keeps the program's user settings in one XML-backed key/value store, held in s_settings and
 * opened when the class is first used, and exposes each setting as a static property with a
 * default for when no entry exists. Most properties only read or write one key. Some have side
 * effects: BackupFolder creates its directory and passes new paths to the backup API, and Language
 * caches its value and raises LanguageChanged. AutoCleaning swaps Windows scheduler jobs and the
 * background cleaner whenever the mode changes. AutoCleaningOwnTiming stores a serialized
 * schedule, then re-applies AutoCleaning so the scheduled job picks up the new timing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

using System.Windows.Forms;
using WashAndGo.Api;

namespace WashAndGo
{
    /// <summary>
    /// Static-only settings class; every member goes through the shared s_settings store, so one
    /// assignment to SettingsKeeper redirects all of them.
    /// </summary>
    class Settings
    {
        /// <summary>
        /// Assigning a new keeper affects every property, including those that call s_settings
        /// directly. The cached s_language is not reloaded from the new keeper.
        /// </summary>
        public static AbSettingsKeeper.SettingsKeeper SettingsKeeper
        {
            get { return s_settings; }
            set { s_settings = value; }
        }

        /// <summary>
        /// Raised only by the Language setter, with a null sender and null event args.
        /// </summary>
        public static event EventHandler LanguageChanged;

        public static string ApplicationName
        {
            get { return "WashAndGo"; }
        }

        /// <summary>
        /// Builds the default backup path from the user's Personal folder, with C:\ as a fallback
        /// when that folder is empty. For example, D:\Docs becomes
        /// D:\Docs\Obrotia\WashAndGo\Backups\.
        /// </summary>
        private static string getStdBackupFolder() {
            string sRes = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrWhiteSpace(sRes)) {
                sRes = "C:\\";
            }
            if (!sRes.EndsWith("/")) {
                sRes = sRes.Insert(sRes.Length, "\\");
            }
            sRes = sRes.Insert(sRes.Length, "Obrotia\\WashAndGo\\Backups\\");
            return sRes;
        }

        public static string BackupFolder
        {
            get
            {
                // getStdBackupFolder runs on every read, even when a stored value exists, because
                // it is evaluated as the default argument.
                String sRes = SettingsKeeper.GetValue("BackupFolder", getStdBackupFolder());
                // A missing folder is created on read. Only DirectoryNotFoundException is
                // swallowed, so in that case the path comes back uncreated; any other exception
                // from CreateDirectory reaches the caller.
                if (!System.IO.Directory.Exists(sRes))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(sRes);
                    }
                    catch (DirectoryNotFoundException)
                    {
                    }
                }
                return sRes;
            }
            set
            {
                // Keeps the trailing backslash that callers append file names to, e.g. "D:\Bak" is
                // stored as "D:\Bak\". The value is then pushed to Backup.DefaultBackupFolder,
                // which the getter does not do.
                if (!value.EndsWith("\\"))
                {
                    value = value.Insert(value.Length, "\\");
                }
                SettingsKeeper.SetEntry("BackupFolder", value);
                WashAndGo.Api.Backup.DefaultBackupFolder = value;
            }
        }

        // global Access to AbFlexTrans and all the language-stuff
        static AbFlexTrans.AbFlexTrans m_aft = new AbFlexTrans.AbFlexTrans();

        /// <summary>
        /// Null until Language is first read or assigned; after that, reads return this cached
        /// object.
        /// </summary>
        private static AbFlexTrans.LanguageInfo s_language = null;

        public static AbFlexTrans.LanguageInfo Language
        {
            get
            {
                // Tries the language saved in the store first, then an automatic guess. If both
                // return null, the cache stays null and the next read tries again.
                if (s_language == null)
                {
                    s_language = m_aft.GetLanguage(SettingsKeeper);

                    if (s_language == null)
                        s_language = m_aft.GetBestLanguageAutoGuess();
                }
                return s_language;
            }
            set
            {
                // The cache is updated before the value is persisted and before listeners run, so
                // handlers of LanguageChanged already see the new language.
                s_language = value;
                m_aft.SaveLanguage(SettingsKeeper, s_language);
                if (LanguageChanged != null)
                    LanguageChanged(null, null);
            }
        }

        /// <summary>
        /// Returns an array copy of the language list, so the caller cannot change the list that
        /// m_aft holds.
        /// </summary>
        public static AbFlexTrans.LanguageInfo[] GetLanguages()
        {
            return m_aft.AllLanguages.ToArray();
        }

        public static List<Dialog.SearchException> SearchExceptions
        {
            get
            {
                // An empty or whitespace entry means nothing was saved, and the standard exception
                // list from FromStd is returned. Otherwise the list is deserialized on each read,
                // so edits to a returned list persist only when it is assigned back.
                String sData = SettingsKeeper.GetValue("SearchExceptions", "");
                if (string.IsNullOrWhiteSpace(sData))
                {
                    return Dialog.SearchException.FromStd();
                }
                else
                {
                    return (List<Dialog.SearchException>)SerializationHelper.Deserialize(typeof(List<Dialog.SearchException>), sData);
                }
            }
            set
            {
                SettingsKeeper.SetEntry("SearchExceptions", SerializationHelper.Serialize(value));
            }
        }

        /// <summary>
        /// Stored as double; the default window is 1024 wide.
        /// </summary>
        public static double WindowSizeW
        {
            get { return SettingsKeeper.GetValue("WindowSizeW", 1024.0); }
            set { SettingsKeeper.SetEntry("WindowSizeW", value); }
        }

        /// <summary>
        /// Default window height is 580.
        /// </summary>
        public static double WindowSizeH
        {
            get { return SettingsKeeper.GetValue("WindowSizeH", 580.0); }
            set { SettingsKeeper.SetEntry("WindowSizeH", value); }
        }

        public static bool ScanRegistry
        {
            get { return SettingsKeeper.GetValue("ScanRegistry", true); }
            set { SettingsKeeper.SetEntry("ScanRegistry", value); }
        }

        public static bool StartCleaningOnStartUp
        {
            get { return SettingsKeeper.GetValue("StartCleaningOnStartUp", true); }
            set { SettingsKeeper.SetEntry("StartCleaningOnStartUp", value); }
        }
        public static DateTime LastUpdateCheck
        {
            // Stored as a string via ToString and read back with DateTime.Parse, both using the
            // current culture. The default is 2000-01-01 01:01:01.
            get { return DateTime.Parse(SettingsKeeper.GetValue("LastUpdateCheck", new DateTime(2000, 1, 1, 1, 1, 1).ToString())); }
            set { SettingsKeeper.SetEntry("LastUpdateCheck", value.ToString()); }
        }

        public static Shredder.Shredder.DeleteMethods DeleteMethod
        {
            get
            {
                // Uses the key "DeleteMethode", spelled this way; renaming it would lose values
                // already stored. The enum is stored as its int value, and the default is the
                // Gutmann method.
                return (Shredder.Shredder.DeleteMethods)s_settings.GetValue("DeleteMethode", (int)Shredder.Shredder.DeleteMethods.SHREDDER_GUTMANN);
            }
            set
            {
                s_settings.SetEntry("DeleteMethode", (int)value);
            }
        }

        public static bool DoInitQuestions
        {
            get { return SettingsKeeper.GetValue("DoInitQuestions", true); }
            set { SettingsKeeper.SetEntry("DoInitQuestions", value); }
        }

        public static bool IsFirstStart
        {
            get { return SettingsKeeper.GetValue("IsFirstStart", true); }
            set { SettingsKeeper.SetEntry("IsFirstStart", value); }
        }

        public static String Password
        {
            // Kept in the store exactly as assigned. An empty string means no password.
            get { return SettingsKeeper.GetValue("Password", ""); }
            set { SettingsKeeper.SetEntry("Password", value); }
        }

        public static bool HasBackupPassword
        {
            // True when BackupPassword holds anything other than whitespace.
            get { return !String.IsNullOrWhiteSpace(BackupPassword); }
        }

        public static String BackupPassword
        {
            get
            {
                return SettingsKeeper.GetValue("BackupPassword", "");
            }
            set { SettingsKeeper.SetEntry("BackupPassword", value); }
        }

        public static bool HasPassword
        {
            // Requires a non-blank password. The owner is exempt unless PasswordOwnerNeedPassword
            // is set. Example: with a password set and the flag false, returns false for the
            // Windows account named in PasswordOwner and true for any other account. The flag
            // defaults to true, so by default everyone is asked.
            get { return !String.IsNullOrWhiteSpace(Password) && (PasswordOwnerNeedPassword || PasswordOwner != System.Security.Principal.WindowsIdentity.GetCurrent().Name); }
        }

        public static bool PasswordOwnerNeedPassword
        {
            get { return SettingsKeeper.GetValue("PasswordOwnerNeedPassword", true); }
            set { SettingsKeeper.SetEntry("PasswordOwnerNeedPassword", value); }
        }

        public static String PasswordOwner
        {
            // Compared against the full Windows identity name in HasPassword.
            get { return SettingsKeeper.GetValue("PasswordOwner", String.Empty); }
            set { SettingsKeeper.SetEntry("PasswordOwner", value); }
        }

        public static bool UseBackups
        {
            get { return SettingsKeeper.GetValue("UseBackups", true); }
            set { SettingsKeeper.SetEntry("UseBackups", value); }
        }

        public static bool CheckForUpdates
        {
            get { return SettingsKeeper.GetValue("CheckForUpdates", true); }
            set { SettingsKeeper.SetEntry("CheckForUpdates", value); }
        }

        public static int SaveBackups
        {
            // Defaults to 2.
            get { return SettingsKeeper.GetValue("SaveBackups", 2); }
            set { SettingsKeeper.SetEntry("SaveBackups", value); }
        }

        public static int MaxFileSizeInGB
        {
            // Defaults to 1.
            get { return SettingsKeeper.GetValue("MaxFileSizeInGB", 1); }
            set { SettingsKeeper.SetEntry("MaxFileSizeInGB", value); }
        }

        public static bool DisplayLiteReg
        {
            get
            {
                // -1 marks "not yet decided". The first read picks a random number from 0 to 99
                // and stores it, so each installation keeps a fixed answer from then on.
                int iVal = SettingsKeeper.GetValue("DisplayLiteReg", -1);
                if (iVal == -1)
                {
                    iVal = new Random().Next(0, 100);
                    SettingsKeeper.SetEntry("DisplayLiteReg", iVal);
                }
                // An even stored number gives true, e.g. 42 gives true and 7 gives false.
                return ((iVal % 2) == 0);
            }
        }

        public static DateTime LastClean
        {
            // Read with Convert.ToDateTime. Without an entry, the string form of DateTime.MinValue
            // is parsed back, giving MinValue.
            get { return Convert.ToDateTime(SettingsKeeper.GetValue("LastClean", DateTime.MinValue.ToString())); }
            set { SettingsKeeper.SetEntry("LastClean", value.ToString()); }
        }

        public static DateTime IdleCleanDate
        {
            // Only the date part is written, so the time is dropped. The default is 2000-01-01.
            get { return Convert.ToDateTime(SettingsKeeper.GetValue("IdleCleanDate", new DateTime(2000, 1, 1).Date.ToString())); }
            set { SettingsKeeper.SetEntry("IdleCleanDate", value.Date.ToString()); }
        }

        public static bool ShowBalloonTips
        {
            get { return SettingsKeeper.GetValue("ShowBalloonTips", true); }
            set { SettingsKeeper.SetEntry("ShowBalloonTips", value); }
        }

        public static bool ShowBrowserActionDialog
        {
            get { return SettingsKeeper.GetValue("ShowBrowserActionDialog", true); }
            set { SettingsKeeper.SetEntry("ShowBrowserActionDialog", value); }
        }

        public static Dialog.CloseBrowser.Actions BrowserAction
        {
            get
            {
                // Stored as an int, and the default is IgnoreBrowser.
                Dialog.CloseBrowser.Actions iRes = (Dialog.CloseBrowser.Actions)SettingsKeeper.GetValue("BrowserAction", (int)Dialog.CloseBrowser.Actions.IgnoreBrowser);
                // Any stored int that is neither named action, e.g. 99, is read as IgnoreBrowser.
                switch (iRes)
                {
                    case Dialog.CloseBrowser.Actions.CloseBrowser:
                        return Dialog.CloseBrowser.Actions.CloseBrowser;
                    case Dialog.CloseBrowser.Actions.IgnoreBrowser:
                        return Dialog.CloseBrowser.Actions.IgnoreBrowser;
                    default:
                        return Dialog.CloseBrowser.Actions.IgnoreBrowser;
                }
            }
            set { SettingsKeeper.SetEntry("BrowserAction", (int)value); }
        }

        /// <summary>
        /// Stored as an int in declaration order (None = 0 to OnIdle = 4), so reordering these
        /// members would change the meaning of values already saved.
        /// </summary>
        public enum AutoClean { None, OwnSchedule ,OnStartup, InBackground, OnIdle};

        public static Dialog.CloseEmailClient.Actions EmailClientAction
        {
            get
            {
                // Same scheme as BrowserAction: stored int, and unknown values fall back to
                // IGNORE_EMAIL_CLIENT.
                Dialog.CloseEmailClient.Actions iRes = (Dialog.CloseEmailClient.Actions)SettingsKeeper.GetValue("EmailClientAction", (int)Dialog.CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT);
                switch (iRes)
                {
                    case Dialog.CloseEmailClient.Actions.CLOSE_EMAIL_CLIENT:
                        return Dialog.CloseEmailClient.Actions.CLOSE_EMAIL_CLIENT;
                    case Dialog.CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT:
                        return Dialog.CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT;
                    default:
                        return Dialog.CloseEmailClient.Actions.IGNORE_EMAIL_CLIENT;
                }
            }
            set { SettingsKeeper.SetEntry("EmailClientAction", (int)value); }
        }

        public static AutoClean AutoCleaning
        {
            set
            {
                try
                {
                    // Reads the mode still in the store, before the new value is written, and
                    // removes that mode's scheduler job. Leaving InBackground also stops the
                    // cleaner and hides the tray icon. Doing this after SetEntry would read the
                    // new mode and leave the old job in place.
                    if (AutoCleaning == AutoClean.OnStartup)
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGStart");
                    else if (AutoCleaning == AutoClean.OnIdle)
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGIdle");
                    else if (AutoCleaning == AutoClean.InBackground)
                    {
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGBackground");
                        App.BackgroundCleaner.Stop();
                        App.TrayIcon.Visible = false;
                    }
                    else if (AutoCleaning == AutoClean.OwnSchedule)
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGOwnSchedule");


                    // The mode is persisted before any job is created, so it stays stored even if
                    // creating the job below throws.
                    s_settings.SetEntry("AutoClean", (int)value);
                    // None removes all four job names, whatever mode was active before.
                    if (value == AutoClean.None)
                    {
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGStart");
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGIdle");
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGBackground");
                        AbScheduler.ScheduleTask.RemoveJobFromScheduler("WashAndGoNGOwnSchedule");
                    }
                    else if (value == AutoClean.OnStartup) {
                        // Logon job that runs this executable with -force.
                        new AbScheduler.ScheduleTask(Application.ExecutablePath, "WashAndGoNGStart", "-force").CreateLogonTask();
                    } else if (value == AutoClean.OnIdle) {
                        // Same -force command, started by an idle trigger instead of at logon.
                        new AbScheduler.ScheduleTask(Application.ExecutablePath, "WashAndGoNGIdle", "-force").CreateTask(new TaskScheduler.OnIdleTrigger());
                    }
                    else if (value == AutoClean.InBackground) {
                        // Logon job with -background. The cleaner and tray icon also start right
                        // away, without waiting for the next logon.
                        new AbScheduler.ScheduleTask(Application.ExecutablePath, "WashAndGoNGBackground", "-background").CreateLogonTask();
                        App.BackgroundCleaner.Start();
                        App.TrayIcon.Visible = true;
                    }
                    else if (value == AutoClean.OwnSchedule)
                    {
                        // AutoCleaningOwnTiming throws a plain Exception when no timing is stored.
                        // The catch below handles only NullReferenceException, so that exception
                        // reaches the caller.
                        Dialog.Schedule.Container c = AutoCleaningOwnTiming;
                        if (c is Dialog.Schedule.DailyContainer)
                        {
                            Dialog.Schedule.DailyContainer cc = (c as Dialog.Schedule.DailyContainer);
                            AbScheduler.ScheduleTask t = new AbScheduler.ScheduleTask(Application.ExecutablePath, "WashAndGoNGOwnSchedule", "-force");
                            // Workday schedules become a weekly trigger for Monday to Friday at
                            // Hour:Minute. Other daily schedules use a daily trigger, with
                            // Interval as its third argument.
                            if (cc.EveryWorkday)
                            {
                                TaskScheduler.WeeklyTrigger wt = new TaskScheduler.WeeklyTrigger((short)cc.Hour, (short)cc.Minute, TaskScheduler.DaysOfTheWeek.Monday | TaskScheduler.DaysOfTheWeek.Tuesday | TaskScheduler.DaysOfTheWeek.Wednesday | TaskScheduler.DaysOfTheWeek.Thursday | TaskScheduler.DaysOfTheWeek.Friday);
                                t.CreateTask(wt);
                            }
                            else
                            {
                                TaskScheduler.DailyTrigger dt = new TaskScheduler.DailyTrigger((short)cc.Hour, (short)cc.Minute, (short)cc.Interval);
                                t.CreateTask(dt);
                            }
                        }
                        else if (c is Dialog.Schedule.WeeklyContainer)
                        {
                            Dialog.Schedule.WeeklyContainer cc = (c as Dialog.Schedule.WeeklyContainer);
                            // A weekly container with no days creates no job, although the mode is
                            // already stored as OwnSchedule.
                            if (cc.Days.Count > 0)
                            {
                                // The first day seeds the flag mask and the loop ORs in the rest.
                                // For example, Days [Tuesday, Friday] gives Tuesday | Friday.
                                // Repeated days have no effect because OR is idempotent.
                                TaskScheduler.DaysOfTheWeek kewl = TaskScheduler.DaysOfTheWeek.Monday;
                                if (cc.Days[0] == DayOfWeek.Monday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Monday;
                                else if (cc.Days[0] == DayOfWeek.Tuesday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Tuesday;
                                else if (cc.Days[0] == DayOfWeek.Wednesday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Wednesday;
                                else if (cc.Days[0] == DayOfWeek.Thursday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Thursday;
                                else if (cc.Days[0] == DayOfWeek.Friday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Friday;
                                else if (cc.Days[0] == DayOfWeek.Saturday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Saturday;
                                else if (cc.Days[0] == DayOfWeek.Sunday)
                                    kewl = TaskScheduler.DaysOfTheWeek.Sunday;

                                for (int i = 1; i < cc.Days.Count; i++)
                                {
                                    if (cc.Days[i] == DayOfWeek.Monday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Monday;
                                    else if (cc.Days[i] == DayOfWeek.Tuesday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Tuesday;
                                    else if (cc.Days[i] == DayOfWeek.Wednesday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Wednesday;
                                    else if (cc.Days[i] == DayOfWeek.Thursday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Thursday;
                                    else if (cc.Days[i] == DayOfWeek.Friday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Friday;
                                    else if (cc.Days[i] == DayOfWeek.Saturday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Saturday;
                                    else if (cc.Days[i] == DayOfWeek.Sunday)
                                        kewl |= TaskScheduler.DaysOfTheWeek.Sunday;
                                }

                                AbScheduler.ScheduleTask t = new AbScheduler.ScheduleTask(Application.ExecutablePath, "WashAndGoNGOwnSchedule", "-force");
                                // Runs at Hour:Minute on the collected days, with Interval as the
                                // fourth trigger argument.
                                TaskScheduler.WeeklyTrigger wt = new TaskScheduler.WeeklyTrigger((short)cc.Hour, (short)cc.Minute, kewl, (short)cc.Interval);
                                t.CreateTask(wt);
                            }
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    // Shows a localized message for the key "dlg.enable.task.scheduler".
                    System.Windows.MessageBox.Show(Settings.Language.GetEntry("dlg.enable.task.scheduler"));
                }
            }
            get
            {
                // Defaults to None when the key is missing.
                return (AutoClean)s_settings.GetValue("AutoClean", (int)AutoClean.None);
            }
        }

        public static bool AutoCleaningForce
        {
            // The key "AutoCeaningForce" is spelled this way; changing it would orphan stored
            // values.
            get { return SettingsKeeper.GetValue("AutoCeaningForce", true); }
            set { SettingsKeeper.SetEntry("AutoCeaningForce", value); }
        }

        /// <summary>
        /// Records which container class the stored timing belongs to, so the getter below can
        /// deserialize it. Defaults to Weekly.
        /// </summary>
        private static Dialog.Schedule.Container.Types autoCleaningOwnTimingType
        {
            get { return (Dialog.Schedule.Container.Types)SettingsKeeper.GetValue("autoCleaningOwnTimingType", (int)Dialog.Schedule.Container.Types.Weekly); }
            set { s_settings.SetEntry("autoCleaningOwnTimingType", (int)value); }
        }

        public static Dialog.Schedule.Container AutoCleaningOwnTiming
        {
            get {
                String sData = SettingsKeeper.GetValue("AutoCleaningOwnTiming", "");
                if (string.IsNullOrWhiteSpace(sData))
                {
                    // Throws a plain Exception when nothing has been stored yet, so callers must
                    // catch it or assign a timing first.
                    throw new Exception("no value");
                }
                else if (autoCleaningOwnTimingType == Dialog.Schedule.Container.Types.Daily)
                {
                    return (Dialog.Schedule.DailyContainer)SerializationHelper.Deserialize(typeof(Dialog.Schedule.DailyContainer), sData);
                }
                else {
                    return (Dialog.Schedule.WeeklyContainer)SerializationHelper.Deserialize(typeof(Dialog.Schedule.WeeklyContainer), sData);
                }
            }
            set {
                // Order matters: the data and its type are written first, because re-assigning
                // AutoCleaning to itself reads both back. That self-assignment removes and
                // recreates the job for the current mode; for OwnSchedule it builds the trigger
                // from this new timing.
                SettingsKeeper.SetEntry("AutoCleaningOwnTiming", SerializationHelper.Serialize(value));
                autoCleaningOwnTimingType = value.Type;
                AutoCleaning = AutoCleaning;
            }
        }

        public static bool ShowEmailClientActionDialog
        {
            get { return SettingsKeeper.GetValue("ShowEmailClientActionDialog", true); }
            set { SettingsKeeper.SetEntry("ShowEmailClientActionDialog", value); }
        }

        public static Api.ProtocolsType ProtocolsType
        {
            get {
                // Maps the stored ints 0, 1 and 2; any other value falls back to Days.
                switch (SettingsKeeper.GetValue("ProtocolsType", (int)Api.ProtocolsType.Days))
                {
                    case 0: return Api.ProtocolsType.Days;
                    case 1: return Api.ProtocolsType.Counter;
                    case 2: return Api.ProtocolsType.No;
                    default: return Api.ProtocolsType.Days;
                }
            }
            set {
                // Skips the write when the mapped current value already equals the new one.
                if (ProtocolsType == value)
                    return;
                SettingsKeeper.SetEntry("ProtocolsType", (int)value);
            }
        }

        /// <summary>
        /// Created when the type is first used, with the XML manager, and named by ApplicationName.
        /// </summary>
        private static AbSettingsKeeper.SettingsKeeper s_settings = 
            new AbSettingsKeeper.SettingsKeeper(AbSettingsKeeper.Managers.ManagerType.XML, ApplicationName, true);

        public static bool IsGermanLanguage {
            get {
                // A null language, or a null culture name, counts as German.
                if(Settings.Language == null) {
                    return true;
                }
                String sLang = Settings.Language.LanguageCultureName;
                // Exact match on "de", ignoring case. A name such as "de-DE" therefore returns
                // false.
                return sLang == null || sLang.Equals("de", StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}
