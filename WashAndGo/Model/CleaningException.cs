using AbCommons.ViewModels;

namespace WashAndGo.Model
{
    /// <summary>
    /// A text the user excludes from cleaning; only checked entries apply. Kept in the settings.
    /// </summary>
    public class CleaningException : BaseViewModel
    {
        private bool _isChecked;

        public string Text { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
