// Stand-in for the maker's AbLanguage library (not in this tree): the language a change of language switches to.
namespace AbLanguage.Model
{
    public class LanguageMeta
    {
    }

    public delegate void LanguageChangedEventHandler(LanguageMeta newLanguage);
}
