/*
 * Turns a cleaning result into per-category bar widths and size values for a results view, and
 * offers a command that opens the result's report file. Assigning CleaningResult or EntireWidth
 * reruns SetColumnWidth, which fills all seven width and size properties from the result's
 * fileCats dictionary, or zeroes them when the result is null. Each width is a category's share of
 * the result's total Size, scaled to EntireWidth. UpdateCleaningResult and Reset are the public
 * ways to replace the result.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Helper;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using System.IO;

namespace WashAndGo.ViewModel.ViewModels
    {
        public class CleaningResultViewModel:BaseViewModel
        {
            private readonly IAbLog _log;
            private double _widthCache;
            private double _widthDownloads;
            private double _widthLogs;
            private double _widthOther;
            private double _widthRecycle;
            private double _widthTemp;
            private double _widthWinUpdates;
            /// <summary>
            /// Starting width that the bars are scaled to; it is used until a view assigns
            /// EntireWidth.
            /// </summary>
            private double _entireWidth = 845;
            private CleaningResultValueObject _cleaningResult;

            public CleaningResultViewModel(IAbLog log)
            {
                 
                _log = log;
                ShowReportCommand = new RelayCommand(ShowReport, CanShowReport);
            }

            /// <summary>
            /// Checked each time the command's availability is requeried, so the report button
            /// becomes unavailable if there is no result, no report path, or the file no longer
            /// exists on disk.
            /// </summary>
            private bool CanShowReport(object obj)
            {
                 return ( CleaningResult?.ReportFile != null 
                    && File.Exists(CleaningResult.ReportFile)
                    );
            }

            /// <summary>
            /// Runs only when CanShowReport passed, so CleaningResult and its ReportFile are
            /// non-null at that point.
            /// </summary>
            private void ShowReport(object obj)
            {
                 ReportHelper.OpenReportFile(_log, CleaningResult.ReportFile);
            }
            
            public double EntireWidth
            {
                get => _entireWidth;
                // SetColumnWidth must run after the value is stored, because GetCatResultWidth
                // reads EntireWidth; this lets the bars rescale when the view's available width
                // changes.
                set
                {
                    SetProperty(ref _entireWidth, value);
                    SetColumnWidth();
                }
            }

            public double WidthTemp
            {
                get => _widthTemp;
                private set => SetProperty(ref _widthTemp, value);
            }

            public double WidthDownloads
            {
                get => _widthDownloads;
                private set => SetProperty(ref _widthDownloads, value);
            }

            public double WidthRecycle
            {
                get => _widthRecycle;
                private set => SetProperty(ref _widthRecycle, value);
            }

            public double WidthLogs
            {
                get => _widthLogs;
                private set => SetProperty(ref _widthLogs, value);
            }

            public double WidthCache
            {
                get => _widthCache;
                private set => SetProperty(ref _widthCache, value);
            }

            public double WidthOther
            {
                get => _widthOther;
                private set => SetProperty(ref _widthOther, value);
            }

            /// <summary>
            /// Unlike the other width properties this setter is public, but any value written here
            /// is replaced on the next SetColumnWidth.
            /// </summary>
            public double WidthWinUpdates
            {
                get => _widthWinUpdates;
                set => SetProperty(ref _widthWinUpdates, value);
            }

            private double _mbTemp;

            public double MbTemp
            {
                get => _mbTemp;
                private set => SetProperty(ref _mbTemp, value);
            }

            private double _mbDownloads;

            public double MbDownloads
            {
                get => _mbDownloads;
                private set => SetProperty(ref _mbDownloads,  value);
            }

            private double _mbRecycle;

            public double MbRecycle
            {
                get => _mbRecycle;
                private set => SetProperty(ref _mbRecycle,  value);
            }

            private double _mbLogs;

            public double MbLogs
            {
                get => _mbLogs;
                private set => SetProperty(ref _mbLogs,  value);
            }

            private double _mbCache;

            public double MbCache
            {
                get => _mbCache;
                private set => SetProperty(ref _mbCache,  value);
            }

            private double _mbOther;

            public double MbOther
            {
                get => _mbOther;
                private set => SetProperty(ref _mbOther,  value);
            }

            private double _mbWinUpdates;

            public double MbWinUpdates
            {
                get => _mbWinUpdates;
                set => SetProperty(ref _mbWinUpdates,  value);
            }

            public CleaningResultValueObject CleaningResult
            {
                get => _cleaningResult;
                // SetColumnWidth follows the store so that the widths and sizes are computed from
                // the new result, or cleared when it is null.
                private set
                {
                    SetProperty(ref _cleaningResult, value);
                    SetColumnWidth();
                }
                
            }

            public System.Windows.Input.ICommand ShowReportCommand { get; set; }

            /// <summary>
            /// After replacing the result, asks WPF's CommandManager to requery CanExecute so the
            /// report command's state reflects the new ReportFile. Dispatcher.Invoke runs that
            /// request on the application's UI thread and waits for it to finish.
            /// </summary>
            public void UpdateCleaningResult(CleaningResultValueObject cleaningResult)
            {
                
                CleaningResult = cleaningResult;
                System.Windows.Application.Current.Dispatcher.Invoke(() => System.Windows.Input.CommandManager.InvalidateRequerySuggested());
            }

            /// <summary>
            /// Clearing the result routes through the CleaningResult setter, which zeroes every
            /// width and size property.
            /// </summary>
            public void Reset()
            {
                CleaningResult = null;
            }

            /// <summary>
            /// The category mapping is fixed here: the Cache properties show the misc category and
            /// the Other properties show uncritical, while the rest match their names.
            /// </summary>
            private void SetColumnWidth()
            {
                if (CleaningResult != null)
                {
                    WidthTemp = GetCatResultWidth(Filecategories.temp);
                    MbTemp = GetCatMb(Filecategories.temp);

                    WidthDownloads = GetCatResultWidth(Filecategories.downloads);
                    MbDownloads = GetCatMb(Filecategories.downloads);
                   

                    WidthRecycle = GetCatResultWidth(Filecategories.recycle);
                    MbRecycle = GetCatMb(Filecategories.recycle);

                    WidthLogs = GetCatResultWidth(Filecategories.logfiles);
                    MbLogs = GetCatMb(Filecategories.logfiles);
                    
                    WidthCache = GetCatResultWidth(Filecategories.misc);
                    MbCache = GetCatMb(Filecategories.misc);
                    
                    WidthOther = GetCatResultWidth(Filecategories.uncritical);
                    MbOther = GetCatMb(Filecategories.uncritical);

                    WidthWinUpdates = GetCatResultWidth(Filecategories.winupdates);
                    MbWinUpdates = GetCatMb(Filecategories.winupdates);
                }
                else
                {
                    // Chained assignment sets each property to 0 through its setter, so the bars
                    // collapse when no result is present.
                    WidthTemp = WidthDownloads =  WidthRecycle =  WidthLogs  = WidthCache = WidthOther = WidthWinUpdates = 0;
                    MbTemp = MbDownloads = MbRecycle = MbLogs = MbCache = MbOther = MbWinUpdates = 0;

                }
            }

            /// <summary>
            /// Computes EntireWidth multiplied by the category's value divided by the result's
            /// total Size. A category missing from fileCats gives width 0. The caller must ensure
            /// CleaningResult is non-null.
            /// </summary>
            private double GetCatResultWidth(Filecategories cat)
            {
                var size = CleaningResult.fileCats.ContainsKey(cat) ? CleaningResult.fileCats[cat] : 0;
                return EntireWidth * (size / CleaningResult.Size);
            }

            /// <summary>
            /// Returns the category's value from fileCats unchanged, or 0 when the category has no
            /// entry.
            /// </summary>
            private double GetCatMb(Filecategories cat)
            {
                if (CleaningResult.fileCats.ContainsKey(cat))
                {
                    return CleaningResult.fileCats[cat];
                }
                return 0;
            }
        }
    }
