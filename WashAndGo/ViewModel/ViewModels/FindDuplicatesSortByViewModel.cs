/*
 * Backs one sort-order option for duplicate results. Its title is translated on each read from a
 * key built from the sort type. The view is told to re-read it whenever the language changes.
 */
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage.Model;
using AbLanguage;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels;

public class FindDuplicatesSortByViewModel : BaseViewModel
{
	private readonly string _titleKey;

	public string Title => AbstractApplication.Language.GetTranslation(_titleKey);

	public SortByType SortByItemType { get; }

	public FindDuplicatesSortByViewModel(SortByType sortByItemType)
	{
		SortByItemType = sortByItemType;
		_titleKey = $"WashAndGo.FindDuplicates.SortBy.{sortByItemType}";
		AbstractApplication.Language.LanguageChanged += LanguageChanged;
	}

	private void LanguageChanged(LanguageMeta newLanguage)
	{
		InvokePropertyChanged("Title");
	}
}
