using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using FusionComparison;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionScanner;
using AbMft.FileSystemScanner;
using WashAndGo.Model.Enums;
using WashFusion.Model;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The duplicate finder: scans the chosen folders, or else the chosen drive, for images,
    /// documents, music and videos, compares the files of equal size and lists the blocks of equal
    /// files of one category, sorted; deletes the chosen copies.
    /// </summary>
    public class FindDuplicatesViewModel : BaseViewModel
    {
        /// <summary>
        /// Extensions are stored without the leading dot. Scan adds the dot, and IsOfCategory
        /// strips it from a block's file type and compares ignoring case.
        /// </summary>
        private static readonly Dictionary<FileDuplicatesCategory, string[]> CategoryExtensions = new Dictionary<FileDuplicatesCategory, string[]>
        {
            { FileDuplicatesCategory.Images, FilterList.IMAGES },
            { FileDuplicatesCategory.Documents, FilterList.DOCUMENTS },
            { FileDuplicatesCategory.AudioVideo, FilterList.AUDIOS_VIDEOS }
        };

        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;
        /// <summary>
        /// Maps each drive entry back to its DriveInfo. Scan uses this to get the name of the
        /// selected drive.
        /// </summary>
        private readonly Dictionary<DriveInfoViewModel, DriveInfo> _drives = new Dictionary<DriveInfoViewModel, DriveInfo>();
        /// <summary>
        /// Holds the blocks of every category from the last scan. DuplicateBlocks shows only the
        /// selected category's slice of it, sorted.
        /// </summary>
        private readonly List<DuplicateBlock> _foundBlocks = new List<DuplicateBlock>();
        private ScanController _scanController;
        private ComparisonController _comparisonController;

        private bool _scanning;
        private bool _deleting;
        private int _progress;
        private ScanAnalytics _analytics;
        private DriveInfoViewModel _selectedDriveInfoViewModel;
        private FindDuplicatesCategoryViewModel _selectedCategory;
        private FindDuplicatesSortByViewModel _selectedSortByItem;
        private Duplicate _selectedDuplicate;

        public bool Scanning
        {
            get => _scanning;
            private set => SetProperty(ref _scanning, value);
        }

        public bool Deleting
        {
            get => _deleting;
            private set => SetProperty(ref _deleting, value);
        }

        /// <summary>
        /// The scan counts for the first half, the comparison for the second.
        /// </summary>
        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        /// <summary>
        /// The current source, the duplicates found and the space they take, of the last scan.
        /// </summary>
        public ScanAnalytics Analytics
        {
            get => _analytics;
            private set => SetProperty(ref _analytics, value);
        }

        public ObservableCollection<DriveInfoViewModel> DriveInfoViewModels { get; } = new ObservableCollection<DriveInfoViewModel>();

        /// <summary>
        /// The drive scanned when no folder is chosen; at first the drive Windows is on.
        /// </summary>
        public DriveInfoViewModel SelectedDriveInfoViewModel
        {
            get => _selectedDriveInfoViewModel;
            set => SetProperty(ref _selectedDriveInfoViewModel, value);
        }

        public ObservableCollection<string> Folders { get; } = new ObservableCollection<string>();

        /// <summary>
        /// After a scan a category is enabled when it has duplicates.
        /// </summary>
        public ObservableCollection<FindDuplicatesCategoryViewModel> FindDuplicatesCategoryViewModels { get; } = new ObservableCollection<FindDuplicatesCategoryViewModel>();

        public FindDuplicatesCategoryViewModel SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (SetProperty(ref _selectedCategory, value))
                {
                    ShowBlocks();
                }
            }
        }

        public ObservableCollection<FindDuplicatesSortByViewModel> FindDuplicatesSortByViewModels { get; } = new ObservableCollection<FindDuplicatesSortByViewModel>();

        public FindDuplicatesSortByViewModel SelectedSortByItem
        {
            get => _selectedSortByItem;
            set
            {
                if (SetProperty(ref _selectedSortByItem, value))
                {
                    ShowBlocks();
                }
            }
        }

        /// <summary>
        /// The blocks of the selected category, in the selected order.
        /// </summary>
        public ObservableCollection<DuplicateBlock> DuplicateBlocks { get; } = new ObservableCollection<DuplicateBlock>();

        /// <summary>
        /// Setting a file loads its details into the metadata widget.
        /// </summary>
        public Duplicate SelectedDuplicate
        {
            get => _selectedDuplicate;
            set
            {
                if (SetProperty(ref _selectedDuplicate, value))
                {
                    MetaDataWidgetViewModel.FilePath = value?.FilePath;
                    MetaDataWidgetViewModel.LoadMetaData();
                }
            }
        }

        public MetaDataWidgetViewModel MetaDataWidgetViewModel { get; }

        public ICommand ScanCommand { get; }
        public ICommand CancelScanCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand AddFolderCommand { get; }
        public ICommand RemoveFolderCommand { get; }

        public FindDuplicatesViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;

            var winDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            foreach (var drive in NtfsDriveHelper.GetNtfsDrives(log))
            {
                // Path.GetPathRoot of a Windows folder on C gives "C:\", which matches a drive
                // name of "C:\" when case is ignored.
                var isWindowsDrive = !string.IsNullOrEmpty(winDir) && string.Equals(Path.GetPathRoot(winDir), drive.Name, StringComparison.OrdinalIgnoreCase);
                var driveInfoViewModel = new DriveInfoViewModel(log, drive, isWindowsDrive ? winDir : null);
                driveInfoViewModel.InitScale(5);
                _drives.Add(driveInfoViewModel, drive);
                DriveInfoViewModels.Add(driveInfoViewModel);
                // The first drive is picked unless the Windows drive comes later in the list, in
                // which case the Windows drive wins.
                if (isWindowsDrive || SelectedDriveInfoViewModel == null)
                {
                    SelectedDriveInfoViewModel = driveInfoViewModel;
                }
            }

            foreach (var category in CategoryExtensions.Keys)
            {
                FindDuplicatesCategoryViewModels.Add(new FindDuplicatesCategoryViewModel(category));
            }
            foreach (SortByType sortByType in Enum.GetValues(typeof(SortByType)))
            {
                FindDuplicatesSortByViewModels.Add(new FindDuplicatesSortByViewModel(sortByType));
            }
            // The fields are set directly, so ShowBlocks does not run during construction. First
            // throws if there are no categories or no Size entry, and both always exist here.
            _selectedCategory = FindDuplicatesCategoryViewModels.First();
            _selectedSortByItem = FindDuplicatesSortByViewModels.First(x => x.SortByItemType == SortByType.Size);

            MetaDataWidgetViewModel = new MetaDataWidgetViewModel(log, null);

            ScanCommand = new RelayCommand(x =>
            {
                PrepareScanUI();
                Scan();
            }, x => !Scanning && !Deleting);
            CancelScanCommand = new RelayCommand(x => CancelScan(), x => Scanning);
            // Deleting needs found blocks and is blocked while a scan or delete runs.
            DeleteCommand = new RelayCommand(async x => await DeleteSelectedCopies(), x => !Scanning && !Deleting && _foundBlocks.Any());
            AddFolderCommand = new RelayCommand(x => AddFolder(x as string));
            RemoveFolderCommand = new RelayCommand(x => Folders.Remove(x as string));
        }

        private void AddFolder(string folder)
        {
            // Directory.Exists is false for null, so a parameter that is not a string is ignored.
            if (Directory.Exists(folder) && !Folders.Contains(folder))
            {
                Folders.Add(folder);
            }
        }

        /// <summary>
        /// Shows the scan as running and clears the last results.
        /// </summary>
        public void PrepareScanUI()
        {
            // Scanning is set here as well as in Scan, so ScanCommand and the main window cannot
            // start a second scan before a delayed Scan call begins.
            Scanning = true;
            Progress = 0;
            SelectedDuplicate = null;
            _foundBlocks.Clear();
            DuplicateBlocks.Clear();
        }

        /// <summary>
        /// Scans the chosen folders, or else the chosen drive, for the files of the three
        /// categories; the comparison of the files found follows. The results come back on the
        /// thread that called this.
        /// </summary>
        public void Scan()
        {
            // One filter per category, and each extension entry x becomes ".x".
            var filters = CategoryExtensions.Values.Select(extensions => new FileFilter { FileExtensions = extensions.Select(extension => "." + extension).ToList() }).ToList();
            // The folders take precedence. The drive is scanned only when no folder is listed, and
            // with no drive selected the source list is empty.
            var config = Folders.Any()
                ? new FusionConfiguration(ScanLocation.Folders, Folders.ToArray(), new ExpertConfiguration { Filters = filters })
                : new FusionConfiguration(ScanLocation.Drives, _drives.Where(x => x.Key == SelectedDriveInfoViewModel).Select(x => x.Value.Name).ToArray(), new ExpertConfiguration { Filters = filters });
            _log?.Info($"Searching duplicates in {string.Join(", ", config.Sources)}");

            Scanning = true;
            Analytics = new ScanAnalytics();
            // This must exist before the scan starts, because OnScanFinished hands the candidates
            // to it.
            _comparisonController = new ComparisonController(config, _log, Application.Current.Resources)
            {
                ProgressUpdated = (progress, analytics) => Progress = 50 + progress / 2,
                ComparisonFinished = OnComparisonFinished,
                ProcessCanceled = OnProcessCanceled
            };
            // Integer division maps the scan to 0..50 and the comparison to 50..100. For example,
            // a scan at 37 shows 18, and a comparison at 37 shows 68.
            _scanController = new ScanController(config, Analytics, _log, AbstractApplication.AppInformation)
            {
                ProgressUpdateEvent = (progress, analytics) => Progress = progress / 2,
                DuplicateScanFinishedEvent = OnScanFinished,
                ProcessCancelEvent = OnProcessCanceled
            };
            _scanController.Scan();
        }

        private void OnScanFinished(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics)
        {
            _log?.Info($"Comparing {driveCandidates.Values.Sum(files => files.Count)} files");
            _comparisonController.Compare(driveCandidates, analytics);
        }

        private void OnComparisonFinished(List<DuplicateBlock> result, ScanAnalytics analytics)
        {
            _log?.Info($"{result.Count} blocks of duplicates found");
            // Appends, so callers must run PrepareScanUI before each Scan or old blocks stay in
            // the list.
            _foundBlocks.AddRange(result);
            UpdateCategories();
            // Set to 100 no matter what the last progress report was.
            Progress = 100;
            Scanning = false;
        }

        private void OnProcessCanceled(ScanAnalytics analytics)
        {
            _log?.Info("Search for duplicates cancelled");
            // Partial results are dropped, because the list was cleared before the scan. Progress
            // stays where it stopped.
            Scanning = false;
        }

        private void CancelScan()
        {
            // Both are cancelled, since either stage may be the one running. Before the first scan
            // both are null.
            _scanController?.Cancel();
            _comparisonController?.Cancel();
        }

        /// <summary>
        /// A category is enabled when duplicates of it were found; the selection moves to the first
        /// enabled category when its own has none.
        /// </summary>
        private void UpdateCategories()
        {
            foreach (var category in FindDuplicatesCategoryViewModels)
            {
                category.IsEnabled = _foundBlocks.Any(block => IsOfCategory(block, category.CategoryType));
            }
            if (!SelectedCategory.IsEnabled)
            {
                // If no category has duplicates, the selection stays as it was. The setter already
                // calls ShowBlocks on a change.
                SelectedCategory = FindDuplicatesCategoryViewModels.FirstOrDefault(category => category.IsEnabled) ?? SelectedCategory;
            }
            // Needed when the selection did not change, because the setter then does not refresh
            // the list.
            ShowBlocks();
        }

        private static bool IsOfCategory(DuplicateBlock block, FileDuplicatesCategory category)
        {
            return CategoryExtensions[category].Contains(block.FileType.TrimStart('.'), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Size: largest space first; Name: by the file name; Date: the newest original first.
        /// </summary>
        private void ShowBlocks()
        {
            var blocks = _foundBlocks.Where(block => IsOfCategory(block, SelectedCategory.CategoryType));
            switch (SelectedSortByItem.SortByItemType)
            {
                case SortByType.Size:
                    blocks = blocks.OrderByDescending(block => block.AllocatedSpace);
                    break;
                case SortByType.Name:
                    blocks = blocks.OrderBy(block => block.BlockName, StringComparer.CurrentCultureIgnoreCase);
                    break;
                case SortByType.Date:
                    // This reads the disk for each block on every refresh. For a missing file
                    // GetLastWriteTime returns a fixed earliest time instead of throwing, so that
                    // block sorts last.
                    blocks = blocks.OrderByDescending(block => File.GetLastWriteTime(block.Duplicates.First().FilePath));
                    break;
            }

            DuplicateBlocks.Clear();
            // The query is lazy and runs once here.
            foreach (var block in blocks.ToList())
            {
                DuplicateBlocks.Add(block);
            }
        }

        /// <summary>
        /// The chosen files of the blocks shown; a block whose files are all chosen keeps its first
        /// file, the original.
        /// </summary>
        private List<DeletionCandidate> GetDeletionCandidates()
        {
            var candidates = new List<DeletionCandidate>();
            // Group numbers start at 1 and follow the display order, one per block shown.
            ulong group = 0;
            // Only the shown blocks count, so selections in other categories are never deleted.
            foreach (var block in DuplicateBlocks)
            {
                group++;
                var keepOriginal = block.Duplicates.All(duplicate => duplicate.IsSelected);
                candidates.AddRange(block.Duplicates.Select((duplicate, index) => new DeletionCandidate
                {
                    CandidateFile = new FileInfo(duplicate.FilePath),
                    Group = group,
                    Delete = duplicate.IsSelected && !(keepOriginal && index == 0)
                }));
            }
            return candidates;
        }

        /// <summary>
        /// Deletes the chosen copies on a worker thread; blocks with one file left leave the list.
        /// </summary>
        private async Task DeleteSelectedCopies()
        {
            var candidates = GetDeletionCandidates().Where(candidate => candidate.Delete).ToList();
            _log?.Info($"Deleting {candidates.Count} duplicates");
            Deleting = true;
            await Task.Run(() =>
            {
                // Waits for any other deletion that holds the shredder lock.
                lock (WashAndGoBaseViewModel.SHREDDER_LOCK)
                {
                    foreach (var candidate in candidates)
                    {
                        try
                        {
                            candidate.CandidateFile.Delete();
                        }
                        catch (Exception e)
                        {
                            // A failed file is logged and the loop goes on with the rest.
                            _log?.Error($"Cannot delete {candidate.CandidateFile.FullName}", e);
                        }
                    }
                }
            });

            // Every block is checked again, so files that vanished for any reason also leave their
            // block.
            foreach (var block in _foundBlocks)
            {
                block.Duplicates = block.Duplicates.Where(duplicate => File.Exists(duplicate.FilePath)).ToList();
            }
            // A block with fewer than two files has no duplicate left.
            _foundBlocks.RemoveAll(block => block.Duplicates.Count < 2);
            SelectedDuplicate = null;
            UpdateCategories();
            Deleting = false;
        }
    }
}
