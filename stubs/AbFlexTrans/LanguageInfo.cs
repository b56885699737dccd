// Stand-in for the maker's AbFlexTrans library (not in this tree): the language description type.
namespace AbFlexTrans
{
    public class LanguageInfo
    {
    }
}
