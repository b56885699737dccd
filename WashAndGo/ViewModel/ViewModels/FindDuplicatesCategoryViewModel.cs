/*
 * Backs one file-duplicate category option, showing a translated title and a category glyph. The
 * title is looked up each time it is read, from a key built from the category name. A language
 * change only raises a notification so that bindings read it again.
 */
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using WashAndGo.Helper;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels;

public class FindDuplicatesCategoryViewModel : BaseViewModel
{
	private readonly string _titleKey;

	private bool _isEnabled;

	public string Title => AbstractApplication.Language.GetTranslation(_titleKey);

	public bool IsEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{
			SetProperty(ref _isEnabled, value, "IsEnabled");
		}
	}

	public object Glyph { get; }

	public FileDuplicatesCategory CategoryType { get; }

	public FindDuplicatesCategoryViewModel(FileDuplicatesCategory category, bool isEnabled = true)
	{
		CategoryType = category;
		IsEnabled = isEnabled;
		// With a category named Images, the key would be WashAndGo.FindDuplicates.Category.Images.
		_titleKey = $"WashAndGo.FindDuplicates.Category.{category}";
		Glyph = FileCategoryHelper.GetFileCategoryGlyph(category);
		AbstractApplication.Language.LanguageChanged += LanguageChanged;
	}

	private void LanguageChanged(LanguageMeta newLanguage)
	{
		InvokePropertyChanged("Title");
	}
}
