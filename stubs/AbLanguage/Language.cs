// Stand-in for the maker's AbLanguage library (not in this tree): the translations of one language.
using System.Collections.Generic;
using AbLanguage.Interface;
using AbLanguage.Model;

namespace AbLanguage
{
    public class Language : ILanguage
    {
        private readonly IDictionary<string, string> _translations;

        public Language(IDictionary<string, string> translations)
        {
            _translations = translations;
        }

        /// <summary>
        /// Raised when another language is chosen; the stand-in holds the one table it was given.
        /// </summary>
        public event LanguageChangedEventHandler LanguageChanged;

        /// <summary>
        /// Whether the table given is the German one; it is not unless the application says so.
        /// </summary>
        public bool IsGermanSelected { get; set; }

        /// <summary>
        /// A key without a translation comes back as it is.
        /// </summary>
        public string GetTranslation(string key)
        {
            return key != null && _translations.TryGetValue(key, out var translation) ? translation : key;
        }
    }
}
