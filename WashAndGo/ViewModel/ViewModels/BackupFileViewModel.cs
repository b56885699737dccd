/*
 * Wraps one entry of a zip archive and exposes its name, extension, date, size and folder as
 * read-only display properties.
 */
using AbCommons.ViewModels;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace WashAndGo.ViewModel.ViewModels
{
    public class BackupFileViewModel : BaseViewModel
    {
        private readonly ZipEntry _zipEntry;

        public string Name => System.IO.Path.GetFileName(_zipEntry.Name);

        /// <summary>
        /// The extension has its dot removed and is upper-cased, so "backups/data.zip" gives "ZIP".
        /// </summary>
        public string Extension => System.IO.Path.GetExtension(_zipEntry.Name).TrimStart('.').ToUpper();

        public DateTime Date => _zipEntry.DateTime;

        public double Size => _zipEntry.Size;

        /// <summary>
        /// This is the folder part of the entry name, so "backups/data.zip" gives "backups" and a
        /// top-level entry gives an empty string.
        /// </summary>
        public string Path => System.IO.Path.GetDirectoryName(_zipEntry.Name);


        public BackupFileViewModel(ZipEntry zipEntry)
        {
            _zipEntry = zipEntry;
        }
    }
}
