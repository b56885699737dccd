/*
 * Wraps a DriveInfo with a selection flag, a display name built once from the drive name and
 * volume label, and a translated used-space percentage that is recomputed on every read.
 */
using AbLanguage.Interface;
using System.IO;

namespace FusionGlobal.Models
{
    public class FusionDrive
    {
        private readonly ILanguage _language;

        public DriveInfo Drive { get; set; }
        public string DisplayName { get; set; }
        public string AllocationInformation
        {
            get
            {
                string utilization = _language.GetTranslation("WashAndGo.FindDuplicates.DriveSelection.Utilization");
                // Long arithmetic truncates the free share before subtracting, so the used share
                // rounds up: free 1 of 3 gives 100 - 33 = 67; a zero TotalSize throws
                // DivideByZeroException.
                double allocation = (100L - 100L * Drive.TotalFreeSpace / Drive.TotalSize);
                return string.Format("{0}: {1}%", utilization, allocation);
            }
        }
        public bool IsSelected { get; set; }

        public FusionDrive(ILanguage language, DriveInfo drive, bool isSelected)
        {
            _language = language;
            Drive = drive;
            IsSelected = isSelected;
            DisplayName = Drive.Name + " " + Drive.VolumeLabel;
        }

        /// <summary>
        /// Takes only the drive and selection flag, so whoever builds the delegate must supply the
        /// ILanguage.
        /// </summary>
        public delegate FusionDrive Factory(DriveInfo drive, bool isSelected);
    }
}
