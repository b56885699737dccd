// Stand-in for the maker's AbLanguage library (not in this tree): the translation lookup the program calls.
using AbLanguage.Model;

namespace AbLanguage.Interface
{
    public interface ILanguage
    {
        string GetTranslation(string key);

        event LanguageChangedEventHandler LanguageChanged;
    }
}
