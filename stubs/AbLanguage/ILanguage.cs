// Stand-in for the maker's AbLanguage library (not in this tree): the translation lookup the program calls.
namespace AbLanguage.Interface
{
    public interface ILanguage
    {
        string GetTranslation(string key);
    }
}
