/*
 * Represents one sort option for the unused-apps list: the chosen enum value and a translated
 * title whose key is built from the value's name, so Size gives
 * "WashAndGo.Tools.Uninstall.List.SortBy.Size"; Title is re-raised on each language change.
 */
using AbCommons.ViewModels;
using AbDefault;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels
{
	public class UnusedAppSortByViewModel : BaseViewModel
	{
		public string Title => AbstractApplication.Language.GetTranslation(_titleKey);

		private readonly string _titleKey;
		public SortByUninstallType SortByItemType { get; }

		public UnusedAppSortByViewModel(SortByUninstallType sortByItemType)
		{
			SortByItemType = sortByItemType;
			_titleKey = $"WashAndGo.Tools.Uninstall.List.SortBy.{sortByItemType}";

			AbstractApplication.Language.LanguageChanged += LanguageChanged;
		}

		private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
		{
			InvokePropertyChanged(nameof(Title));
		}
	}
}
