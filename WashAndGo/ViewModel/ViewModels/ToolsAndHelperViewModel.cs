using System.Windows.Threading;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The tools screen; it holds the unused apps tool.
    /// </summary>
    public class ToolsAndHelperViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;

        public UninstallingViewModel UninstallingViewModel { get; }

        public ToolsAndHelperViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this object must be
            // built on the GUI thread for the child to post to it.
            UninstallingViewModel = new UninstallingViewModel(washAndGoBaseViewModel, log, AbstractApplication.Language, Dispatcher.CurrentDispatcher);
        }
    }
}
