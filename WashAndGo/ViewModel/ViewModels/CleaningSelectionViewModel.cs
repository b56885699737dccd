using System.Collections.ObjectModel;
using System.Linq;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The cleaning selection: one rule per application of the software catalogue, each switched on
    /// or off for the cleaner.
    /// </summary>
    public class CleaningSelectionViewModel : BaseViewModel
    {
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly IAbLog _log;

        public ObservableCollection<CleaningRuleViewModel> CleaningRuleViewModels { get; } = new ObservableCollection<CleaningRuleViewModel>();

        public CleaningSelectionViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
        {
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _log = log;
        }

        /// <summary>
        /// Lists the applications of the catalogue under its "SEARCH" node.
        /// </summary>
        public void LoadRules()
        {
            CleaningRuleViewModels.Clear();
            foreach (var application in Search.GetAllSoftwares(AbstractApplication.AppInformation.AppName, _log).ChildNodes.First().ChildNodes)
            {
                CleaningRuleViewModels.Add(new CleaningRuleViewModel(application));
            }
            _log?.Info($"Loaded {CleaningRuleViewModels.Count} cleaning rules");
        }
    }
}
