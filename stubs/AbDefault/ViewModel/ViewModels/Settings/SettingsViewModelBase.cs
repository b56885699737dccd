// Stand-in for the maker's AbDefault library (not in this tree): base of the settings screen's model. It passes on
// the changes of the settings it is given and saves them.
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;

namespace AbDefault.ViewModel.ViewModels.Settings
{
    public class SettingsViewModelBase : BaseViewModel
    {
        private readonly ISettings _settings;

        public SettingsViewModelBase(AppInformation applicationInformation, ISettings settings, IAbLog log, ILanguage language, string username)
        {
            _settings = settings;

            // The screen reads the settings themselves, so a change of a setting is a change of the screen's
            // property of that name.
            _settings.PropertyChanged += (sender, e) => InvokePropertyChanged(e.PropertyName);
        }

        public void SaveSettings()
        {
            _settings.Save();
        }
    }
}
