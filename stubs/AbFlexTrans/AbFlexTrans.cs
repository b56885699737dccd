// Stand-in for the maker's AbFlexTrans library (not in this tree): the languages there are and the one chosen,
// kept in the application's settings. The language files are not here: the one language is the string table the
// application gives AbDefault at start, German when AbDefault says so, else English.
using System.Collections.Generic;
using AbDefault;
using AbSettingsKeeper;

namespace AbFlexTrans
{
    public class AbFlexTrans
    {
        private const string LanguageKey = "Language";

        public List<LanguageInfo> AllLanguages =>
            new List<LanguageInfo> { new LanguageInfo(AbstractApplication.Language?.IsGermanSelected == true ? "de" : "en") };

        /// <summary>
        /// The language stored in the settings; null when none is stored or it is not there any more.
        /// </summary>
        public LanguageInfo GetLanguage(SettingsKeeper settingsKeeper)
        {
            var languageId = settingsKeeper.GetValue(LanguageKey, string.Empty);
            return AllLanguages.Find(language => language.LanguageId == languageId);
        }

        /// <summary>
        /// With one string table there is nothing to guess: its language.
        /// </summary>
        public LanguageInfo GetBestLanguageAutoGuess()
        {
            return AllLanguages[0];
        }

        public void SaveLanguage(SettingsKeeper settingsKeeper, LanguageInfo language)
        {
            settingsKeeper.SetEntry(LanguageKey, language.LanguageId);
        }
    }
}
