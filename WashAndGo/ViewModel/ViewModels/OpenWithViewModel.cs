using AbCommons.ViewModels;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The list of programs to open a file with, filtered by a search text.
    /// </summary>
    public class OpenWithViewModel : BaseViewModel
    {
        private string _searchString;

        public string SearchString
        {
            get => _searchString;
            set => SetProperty(ref _searchString, value);
        }
    }
}
