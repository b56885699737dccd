/*
 * Shows one cleaning mode as a selectable item, with a glyph and a translated boost text, both
 * picked by mode. The constructor passes a translation key built from the mode name to the base
 * class. It fills the glyph and text once, then subscribes to language changes. On each language
 * change it re-reads the text and raises a change notification for it.
 */
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using WashAndGo.Api.Model.Enums;
using System.Windows;

namespace WashAndGo.ViewModel.ViewModels;

public class CleaningModeViewModel : SelectorItemViewModel
{
	private readonly CleaningMode _cleaningMode;
	private string _cleanAndBoostText;

	public CleaningMode CleaningMode => _cleaningMode;

	public string CleanAndBoostText => _cleanAndBoostText;

	public object Glyph { get; }

	public CleaningModeViewModel(CleaningMode cleaningMode, bool isEnabled = true)
		: base($"WashAndGo.CleaningMode.{cleaningMode}", cleaningMode, isEnabled, false)
	{
		_cleaningMode = cleaningMode;
		// The pro badge is shown only when the app runs as a trial and the mode is Radical.
		ShowProBadge = ((AbstractApplication.AppInformation.Purpose == AbCommons.Models.Purpose.TrialVersion) && cleaningMode == CleaningMode.Radical);
		Glyph = GetGlyph();
		InvokePropertyChanged("CleanAndBoostText");
		AbstractApplication.Language.LanguageChanged += OnLanguageChanged;
	}

	private void OnLanguageChanged(LanguageMeta newLanguage)
	{
		// Called for its side effect of refreshing _cleanAndBoostText in the new language; the
		// glyph it returns is not stored, so Glyph keeps its first value.
		GetGlyph();
		InvokePropertyChanged("CleanAndBoostText");
	}

	private object GetGlyph()
	{
		// Modes other than Express, Intensive and Radical keep this default key and leave
		// _cleanAndBoostText unchanged, which is null when called from the constructor.
		string resourceKey = "CustomGlyph";
		switch (_cleaningMode)
		{
		case CleaningMode.Express:
			resourceKey = "FlashGlyph";
			_cleanAndBoostText = AbstractApplication.Language.GetTranslation("WashAndGo.CleaningMode.BoostText.Express");
			break;
		case CleaningMode.Intensive:
			resourceKey = "SmallBrushGlyph";
			_cleanAndBoostText = AbstractApplication.Language.GetTranslation("WashAndGo.CleaningMode.BoostText.Intensive");
			break;
		case CleaningMode.Radical:
			resourceKey = "SparklesGlyph";
			_cleanAndBoostText = AbstractApplication.Language.GetTranslation("WashAndGo.CleaningMode.BoostText.Radical");
			break;
		}
		// TryFindResource returns null rather than throwing when the key is not found.
		return Application.Current.TryFindResource(resourceKey);
	}
}
