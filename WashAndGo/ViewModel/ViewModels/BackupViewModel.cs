/*
 * Wraps one saved clean protocol for the backups and reports lists. Name, size and the password
 * flag are copied once in the constructor, while the date, HasBackup, HasReport and the report
 * path are read from the protocol each time. Each delete method removes one part, and also deletes
 * the protocol file when the other part is already gone, so an entry with neither part leaves no
 * file behind.
 */
using System;
using System.IO;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;
using WashAndGo.Api.Model;
using WashAndGo.Services;
using CleanProtocol = WashAndGo.Api.CleanProtocol;

namespace WashAndGo.ViewModel.ViewModels
{
    public class BackupViewModel : BaseViewModel
    {
        private readonly IAbLog _log;

        private readonly CleanProtocol _protocol;

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public DateTime Date => _protocol.Time;

        private bool _isPasswordProtected;

        public bool IsPasswordProtected {
            get => _isPasswordProtected;
            set => SetProperty(ref _isPasswordProtected, value);
        }

        private double _size;
        public double Size
        {
            get => _size;
            set => SetProperty(ref _size, value);
        }


        public bool HasReport => _protocol.PdfFileExists;
        public bool HasBackup => _protocol.HasBackup;

        public string ReportFile => _protocol.PdfFile;

        public ICommand RestoreCommand { get; set; }

        public ICommand ShowDetailsCommand => _protocol.ViewProtocolCommand;


        public BackupViewModel(IAbLog log, CleanProtocol protocol)
        {
            // In the designer nothing is set and RestoreCommand stays null.
            if (AbCommons.Helper.DebugHelper.IsDesignTime()) return;
            _log = log;

            _protocol = protocol;
            // Only the file name is kept, without its folder: the backup file when there is one,
            // otherwise the protocol file.
            Name = new FileInfo(HasBackup ? _protocol.BackupFile : _protocol.ProtocolFile).Name;

            // The size is set once here and is not updated after a delete.
            Size = protocol.FileGarbageMegaBytes;

            IsPasswordProtected = protocol.HasUserDefinedPassword;

            InitCommands();
        }

        public void DeleteBackup()
        {
            // Failures are logged, not thrown, so callers check HasBackup and HasReport afterwards
            // to see what is left.
            try
            {
                _protocol.DeleteBackup();
                InvokePropertyChanged(nameof(HasBackup));

                // The protocol file is removed only once neither a backup nor a report depends on
                // it.
                if (!HasReport)
                    File.Delete(_protocol.ProtocolFile);
            }
            catch (Exception ex)
            {
                _log?.Error($"Error while deleting backup '{Name}'",ex);
            }
        }

        public void DeleteReport()
        {
            try
            {
                _protocol.DeleteReport();
                InvokePropertyChanged(nameof(HasReport));

                if (!HasBackup)
                    File.Delete(_protocol.ProtocolFile);
            }
            catch (Exception ex)
            {
                _log?.Error($"Error while deleting report '{Name}'", ex);
            }
        }

        private void InitCommands()
        {
            RestoreCommand = new RelayCommand(Restore);

        }

        /// <summary>
        /// Hands the whole protocol to RestoreService, together with the log.
        /// </summary>
        private void Restore(object obj)
        {
            RestoreService.PerformRestore(_protocol, _log);
        }

    }
}
