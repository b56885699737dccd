/*
 * Presents one cleaning protocol record with its optional backup archive and PDF report. It offers
 * commands to delete either file, restore the backup and open the report, and it can search file
 * names inside the backup. Protocols of version 2 store file paths relative to the protocol
 * directory, which are combined with it; other versions store full paths. Availability is
 * recomputed from the file system on each query, so the delete, restore and view commands are
 * enabled only while the matching file exists. When the last of backup and report is deleted, the
 * protocol file itself is deleted too.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using WashAndGo.Api;
using WashAndGo.Api.Helper;
using WashAndGo.Api.Model;
using WashAndGo.Services;
using CleanProtocol = WashAndGo.Api.Model.CleanProtocol;

namespace WashAndGo.ViewModel.ViewModels
{
    public class ProtocolViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly CleanProtocol _protocol;
        private readonly string _directory;

        public ObservableCollection<BackupFileViewModel> SearchResults { get; set; } = new ObservableCollection<BackupFileViewModel>();
        public bool IsPasswordProtected => _protocol.HasUserDefinedPassword;

        public DateTime Time => _protocol.Time;

        public double Size => _protocol.FileGarbageMegaBytes;

        public bool HasReport => HasFile(_protocol.PdfFile);

        public bool HasBackup => HasFile(_protocol.BackupFile);

        public string ReportFile => _protocol.PdfFile;

        public Uri BackupUri { get; }

        public Uri ReportUri { get; }

        public bool SearchOngoing { get; set; }

        public CollectionViewSource SearchResultsViewSource { get; set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand DeleteBackupCommand { get; private set; }

        public ICommand DeleteReportCommand { get; private set; }

        public ICommand RestoreBackupCommand { get; private set; }

        public ICommand ViewReportCommand { get; private set; }

        public ProtocolViewModel(IAbLog log, CleanProtocol protocol, string directory)
        {
            // In the designer the constructor stops here, leaving the protocol, URIs and commands
            // null.
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            _log = log;
            _protocol = protocol;
            _directory = directory;

            if (HasBackup)
            {
                // new Uri needs an absolute path, which the combination with the directory
                // supplies for version 2; other versions rely on the stored path being absolute.
                BackupUri = new Uri(_protocol.Version == 2 ? Path.Combine(_directory, _protocol.BackupFile) : _protocol.BackupFile);
            }

            if (HasReport)
            {
                ReportUri = new Uri(_protocol.Version == 2 ? Path.Combine(_directory, _protocol.PdfFile) : _protocol.PdfFile);
            }

            InitCommands();

            // Search results are shown through this view sorted by Name, so the order in which
            // they are added does not matter.
            SearchResultsViewSource = new CollectionViewSource()
            {
                Source = SearchResults,
                SortDescriptions = { new SortDescription("Name", ListSortDirection.Ascending) }
            };
        }

        public Restore Restore()
        {
            // BackupUri is null when there was no backup at construction time.
            return new Restore(BackupUri, _log);
        }

        public bool SearchForFiles(string filter)
        {
            // Archives protected by a user-defined password are not searched; the method returns
            // false without clearing earlier results.
            if (_protocol.HasUserDefinedPassword)
            {
                return false;
            }

            SearchResults.Clear();

            List<BackupFileViewModel> searchResultsZip;

            // The filter is passed unchanged to GetFilesByName, and each match is wrapped in a
            // BackupFileViewModel.
            UnzipHelper unzipHelper = new UnzipHelper(_log, BackupUri, "BACKUP_ARCHIVE_PASSWD");

            searchResultsZip = unzipHelper
                .GetFilesByName(filter)
                .Select(x => new BackupFileViewModel(x))
                .ToList();

            foreach (var searchItem in searchResultsZip)
            {
                SearchResults.Add(searchItem);
            }

            // Refresh reapplies the sort to the newly added items.
            SearchResultsViewSource.View.Refresh();
            _log.Debug($"Search result count: {SearchResults.Count}");

            return SearchResults.Count > 0;
        }

        private void InitCommands()
        {
            DeleteBackupCommand = new RelayCommand(p => DeleteBackup(), o => HasBackup);
            DeleteReportCommand = new RelayCommand(p => DeleteReport(), o => HasReport);

            // CanExecute re-checks the file system each time, so the commands disable once the
            // file is gone.
            RestoreBackupCommand = new RelayCommand(RestoreBackup, o => HasBackup);
            ViewReportCommand = new RelayCommand(p => ViewReport(), o => HasReport);
        }

        private void DeleteBackup()
        {
            try
            {
                // The file is deleted before its reference is cleared; if the deletion throws,
                // BackupFile keeps its value and the error is logged.
                File.Delete(BackupUri.LocalPath);
                _protocol.BackupFile = null;
                InvokePropertyChanged(nameof(HasBackup));

                // With neither backup nor report left, the protocol file is removed as well.
                if (!HasReport)
                {
                    File.Delete(_protocol.ProtocolFile);
                }
            }
            catch (Exception e)
            {
                _log?.Error($"Error while deleting backup '{_protocol.BackupFile}'", e);
            }
        }

        private void DeleteReport()
        {
            try
            {
                if (_protocol.Version == 2)
                {
                    File.Delete(Path.Combine(_directory, _protocol.PdfFile));
                }
                else
                {
                    File.Delete(_protocol.PdfFile);
                }
                _protocol.PdfFile = null;
                InvokePropertyChanged(nameof(HasReport));

                if (!HasBackup)
                {
                    File.Delete(_protocol.ProtocolFile);
                }
            }
            catch (Exception e)
            {
                _log?.Error($"Error while deleting report '{_protocol.PdfFile}'", e);
            }
        }

        private void RestoreBackup(object obj)
        {
            RestoreService.PerformRestore(this, _log);
        }

        private void ViewReport()
        {
            try
            {
                ReportHelper.OpenReportFile(_log, ReportUri);
            }
            catch (Exception e)
            {
                _log?.Error($"Error while opening report file {_protocol.PdfFile}", e);
            }
        }

        private bool HasFile(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                return false;
            }

            // Blank names count as missing, and version 2 names are resolved relative to the
            // directory.
            return File.Exists(_protocol.Version == 2 ? Path.Combine(_directory, file) : file);
        }
    }
}
