/*
 * Holds one file offered for deletion, its group number, a background brush and a delete flag. The
 * brush and the flag are set through the base class's SetProperty helper, unlike the plain file
 * and group properties.
 */
using AbCommons.ViewModels;
using System;
using System.IO;
using System.Windows.Media;
using WashFusion.ViewModel.Converter;

namespace WashFusion.Model
{
    public class DeletionCandidate : BaseViewModel
    {

        #region Public Properties

        public FileInfo CandidateFile { get; set; }
        /// <summary>
        /// Candidates with equal Group values get the same shade from CandidateColorConverter.
        /// </summary>
        public UInt64 Group { get; set; }

        private SolidColorBrush _bgColor;
        public SolidColorBrush BgColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                SetProperty(ref _bgColor, value);
            }
        }

        private bool _delete;
        public bool Delete
        {
            get
            {
                return _delete;
            }
            set
            {
                SetProperty(ref _delete, value);
            }
        }
    }
    #endregion

}
