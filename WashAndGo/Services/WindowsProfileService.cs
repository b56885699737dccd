/*
 * Supplies the profile picture and name shown for the user, letting a stored custom value override
 * what ProfileHelper derives from Windows. Settings are read once from a JSON file in local
 * application data when the service is constructed, kept in memory, and written back after every
 * change. A custom picture is copied into that folder, so the original file may later be moved or
 * deleted. Each getter checks the custom value first and falls back to ProfileHelper when it is
 * empty or, for the image, when its file is missing.
 */
using AbCommons.Helper;
using AbDefault;
using AbLog.Commons.Interfaces;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using WashAndGo.Commons.Model.Storage;
using WashAndGo.Helper;

namespace WashAndGo.Services
{
    public class WindowsProfileService
    {
        private const string WGO_WINDOWSPROFILE_SETTINGS_FILE = "WindowsProfileSettings.json";

        private const string WGO_WINDOWSPROFILE_IMAGE_FILE = "ProfileImage";

        private readonly StorageEndpoint<WindowsProfileSettings> _endpoint;

        private readonly WindowsProfileSettings _profileSettings;

        private readonly IAbLog _log;

        public WindowsProfileService(IAbLog log)
        {
            _log = log;

            string settingsPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation.CompanyName, AbstractApplication.AppInformation.AppName);
            _endpoint = new StorageEndpoint<WindowsProfileSettings>(log, settingsPath, WGO_WINDOWSPROFILE_SETTINGS_FILE);
            // The settings object is read once here and then changed in place; every setter below
            // writes the whole object back.
            _profileSettings = _endpoint.Read();
        }

        public BitmapImage GetProfileImage()
        {
            // A stored path whose file has been deleted is treated like having no custom image.
            var image = _profileSettings.Image;

            if (string.IsNullOrEmpty(image) || !File.Exists(image))
            {
                image = ProfileHelper.GetProfileImagePath(_log);
            }

            if (File.Exists(image))
            {
                var bi = new BitmapImage();
                using (var fileStream = new FileStream(image, FileMode.Open, FileAccess.Read))
                {
                    bi.BeginInit();
                    // OnLoad reads the whole image while the stream is still open, so the stream
                    // can be closed before the bitmap is used; Freeze then makes the bitmap
                    // read-only and usable from other threads.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = fileStream;
                    bi.EndInit();
                }
                bi.Freeze();

                return bi;
            }

            return null;
        }

        public string GetProfileName()
        {
            var name = _profileSettings.FullName;

            if (string.IsNullOrEmpty(name))
            {
                name = ProfileHelper.GetProfileUserName(_log);
            }

            return name;
        }

        public string ShowImageFileDialog()
        {
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures),
                Filter = @"Image Files (*.bmp,*.jpg,*.jpeg,*.png)|*.BMP;*.JPG;*.JPEG;*.PNG"
            };

            // ShowDialog returns a nullable bool, so both a cancel (false) and null yield null.
            return openFileDialog.ShowDialog() != true ? null : openFileDialog.FileName;
        }

        public BitmapImage SaveCustomImage(string filename)
        {
            // A missing file, including a null name from a cancelled dialog, changes nothing and
            // returns the current image; so does the stored image itself, which the reset would delete.
            if (File.Exists(filename) && !string.Equals(filename, _profileSettings.Image, StringComparison.OrdinalIgnoreCase))
            {
                // Reset image to avoid a file which is already used by the application
                ResetCustomImage();

                // The copy is named ProfileImage plus the source extension, so "C:\pics\me.png"
                // becomes ProfileImage.png in the local data folder. If the copy fails, the path
                // is still saved, and GetProfileImage falls back because the file is missing.
                var profileImageFile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation.CompanyName, AbstractApplication.AppInformation.AppName), WGO_WINDOWSPROFILE_IMAGE_FILE + Path.GetExtension(filename));
                try
                {
                    File.Copy(filename, profileImageFile, true);
                }
                catch (Exception e)
                {
                    _log?.Error($"Error while storing custom profile image ({filename})", e);
                }

                _profileSettings.Image = profileImageFile;
                SaveSettings();
            }

            return GetProfileImage();
        }

        public string SaveCustomName(string name)
        {
            // Any string, including an empty one, is stored; an empty or null name makes
            // GetProfileName fall back to the Windows name.
            _profileSettings.FullName = name;
            SaveSettings();

            return GetProfileName();
        }

        public BitmapImage ResetCustomImage()
        {
            var image = _profileSettings.Image;
            // The setting is cleared before the deletion, so a file that cannot be deleted is
            // still no longer used; the failure is only logged.
            _profileSettings.Image = null;

            try
            {
                if (File.Exists(image))
                {
                    File.Delete(image);
                }
            }
            catch (Exception e)
            {
                _log?.Error($"Error while deleting custom profile image ({image})", e);
            }

            SaveSettings();
            return GetProfileImage();
        }

        public string ResetCustomName()
        {
            _profileSettings.FullName = null;
            SaveSettings();

            return GetProfileName();
        }

        private void SaveSettings()
        {
            _endpoint.Write(_profileSettings);
        }
    }
}
