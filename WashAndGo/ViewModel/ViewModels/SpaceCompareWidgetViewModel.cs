/*
 * Turns an amount of freed space in megabytes into three translated comparison texts that count
 * photos, videos and songs. SetFreedSpaceMB stores the amount and rebuilds all three strings. A
 * language change replays it with the stored amount so the texts pick up the new translations.
 */
using System;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class SpaceCompareWidgetViewModel : BaseViewModel
    {
        #region Properties

        public string PhotoString
        {
            get => _photoString;
            set => SetProperty(ref _photoString, value);
        }

        public string VideoString
        {
            get => _videoString;
            set => SetProperty(ref _videoString, value);
        }

        public string SongString
        {
            get => _songString;
            set => SetProperty(ref _songString, value);
        }

        #endregion Properties

        #region Members

        private readonly IAbLog _log;

        /// <summary>
        /// Last amount passed to SetFreedSpaceMB, kept for language changes; zero until the first
        /// call.
        /// </summary>
        private double _freedSpace;
        private string _photoString;
        private string _videoString;
        private string _songString;

        #endregion Members

        #region Constructor

        public SpaceCompareWidgetViewModel(IAbLog log)
        {
            _log = log;

            AbstractApplication.Language.LanguageChanged += Language_LanguageChanged;
        }

        #endregion Constructor

        #region Methods

        private void Language_LanguageChanged(LanguageMeta newLanguage)
        {
            SetFreedSpaceMB(_freedSpace);
        }

        public void SetFreedSpaceMB(double freedSpaceMB)
        {
            _freedSpace = freedSpaceMB;

            // 2000 / 400 is integer division and equals 5, so the divisors are 5, 130 and 4. For
            // example, 1300 MB gives 260 photos, 10 videos and 325 songs. Math.Round rounds exact
            // halves to the even number.
            var photoCount = Math.Round(_freedSpace / (2000 / 400), 0);
            var videoCount = Math.Round(_freedSpace / (130), 0);
            var songCount = Math.Round(_freedSpace / (4) , 0);

            // Each translation is used as a format string, with the rounded count as its argument.
            PhotoString = string.Format(AbstractApplication.Language.GetTranslation("WashAndGo.Statistics.Photos"), photoCount);
            VideoString = string.Format(AbstractApplication.Language.GetTranslation("WashAndGo.Statistics.Video"), videoCount);
            SongString = string.Format(AbstractApplication.Language.GetTranslation("WashAndGo.Statistics.Songs"), songCount);
        }

        #endregion Methods
    }
}
