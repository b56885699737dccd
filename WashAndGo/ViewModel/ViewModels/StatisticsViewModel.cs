/*
 * Backs the statistics view, offering one selectable mode per StatisticMode value. A change of the
 * selected mode, or a ResultsChanged event from CleaningResultService, reloads the data for that
 * mode: freed space, per-category results and stacked bar chart items, taken from the last or the
 * all-time cleaning result. The constructor must subscribe, create SpaceCompareWidgetViewModel,
 * build the commands and fill the mode list before it selects the first mode, because that
 * selection starts a load that uses them. The category collections are rebuilt on the supplied
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Interfaces;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels
{
    public class StatisticsViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
        private readonly CleaningResultService _cleaningResultService;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// The list is created here so that InitStatisticModeViewModels can add to it directly
        /// during construction.
        /// </summary>
        private List<StatisticModeViewModel> _statisticModeViewModels = new List<StatisticModeViewModel>();
        private bool _noCleaningResultsAvailable;
        private double _freedSpace;
        private StatisticModeViewModel _selectedStatisticModeViewModel;

        public List<StatisticModeViewModel> StatisticModeViewModels
        {
            get => _statisticModeViewModels;
            set => SetProperty(ref _statisticModeViewModels, value);
        }

        /// <summary>
        /// This plain List is replaced as a whole in LoadValues and announced by hand, because a
        /// List raises no change events of its own.
        /// </summary>
        public List<IStackedBarChartItem> StackedBarChartValues { get; private set; } = new List<IStackedBarChartItem>();
        public ObservableCollection<CleaningCategoryResultViewModel> CleaningCategoryResultViewModels { get; private set; } = new ObservableCollection<CleaningCategoryResultViewModel>();

        public StatisticModeViewModel SelectedStatisticModeViewModel
        {
            get => _selectedStatisticModeViewModel;
            set
            {
                // Reloading depends on SetProperty's return value; CleaningResultServiceChanged
                // calls LoadValuesForMode directly because new results arrive without any change
                // of mode.
                if (SetProperty(ref _selectedStatisticModeViewModel, value))
                {
                    LoadValuesForMode(_selectedStatisticModeViewModel);
                }
            }
        }

        /// <summary>
        /// This property is write-only. The value is read back through FreedSpaceString and passed
        /// on to the compare widget in MB.
        /// </summary>
        public double FreedSpace
        {
            set
            {
                SetProperty(ref _freedSpace, value);
                // FreedSpaceString is computed from _freedSpace, so it needs its own change
                // notification.
                InvokePropertyChanged(nameof(FreedSpaceString));
                SpaceCompareWidgetViewModel.SetFreedSpaceMB(_freedSpace);
            }
        }

        public bool NoCleaningResultsAvailable
        {
            get => _noCleaningResultsAvailable;
            set => SetProperty(ref _noCleaningResultsAvailable, value);
        }

        public DateTime LastCleaningDate => _cleaningResultService.LastCleaning;

        /// <summary>
        /// The number format keeps at most two decimals, so 12.345 is shown as 12.35 and 3.0 as 3.
        /// </summary>
        public string FreedSpaceString => DataSizeStringHelper.GetStringForDataSize(_freedSpace, DataSize.MB, "{0:0.##}", null);

        public SpaceCompareWidgetViewModel SpaceCompareWidgetViewModel { get; }

        public ICommand CloseCommand { get; private set; }
        public ICommand MouseEnterBarChartItemCommand { get; private set; }
        public ICommand ResetStatisticsCommand { get; private set; }
        public ICommand ShowViewCommand { get; private set; }

        public StatisticsViewModel(IAbLog log, WashAndGoBaseViewModel washAndGoBaseViewModel, CleaningResultService cleaningResultService, Dispatcher dispatcher)
        {
            _log = log;
            _washAndGoBaseViewModel = washAndGoBaseViewModel;
            _cleaningResultService = cleaningResultService;
            _dispatcher = dispatcher;

            _cleaningResultService.ResultsChanged += CleaningResultServiceChanged;
            SpaceCompareWidgetViewModel = new SpaceCompareWidgetViewModel(_log);

            InitCommands();
            InitStatisticModeViewModels();

            // This selection runs the first load through the setter. ElementAt(0) requires that
            // StatisticMode has at least one value.
            SelectedStatisticModeViewModel = StatisticModeViewModels.ElementAt(0);
        }

        public void UpdateLatestCleaning(CleaningResultValueObject cleaningResultValueObject)
        {
            _cleaningResultService.StoreLastCleaningValues(cleaningResultValueObject);

            // If Last is already selected, SetProperty may report no change and skip the reload.
            // The new values then reach the view only through ResultsChanged.
            SelectedStatisticModeViewModel = StatisticModeViewModels.FirstOrDefault(x => x.Mode == StatisticMode.Last) ?? StatisticModeViewModels.ElementAt(0);
        }

        private void CleaningResultServiceChanged(object sender, EventArgs e)
        {
            // LastCleaningDate only passes the service's value through, so it is announced again
            // whenever the results change.
            InvokePropertyChanged(nameof(LastCleaningDate));
            LoadValuesForMode(SelectedStatisticModeViewModel);
        }

        private void InitStatisticModeViewModels()
        {
            // There is one entry per enum value, in declared order, so entry 0 is the first
            // declared StatisticMode.
            foreach (StatisticMode statisticMode in Enum.GetValues(typeof(StatisticMode)).Cast<StatisticMode>())
            {
                StatisticModeViewModels.Add(new StatisticModeViewModel(statisticMode));
            }
        }

        private void InitCommands()
        {
            CloseCommand = new RelayCommand(CloseStatisticsView);
            MouseEnterBarChartItemCommand = new RelayCommand(MouseEnterBarChartItem);
            ResetStatisticsCommand = new RelayCommand(ResetStatistics);

            // This reuses the main window's command instead of creating a separate one.
            ShowViewCommand = _washAndGoBaseViewModel.MainWindowViewModel.ShowViewCommand;
        }

        private void CloseStatisticsView(object obj)
        {
            _washAndGoBaseViewModel.MainWindowViewModel.IsStatisticsShown = false;
            _washAndGoBaseViewModel.MainWindowViewModel.ShowStatisticsButton = true;
        }

        /// <summary>
        /// A parameter that is not a CleaningCategoryResultViewModel is ignored by the as-cast.
        /// </summary>
        private void MouseEnterBarChartItem(object obj)
        {
            (obj as CleaningCategoryResultViewModel)?.Reveal();
        }

        private void ResetStatistics(object obj)
        {
            _cleaningResultService.ResetCleaningValues();
            // After the stored values are reset, the view navigates to the dashboard.
            ShowViewCommand.Execute(_washAndGoBaseViewModel.MainWindowViewModel.DashboardView);
        }

        private void LoadValuesForMode(StatisticModeViewModel statisticModeViewModel)
        {
            // The empty state is shown only when both results are null. The previous chart and
            // list contents are left as they are.
            if (_cleaningResultService.AllTimeCleaningResult == null && _cleaningResultService.LastCleaningResult == null)
            {
                NoCleaningResultsAvailable = true;
                return;
            }

            NoCleaningResultsAvailable = false;
            if (statisticModeViewModel.Mode == StatisticMode.Last)
            {
                LoadValues(_cleaningResultService.LastCleaningResult);
            }
            else if (statisticModeViewModel.Mode == StatisticMode.AllTime)
            {
                // AllTime falls back to the last result when there is no all-time total. Last has
                // no fallback, so LoadValues may receive null, log it and return.
                LoadValues(_cleaningResultService.AllTimeCleaningResult ?? _cleaningResultService.LastCleaningResult);
            }
            else
            {
                // This branch catches any StatisticMode value other than Last and AllTime.
                _log.Warn($"Selected unknown StatisticMode value: {statisticModeViewModel.Mode}");
            }
        }

        private void LoadValues(CleaningResultValueObject cleaningResultValueObject)
        {
            if (cleaningResultValueObject == null)
            {
                _log?.Info("No statistic values found");
                return;
            }

            // FreedSpace is set on the calling thread, before the dispatcher work runs.
            FreedSpace = cleaningResultValueObject.SizeInMB;

            // Invoke runs synchronously on the dispatcher's thread, so a ResultsChanged event
            // raised elsewhere can still update the collections bound to the UI.
            _dispatcher.Invoke(() =>
            {
                StackedBarChartValues.Clear();

                CleaningCategoryResultViewModels.Clear();

                foreach (CleaningCategoryResult cleaningCategoryResult in cleaningResultValueObject.CategoryResults)
                {
                    // The None category is skipped. Each other category is copied into a new
                    // CleaningCategoryResult instead of being shared with the source object.
                    if (cleaningCategoryResult.CleaningCategory != CleaningCategory.None)
                    {
                        var cleaningCategoryResultDisplayModel = new CleaningCategoryResultViewModel(
                            new CleaningCategoryResult(
                                cleaningCategoryResult.CleaningCategory,
                                cleaningCategoryResult.SizeInMB,
                                cleaningCategoryResult.ItemsDeleted),
                            true);

                        CleaningCategoryResultViewModels.Add(cleaningCategoryResultDisplayModel);
                    }
                }

                // The chart items are rebuilt from the filtered view models, so the chart and the
                // list show the same categories in the same order.
                StackedBarChartValues = CleaningCategoryResultViewModels.Cast<IStackedBarChartItem>().ToList();
                InvokePropertyChanged(nameof(StackedBarChartValues));
            });
        }
    }
}
