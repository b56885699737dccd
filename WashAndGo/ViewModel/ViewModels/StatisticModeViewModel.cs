/*
 * Pairs a StatisticMode with its translated title, looked up under "WashAndGo.StatisticMode."
 * followed by the enum name, and re-raises Title whenever the application language changes.
 */
using AbCommons.ViewModels;
using AbDefault;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels
{
	public class StatisticModeViewModel : BaseViewModel
	{
		private readonly string _translationPrefix = "WashAndGo.StatisticMode.";

		public string Title => AbstractApplication.Language.GetTranslation($"{_translationPrefix}{Mode}");
		public StatisticMode Mode { get; }

		public StatisticModeViewModel(StatisticMode mode)
		{
			Mode = mode;
			AbstractApplication.Language.LanguageChanged += LanguageChanged;
		}

		private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
		{
			InvokePropertyChanged(nameof(Title));
		}
	}
}
