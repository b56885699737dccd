// Stand-in for the maker's AbFlexTrans library (not in this tree): one language and its texts. The language files
// are not here: the texts are the string table the application gives AbDefault at start.
using AbDefault;

namespace AbFlexTrans
{
    public class LanguageInfo
    {
        public LanguageInfo(string languageId)
        {
            LanguageId = languageId;
        }

        /// <summary>
        /// The two-letter name of the language, as "en".
        /// </summary>
        public string LanguageId { get; }

        public string LanguageCultureName => LanguageId;

        /// <summary>
        /// The text of key; a key without a text comes back as it is.
        /// </summary>
        public string GetEntry(string key)
        {
            return AbstractApplication.Language?.GetTranslation(key) ?? key;
        }
    }
}
