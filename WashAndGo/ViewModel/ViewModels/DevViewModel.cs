using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The developer screen, shown in debug builds only.
    /// </summary>
    public class DevViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;

        public DevViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
        }
    }
}
