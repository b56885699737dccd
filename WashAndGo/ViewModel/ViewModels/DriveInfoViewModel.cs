/*
 * Describes the space on one drive in gigabytes for charts and labels: total, free and used space,
 * the Windows directory size, and the used space without it. Sizes come either from a DriveInfo or
 * from raw byte counts and are divided by 2^30. Each size setter raises its formatted string only
 * when SetProperty reports a change. The Windows directory size is measured on a background task
 * and arrives later through its setter, which also refreshes the derived values. InitScale builds
 * evenly spaced axis labels from TotalSpace.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Helper;
using WashAndGo.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class DriveInfoViewModel : BaseViewModel, ISystemDriveInfo
    {
        #region Properties

        /// <summary>
        /// Axis labels filled by InitScale; cleared and rebuilt on every call.
        /// </summary>
        public ObservableCollection<int> ScaleItems { get; } = new ObservableCollection<int>();

        public double FreeSpace
        {
            get => _freeSpace;
            private set
            {
                if (SetProperty(ref _freeSpace, value))
                {
                    InvokePropertyChanged(nameof(FreeSpaceString));
                }
            }
        }

        public double TotalSpace
        {
            get => _totalSpace;
            private set
            {
                if (SetProperty(ref _totalSpace, value))
                {
                    InvokePropertyChanged(nameof(TotalSpaceString));
                }
            }
        }

        public double UsedSpace
        {
            get => _usedSpace;
            private set
            {
                if (SetProperty(ref _usedSpace, value))
                {
                    InvokePropertyChanged(nameof(UsedSpaceString));
                }
            }
        }

        public double WindowsInstallationSpace
        {
            get => _windowsInstallationSpace;
            private set
            {
                // Also raises the two derived used-space values, since they are computed from this
                // one and have no setters of their own.
                if (SetProperty(ref _windowsInstallationSpace, value))
                {
                    InvokePropertyChanged(nameof(WindowsInstallationSpaceString));
                    InvokePropertyChanged(nameof(UsedSpaceWithoutWindows));
                    InvokePropertyChanged(nameof(UsedSpaceWithoutWindowsString));
                }
            }
        }

        /// <summary>
        /// Until the background measurement finishes, WindowsInstallationSpace is zero, so this
        /// equals UsedSpace. For example, 380 used with 25 for Windows gives 355.
        /// </summary>
        public double UsedSpaceWithoutWindows => UsedSpace - WindowsInstallationSpace;

        public string WindowsDriveLetter
        {
            get => _windowsDriveLetter;
            private set => SetProperty(ref _windowsDriveLetter, value);
        }

        public string WindowsDriveName
        {
            get => _windowsDriveName;
            set => SetProperty(ref _windowsDriveName, value);
        }

        /// <summary>
        /// The format {0:#0} shows whole numbers, e.g. 120.6 is shown as 121.
        /// </summary>
        public string FreeSpaceString => DataSizeStringHelper.GetStringForDataSize(FreeSpace, DataSize.Gigabyte, "{0:#0}");

        public string UsedSpaceString => DataSizeStringHelper.GetStringForDataSize(UsedSpace, DataSize.Gigabyte, "{0:#0}");

        public string UsedSpaceWithoutWindowsString => DataSizeStringHelper.GetStringForDataSize(UsedSpaceWithoutWindows, DataSize.Gigabyte, "{0:#0}");

        public string TotalSpaceString => DataSizeStringHelper.GetStringForDataSize(TotalSpace, DataSize.Gigabyte, "{0:#0}");

        public string WindowsInstallationSpaceString => DataSizeStringHelper.GetStringForDataSize(WindowsInstallationSpace, DataSize.Gigabyte, "{0:#0}");

        #endregion Properties

        #region Members

        private readonly IAbLog _log;
        private readonly DriveInfo _driveInfo;

        private double _freeSpace;
        private double _totalSpace;
        private double _usedSpace;
        private string _windowsDriveLetter;
        private string _windowsDriveName;
        private double _windowsInstallationSpace;

        #endregion Members

        #region Constructor

        public DriveInfoViewModel(IAbLog log, DriveInfo driveInfo, string winDir)
        {
            _log = log;
            _driveInfo = driveInfo;

            // Bytes divided by 2^30 give gigabytes. For example, a drive of 500 GiB with 120 GiB
            // free yields UsedSpace 380.
            TotalSpace = (_driveInfo.TotalSize / 1073741824.0);
            FreeSpace = (_driveInfo.TotalFreeSpace / 1073741824.0);
            UsedSpace = TotalSpace - FreeSpace;
            WindowsDriveName = _driveInfo.VolumeLabel;

            if (string.IsNullOrWhiteSpace(winDir))
            {
                // Without a Windows directory, the drive's root name is used as is, e.g. C:\ with
                // its backslash.
                WindowsDriveLetter = _driveInfo.Name;
            }
            else
            {
                GetDriveLetter(winDir);
                InitWindowsDirectorySize(winDir);
            }
        }

        /// <summary>
        /// Used when only byte counts are available. WindowsDriveName stays unset and, without
        /// winDir, so does WindowsDriveLetter.
        /// </summary>
        public DriveInfoViewModel(IAbLog log, ulong lpTotalNumberOfBytes, ulong lpTotalNumberOfFreeBytes, string winDir)
        {
            _log = log;

            TotalSpace = (lpTotalNumberOfBytes / 1073741824.0);
            FreeSpace = (lpTotalNumberOfFreeBytes / 1073741824.0);
            UsedSpace = TotalSpace - FreeSpace;

            if (!string.IsNullOrWhiteSpace(winDir))
            {
                GetDriveLetter(winDir);
                InitWindowsDirectorySize(winDir);
            }
        }

        #endregion Constructor

        #region Methods

        public void InitScale(int count)
        {
            ScaleItems.Clear();

            // Step is truncated and the labels are shifted back by half a step. For example,
            // TotalSpace 476.9 with count 4 gives step 119 and correction -59, so the labels are
            // 60, 179, 298 and 417.
            var step = (int)(TotalSpace / count);
            var correction = -step / 2;
            for (var i = 1; i <= count; i++)
            {
                ScaleItems.Add(correction + step * i);
            }
        }

        private void GetDriveLetter(string dir)
        {
            try
            {
                // C:\Windows has the root C:\, which becomes C: once backslashes are removed.
                // Errors are logged and leave the letter unchanged.
                var path = Path.GetPathRoot(dir);
                WindowsDriveLetter = path.Replace("\\", "");
            }
            catch (Exception e)
            {
                _log?.Error($"Error while retrieving Windows drive letter", e);
            }
        }

        private void InitWindowsDirectorySize(string directory)
        {
            DirectoryInfo di;
            try
            {
                di = new DirectoryInfo(directory);
                // The measurement runs on a thread-pool task, so the constructor returns before it
                // ends. The setter then raises its notifications from that thread.
                Task.Run(() =>
                {
                    WindowsInstallationSpace = DriveInfoHelper.GetDirectorySizeInformation(di) / 1073741824.0;
                });
            }
            catch (Exception e)
            {
                _log?.Error("Error while retrieving Windows directory size", e);
                // If the directory cannot be opened, the size is reported as zero.
                WindowsInstallationSpace = 0;
            }
        }

        #endregion Methods
    }
}
