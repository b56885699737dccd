/*
 * Represents one option of a selector control: a translation key for its title, an arbitrary
 * value, and enabled and pro-badge flags. The title is translated on every read, so a language
 * change only re-raises Title for bindings to fetch the new text.
 */
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;

namespace WashAndGo.ViewModel.ViewModels
{
    public class SelectorItemViewModel : BaseViewModel
    {
        #region Properties

        public string Title => AbstractApplication.Language.GetTranslation(_titleKey);

        /// <summary>
        /// Opaque value for the owner of the selector; null when none is given.
        /// </summary>
        public object Value { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public bool ShowProBadge
        {
            get => _showProBadge;
            set => SetProperty(ref _showProBadge, value);
        }

        #endregion Properties

        #region Members

        private readonly string _titleKey;
        private bool _showProBadge;
        private bool _isEnabled = true;

        #endregion Members

        #region Constructor

        public SelectorItemViewModel(string titleKey, object value = null, bool isEnabled = true, bool showProBadge = false)
        {
            _titleKey = titleKey;
            Value = value;
            IsEnabled = isEnabled;
            ShowProBadge = showProBadge;

            AbstractApplication.Language.LanguageChanged += LanguageChanged;
        }

        #endregion Constructor

        #region Methods

        private void LanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(Title));
        }

        #endregion Methods
    }
}
