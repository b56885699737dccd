using AbCommons.ViewModels;

namespace FusionGlobal.Models
{
    /// <summary>
    /// One file of a DuplicateBlock.
    /// </summary>
    public class Duplicate : BaseViewModel
    {
        /// <summary>
        /// A plain auto-property, so changing FilePath after binding raises no change notification.
        /// </summary>
        public string FilePath { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }
    }
}
