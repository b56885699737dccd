/*
 * Coordinates registry scanning and cleaning for the scanner plug-ins in this assembly. Init must
 * run first: it finds the scanners by reflection and creates the result list, the blacklist and
 * the backup helper. ScanRegistry runs each enabled scanner in turn, relays its progress, and
 * collects the entries it reports unless the blacklist already holds them. CleanTheRegistry takes
 * a list of items and performs these steps in order: back them up, blacklist and save them, delete
 * the values marked for cleaning, then end the restore context. The _justScanned flag links the
 * two phases, so scanner setting changes raise OnScannerDirty only while a finished scan's results
 * are current.
 */
namespace AbRegistryScanner
{
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using Events;
    using AbRegistryWrapper;

    using AbRegistryWrapper.Backup;
    using AbRegistryWrapper.Backup.Model;
    using AbRegistryWrapper.Backup.SystemRestore;

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Threading;
    using System.Windows;
    using Interfaces;

    public class AbScanner : INotifyPropertyChanged
    {
        private int _overallSteps;
        private int _currentStep;
        private ObservableCollection<IScanner> _scanners;
        private ObservableCollection<AbScanResultItem> _resultItems;
        /// <summary>
        /// This flag is true from the end of ScanRegistry until CleanTheRegistry completes.
        /// </summary>
        private bool _justScanned;
        private AbRegistryBlacklist _registryBlacklist;
        private AbRegistryBackup _registryBackup;

        public ObservableCollection<AbScanResultItem> ResultItems
        {
            get
            {
                return _resultItems;
            }
            set
            {
                _resultItems = value;
            }
        }

        public ObservableCollection<IScanner> Scanners
        {
            get
            {
                return _scanners;
            }
            set
            {
                _scanners = value;
                // Only Scanners raises PropertyChanged from its setter. ResultItems is announced
                // separately at the end of a scan.
                InvokePropertyChanged("Scanners");
            }
        }

        public void Init(string blacklistFilePath)
        {
            // GetAllScanners subscribes to each scanner's change event, so calling Init again adds
            // a fresh set of instances and handlers.
            Scanners = new ObservableCollection<IScanner>(GetAllScanners());
            ResultItems = new ObservableCollection<AbScanResultItem>();
            _registryBlacklist = new AbRegistryBlacklist(blacklistFilePath);
            _registryBackup = new AbRegistryBackup();
            _justScanned = false;
        }

        /// <summary>
        /// This method looks at every type in the executing assembly that implements IScanner and
        /// has a public parameterless constructor. It creates one instance of each type and keeps
        /// only the instances whose CanExecute is true.
        /// </summary>
        private List<IScanner> GetAllScanners()
        {
            var list = new List<IScanner>();

            foreach (var instance in
                Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t => t.GetInterfaces().Contains(typeof(IScanner)) && t.GetConstructor(System.Type.EmptyTypes) != null)
                    .Select(t => Activator.CreateInstance(t) as IScanner)
                    .Where(p => p.CanExecute == true))
            {
                instance.OnShouldExecuteChanged += instance_OnShouldExecuteChanged;
                list.Add(instance);
            }
            return list;
        }


        /// <summary>
        /// A scanner setting that changes before any scan, or after a cleanup, is ignored. Only
        /// results from a completed scan can become out of date.
        /// </summary>
        private void instance_OnShouldExecuteChanged()
        {
            if (_justScanned)
            {
                OnScannerDirty.Invoke();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void ScanRegistry()
        {
            // The result list is replaced before the scanner check. A failed call therefore still
            // leaves an empty list in place.
            ResultItems = new ObservableCollection<AbScanResultItem>();
            if (Scanners.Count < 1)
            {
                // This exception fires when the scanner list exists but is empty.
                throw new FieldAccessException("Call Init() first and add at least one scanner implementing the IScanner interface.");
            }

            // Each scanner counts as one step, even if it is skipped.
            _overallSteps = Scanners.Count;
            _currentStep = 0;

            foreach (IScanner instance in Scanners)
            {
                _currentStep++;

                // The handlers are attached for this scanner's run only and removed after it
                // finishes. Without the removal, a later scan would attach them a second time and
                // record each entry twice.
                instance.OnScanProgress += ReportScanProgress;
                instance.OnEntryFound += this.EntryFound;

                try
                {
                    // A scanner that the user has switched off still advances the step counter and
                    // reports progress, so the percentage reaches 100 at the end.
                    if (instance.CanExecute && instance.ShouldExecute)
                    {
                        instance.Execute();
                    }

                    // The percentage is the fraction of steps done, rounded. With 3 scanners, step
                    // 2 gives 2/3 × 100 = 66.67, which rounds to 67. _currentStep is already
                    // incremented here, so the zero branch is not taken.
                    OnScannerProgress(new ScanProgressEventArgs
                    {
                        OverallSteps = _overallSteps,
                        CurrentStep = _currentStep,
                        Percentage =
                            (_currentStep > 0)
                                ? (Convert.ToInt32((Convert.ToDouble(_currentStep) / Convert.ToDouble(_overallSteps)) * 100))
                                : 0
                    });
                }
                catch (Exception exception)
                {
                    // A scanner that throws does not stop the scan. Its exception travels in the
                    // progress event and the loop moves on to the next scanner.
                    OnScannerProgress(new ScanProgressEventArgs
                    {
                        OverallSteps = _overallSteps,
                        CurrentStep = _currentStep,
                        Exception = exception,
                        Percentage =
                            (_currentStep > 0)
                                ? (Convert.ToInt32((Convert.ToDouble(_currentStep) / Convert.ToDouble(_overallSteps)) * 100))
                                : 0
                    });
                }
                instance.OnScanProgress -= ReportScanProgress;
                instance.OnEntryFound -= this.EntryFound;
            }

            // Entries were added to the list during the scan. This call tells bindings that the
            // collection is complete.
            InvokePropertyChanged("ResultItems");
            OnScannerFinished();
            // The flag is set only after OnScannerFinished, so handlers of that event still see
            // the earlier state.
            _justScanned = true;
        }

        public void AddEntryToBlackList(string registryPath, RegistryView registryViewType)
        {
            _registryBlacklist.Add(registryPath, registryViewType);
        }

        /// <summary>
        /// Every item is backed up and blacklisted, including items whose ShouldBeCleaned is false.
        /// Only the marked items are then deleted. Progress counts all items, and the results are
        /// cleared afterwards.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CleanTheRegistry(string backupFolder, List<AbScanResultItem> resultItems)
        {
            int overallSteps = resultItems.Count;
            int currentStep = 0;
            long ulContextId = 0;

            // Creating the folder succeeds even if it already exists.
            Directory.CreateDirectory(backupFolder);

            var abRegistryBackupItems = new List<AbRegistryBackupItem>();

            foreach (AbScanResultItem scanResultItem in resultItems)
            {
                var abRegistryBackupItem = new AbRegistryBackupItem(scanResultItem.RegistryView, scanResultItem.RegistryHive, scanResultItem.Key, scanResultItem.ValueName, scanResultItem.Value);
                abRegistryBackupItems.Add(abRegistryBackupItem);
            }

            // The context id returned here must reach EndRestore after the deletions are finished.
            _registryBackup.StartBackup(backupFolder, abRegistryBackupItems, out ulContextId);

            try
            {
                foreach (AbScanResultItem resultItem in resultItems)
                {
                    try
                    {
                        // Each item is blacklisted under its hive-qualified path, so later scans
                        // skip it through EntryFound. A failure to add one entry does not stop the
                        // others.
                        _registryBlacklist.Add(resultItem.ToCompleteString(), resultItem.RegistryView);
                    }
                    catch 
                    {
                        // Continue in spite of error when _registryBlacklist.Add fails.
                    }
                }
            }
            finally
            {
                // The finally block saves the blacklist even if the loop throws.
                _registryBlacklist.Save();
            }

            foreach (AbScanResultItem resultItem in resultItems)
            {
                currentStep++;

                if (resultItem.ShouldBeCleaned)
                {
                    try
                    {
                        // A failed deletion is swallowed and its progress event still fires. The
                        // return value of DeleteEntry is not used here.
                        DeleteEntry(resultItem);
                    }
                    catch 
                    {
                        // Continue in spite of error when DeleteEntry fails.
                    }
                }

                OnEntryDeleted(new EntryDeletedEventArgs
                {
                    CurrentStep = currentStep,
                    OverallSteps = overallSteps
                });
            }

            // The restore context started by StartBackup is closed here, after all deletions are
            // done.
            AbSystemBackup.EndRestore(ulContextId);

            // Allow this process to destroy the sytem restore point.
            Thread.Sleep(2000);

            OnCleaningFinished();
            // BeginInvoke queues the clear on the WPF dispatcher and returns without waiting. This
            // needs a running Application.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => ResultItems.Clear()), new object[] { });

            _justScanned = false;
        }

        /// <summary>
        /// Returns false for a null item, for CleanKey, and for any unknown action, without
        /// touching the registry. Only CleanValue items reach DeleteEntryHarder, and any exception
        /// from it becomes false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private bool DeleteEntry(AbScanResultItem abScanResultItem)
        {
            if (abScanResultItem == null)
            {
                return false;
            }

            switch (abScanResultItem.CleanAction)
            {
                case AbCleanActionEnum.CleanKey:
                    return false;
                case AbCleanActionEnum.CleanValue:
                     bool retVal;
                     try
                    {
                        retVal = DeleteEntryHarder(abScanResultItem);
                    }
                    catch
                    {
                        retVal = false;
                    }
                    return retVal;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Opens the item's key through RegCreateKeyEx with the backup-restore option, then deletes
        /// the value. Any error becomes false.
        /// </summary>
        private Boolean DeleteEntryHarder(AbScanResultItem abScanResultItem)
        {
            try
            {
                using RegistryKey hive = RegistryKey.OpenBaseKey(abScanResultItem.RegistryHive, abScanResultItem.RegistryView);
                AbScanner.RegResult result;

                Microsoft.Win32.SafeHandles.SafeRegistryHandle handle = null;

                // RegCreateKeyEx opens the key, or creates it if it does not exist. A nonzero
                // result throws, and the catch below turns that into false.
                if (AbScanner.RegCreateKeyEx(hive.Handle.DangerousGetHandle(), abScanResultItem.Key, 0, null, RegOption.BackupRestore, 0, null, out handle, out result)!= 0)
                {
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }


                int retval = 0;

                switch (abScanResultItem.CleanAction)
                {
                    case AbCleanActionEnum.CleanKey:
                        retval = AbScanner.RegDeleteKey(handle, abScanResultItem.Key);
                        break;
                    case AbCleanActionEnum.CleanValue:
                        // The name "Default" is mapped to an empty string, which addresses the
                        // key's unnamed default value.
                        retval = AbScanner.RegDeleteValue(handle, (abScanResultItem.ValueName.Equals("Default")) ? "" : abScanResultItem.ValueName);
                        break;
                }
                handle.Dispose();

                // ERROR_FILE_NOT_FOUND counts as success, because the value is already gone.
                if (retval != 0 && retval != AbConstants.ERROR_FILE_NOT_FOUND)
                {
                    throw new System.ComponentModel.Win32Exception(retval);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Only entries that are not on the blacklist are announced and stored. The event fires
        /// before the entry is added to ResultItems.
        /// </summary>
        private void EntryFound(AbScanResultItem resultData)
        {
            if (_registryBlacklist.IsListed(resultData.ToCompleteString(), resultData.RegistryView) == false)
            {
                OnEntryFound(resultData);
                ResultItems.Add(resultData);
            }
        }

        /// <summary>
        /// A scanner's own progress event keeps its percentage, but its step numbers are
        /// overwritten with the overall position in the scanner list.
        /// </summary>
        private void ReportScanProgress(ScanProgressEventArgs e)
        {
            e.OverallSteps = _overallSteps;
            e.CurrentStep = _currentStep;
            OnScannerProgress(e);
        }

        #region INotifyPropertyChanged Members


        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Events
        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked without a null check.
        /// </summary>
        public event ScannerGotDirtyEvent OnScannerDirty = delegate { };

        


        public event ScanProgressEvent OnScannerProgress = delegate { };
        public event EntryFoundEvent OnEntryFound = delegate { };
        public event EntryDeletedEvent OnEntryDeleted = delegate { };
        public event ScanFinishedEvent OnScannerFinished = delegate { };
        public event CleaningFinishedEvent OnCleaningFinished = delegate { };
        #endregion

        #region ExternalMethods

        /// <summary>
        /// This call returns the Win32 error code directly. Zero means success.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCreateKeyEx(IntPtr hKey, String lpSubKey, Int32 Reserved, String lpClass, RegOption dwOptions, RegSAM samDesired, SECURITY_ATTRIBUTES lpSecurityAttributes, out Microsoft.Win32.SafeHandles.SafeRegistryHandle phkResult, out RegResult lpdwDisposition);

        [DllImport("advapi32.dll", EntryPoint = "RegDeleteKey", CharSet = CharSet.Auto, BestFitMapping = false)]
        internal static extern int RegDeleteKey(Microsoft.Win32.SafeHandles.SafeRegistryHandle hKey, String lpSubKey);

        [DllImport("advapi32.dll", EntryPoint = "RegDeleteValue", CharSet = CharSet.Auto, BestFitMapping = false)]
        internal static extern int RegDeleteValue(Microsoft.Win32.SafeHandles.SafeRegistryHandle hKey, String lpValueName);

        #endregion

        #region Structures

        /// <summary>
        /// Only declares the layout. DeleteEntryHarder passes null for this argument.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class SECURITY_ATTRIBUTES
        {
            internal Int32 nLength;

            internal unsafe byte* pSecurityDescriptor = null;

            internal Int32 bInheritHandle;
        }

        /// <summary>
        /// The disposition returned by RegCreateKeyEx, which tells whether the key was created or
        /// already existed.
        /// </summary>
        public enum RegResult
        {
            CreatedNewKey = 1,
            OpenedExistingKey = 2
        }

        /// <summary>
        /// Access-right flags that can be combined. DeleteEntryHarder passes 0.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            WOW64_32Key = 0x00000200,
            WOW64_64Key = 0x00000100,
            WOW64_Res = 0x00000300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000F003F
        }

        /// <summary>
        /// Key option flags. DeleteEntryHarder uses BackupRestore.
        /// </summary>
        [Flags]
        public enum RegOption
        {
            NonVolatile = 0x0000,
            Volatile = 0x0001,
            CreateLink = 0x0002,
            BackupRestore = 0x0004,
            OpenLink = 0x0008
        }

        #endregion

        [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
        public static extern int RegCloseKey(IntPtr hKey);
    }
}
