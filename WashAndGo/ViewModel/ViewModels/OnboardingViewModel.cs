/*
 * Drives a five-step onboarding carousel whose steps are numbered 0 to 4. NextCommand and
 * PreviousCommand move View within that range. Each move, like a language change, calls UpdateView
 * to load the step's translated title and description and its numbered image. Creating the view
 * model also clears the ShowOnboardingOnStart setting and saves it, so the automatic display at
 * start-up is turned off once onboarding has been opened.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class OnboardingViewModel : BaseViewModel
    {
        #region Properties

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public bool RunAnimations
        {
            get => _runAnimations;
            set => SetProperty(ref _runAnimations, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int View
        {
            get => _view;
            set => SetProperty(ref _view, value);
        }

        public IEnumerable<object> SlidingSelectorList => _slidingSelectorList;

        #endregion Properties

        #region Commands

        public ICommand NextCommand { get; private set; }
        public ICommand PreviousCommand { get; private set; }

        /// <summary>
        /// Reuses the main window's command so onboarding can navigate to other views.
        /// </summary>
        public ICommand ShowViewCommand => _washAndGoBaseViewModel.MainWindowViewModel.ShowViewCommand;

        #endregion Commands

        #region Members

        private readonly IAbLog _log;
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly string _translationPrefix = "WashAndGo.Onboarding.Step";
        /// <summary>
        /// Five placeholder items, one per step, that only give the sliding selector its count.
        /// </summary>
        private readonly IEnumerable<object> _slidingSelectorList = new List<object>
        {
            new object(),
            new object(),
            new object(),
            new object(),
            new object()
        };
        private string _description;
        private string _image;
        private bool _runAnimations;
        private string _title;
        private int _view;

        #endregion Members

        #region Constructor

        public OnboardingViewModel(IAbLog log, WashAndGoBaseViewModel washAndGoBaseViewModel)
        {
            _log = log;
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            InitCommands();
            // Loads the texts for step 0 before the language subscription and any binding.
            UpdateView();

            AbstractApplication.Language.LanguageChanged += LanguageChanged;

            if (App.Settings.ShowOnboardingOnStart)
            {
                App.Settings.ShowOnboardingOnStart = false;
                App.Settings.Save();
            }
        }

        #endregion Constructor

        #region Methods

        private void InitCommands()
        {
            NextCommand = new RelayCommand(Next, CanNext);
            PreviousCommand = new RelayCommand(Previous, CanPrevious);
        }

        private void LanguageChanged(LanguageMeta newLanguage)
        {
            UpdateView();
        }

        private bool CanNext(object obj)
        {
            // 4 is the last step, matching the five selector items.
            return View < 4;
        }

        private void Next(object obj)
        {
            View += 1;
            UpdateView();
        }

        private bool CanPrevious(object obj)
        {
            return View > 0;
        }

        private void Previous(object obj)
        {
            View -= 1;
            UpdateView();
        }

        private void UpdateView()
        {
            // Keys are the prefix, the step number and a suffix, e.g.
            // WashAndGo.Onboarding.Step2.Desc for step 2. The image resource name likewise ends in
            // the step number.
            Description = AbstractApplication.Language.GetTranslation(_translationPrefix + View + ".Desc");
            Title = AbstractApplication.Language.GetTranslation(_translationPrefix + View + ".Title");
            Image = $"pack://application:,,,/WashAndGo;component/Resources/Images/Onboarding/Onboarding{View}.png";
        }

        #endregion Methods
    }
}
