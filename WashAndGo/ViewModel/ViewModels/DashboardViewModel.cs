/*
 * Drives the dashboard, which shows the Windows profile name and image, the date of the last
 * cleaning and how many days ago it was, and a pie chart of the last cleaning result by file
 * category. The cleaning data comes from App.Settings. The constructor fills all of these once and
 * subscribes to the static CleaningViewModel.CleaningDone event. Each finished cleaning that has a
 * result is written back to the settings and then read again by UpdateLastCleaningResult and
 * UpdateLastCleaning. The start-scan command switches to the cleaning view and forwards to the
 * cleaning view model's own command, and it reuses that command's CanExecute.
 */
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLanguage;
using AbLanguage.Wpf;
using AbLog.Commons.Interfaces;
using LiveCharts;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AbGui.Controls.Dialogs.AbMessageBox;
using WashAndGo.Api.Helper;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Helper;
using WashAndGo.Model.Settings;
using WashAndGo.Services;
using WashAndGo.View.Dialogs;
using WashAndGo.ViewModel.Dtos;

namespace WashAndGo.ViewModel.ViewModels
{
	public class DashboardViewModel : BaseViewModel
	{
		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;

        private readonly IAbLog _log;

		private WindowsProfileService _windowsProfileService;

		private bool _lastCleaningKnown;
		public bool LastCleaningKnown
		{
			get { return _lastCleaningKnown; }
			set { SetProperty(ref _lastCleaningKnown, value, () => LastCleaningKnown); }
		}

		private DateTime _lastCleaningDate;
		public DateTime LastCleaningDate
		{
			get { return _lastCleaningDate; }
			set { SetProperty(ref _lastCleaningDate, value, () => LastCleaningDate); }
		}

		/// <summary>
		/// Stays at 31 until UpdateLastCleaning finds a recorded cleaning date, because nothing
		/// else in this class sets it.
		/// </summary>
		private int _daysSinceLastCleaning = 31;
		public int DaysSinceLastCleaning
		{
			get { return _daysSinceLastCleaning; }
			set { SetProperty(ref _daysSinceLastCleaning, value, () => DaysSinceLastCleaning); }
		}

		private CleaningResultValueObject _lastCleaningResult;
		public CleaningResultValueObject LastCleaningResult
		{
			get { return _lastCleaningResult; }
			set { SetProperty(ref _lastCleaningResult, value, () => LastCleaningResult); }
		}

		private SeriesCollection _lastCleaningPieChartSeries;
		public SeriesCollection LastCleaningPieChartSeries
		{
			get { return _lastCleaningPieChartSeries; }
			set { SetProperty(ref _lastCleaningPieChartSeries, value, () => LastCleaningPieChartSeries); }
		}
		
		private string _userProfileName;
		public string UserProfileName
		{
			get { return _userProfileName; }
			set { SetProperty(ref _userProfileName, value); }
		}

		private BitmapImage _userProfileImage;
		public BitmapImage UserProfileImage
		{
			get { return _userProfileImage; }
			set { SetProperty(ref _userProfileImage, value); }
		}

		/// <summary>
		/// Set by the backup toggle dialog, which asks once whether a cleaning should go without backup.
		/// </summary>
		public bool DontShowToggleBackupDialogAgain { get; set; }

		public ICommand StartScanCommand { get; set; }

		public ICommand ShowUserProfileDialogCommand { get; set; }
		
		public ICommand ShowLastCleaningReportCommand { get; set; }

		public DashboardViewModel(WashAndGoBaseViewModel washAndGoBaseViewModel, IAbLog log)
		{
			_washAndGoBaseViewModel = washAndGoBaseViewModel;

            _log = log;

            // At design time the constructor stops here, so the commands stay null and neither the
            // profile nor the settings are read.
            if (DebugHelper.IsDesignTime())
            {
                return;
            }

            InitCommands();
            _windowsProfileService = new WindowsProfileService(log);
            UserProfileName = _windowsProfileService.GetProfileName();
            UserProfileImage = _windowsProfileService.GetProfileImage();
            UpdateLastCleaning();
            UpdateLastCleaningResult();

			// CleaningDone is static, so the handler is attached through the type and not through
			// _washAndGoBaseViewModel.CleaningViewModel.
			CleaningViewModel.CleaningDone += OnCleaningDone;
		}

		public void RefreshReportLink()
		{
			// Raises PropertyChanged for the command property so views bound to it read it again,
			// while the command object itself stays the same.
			InvokePropertyChanged("ShowLastCleaningReportCommand");   // don't use C# nameof() here
		}

        private void OnCleaningDone(object sender, EventArgs e)
        {
			// Only a cleaning that produced a result changes anything, so otherwise the dashboard
			// keeps showing the previous cleaning.
			if (_washAndGoBaseViewModel.CleaningResultViewModel.CleaningResult != null)
			{
				// The settings are written first because both Update methods read from
				// App.Settings and not from the cleaning result directly.
				App.Settings.LastCleaningResult = _washAndGoBaseViewModel.CleaningResultViewModel.CleaningResult;
				App.Settings.LastCleaning = DateTime.Now;
				App.Settings.Save();

				UpdateLastCleaningResult();
				UpdateLastCleaning();
			}
        }

        private void UpdateLastCleaning()
		{
			DateTime lastCleaning = App.Settings.LastCleaning;
			DateTime dateTimeBackoff = WashAndGoSettings.NeverCleaned;
			// Only dates later than WashAndGoSettings.NeverCleaned count as a real cleaning, and
			// otherwise the properties keep their values (false and 31 on first load). For
			// example, a cleaning 10 days and 5 hours ago gives 10, since TimeSpan.Days drops the
			// partial day.
			if (  DateTime.Compare(lastCleaning, dateTimeBackoff) > 0)
			{
				LastCleaningKnown = true;
				LastCleaningDate = lastCleaning;
				DaysSinceLastCleaning = (DateTime.Now - lastCleaning).Days;
			}
		}

        private void UpdateLastCleaningResult()
        {
			LastCleaningResult = App.Settings.LastCleaningResult;
			PreparePieChartData();
		}

        private void PreparePieChartData()
        {
            // With no stored result the existing series is left as it is, which is null at start.
            if (LastCleaningResult == null)
            {
                return;
            }

			// PieSeries are WPF objects, so the collection is built on the application's
			// dispatcher thread, and Invoke blocks the caller until that finishes.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
                // A new collection replaces the previous chart instead of adding slices to it.
                LastCleaningPieChartSeries = new SeriesCollection();

				var fileCats = LastCleaningResult.fileCats;  // convenience
				// Makes one slice per file category, using the category's value as its size and
				// taking the brush and translated title from FileCategoryHelper.
				foreach (var cat in fileCats)
				{
					var pieSeries = new LiveCharts.Wpf.PieSeries
					{
						Values = new ChartValues<double> { cat.Value },
						Fill = FileCategoryHelper.GetFileCategoryBrush(cat.Key),
						Title = FileCategoryHelper.GetFileCategoryTranslation(cat.Key),
						StrokeThickness = 0,
					};

					LastCleaningPieChartSeries.Add(pieSeries);
				}
			}));
		}

		private void InitCommands()
		{
			StartScanCommand = new RelayCommand(StartScan, CanStartScan);
			ShowLastCleaningReportCommand = new RelayCommand(ShowLastCleaningReport, CanShowLastCleaningReport);
			ShowUserProfileDialogCommand = new RelayCommand(ShowUserProfileDialog);
		}

		public void UpdateUserProfileName(string userName)
		{
			UserProfileName = userName;
		}

		public void UpdateUserProfileImage(BitmapImage userImage)
		{
			UserProfileImage = userImage;
		}

		private void ShowUserProfileDialog(object obj)
		{
			AbMessageBox.ShowInternal(new UserProfileDialog { DataContext = new UserProfileDialogViewModel(_log, _windowsProfileService, this) });
		}

        private bool CanStartScan(object obj)
        {
			return _washAndGoBaseViewModel.CleaningViewModel.StartScanCommand.CanExecute(obj);
        }

        private void StartScan(object obj)
        {
			// Switches the main window to the cleaning view first and then starts the scan through
			// the cleaning view model's command, passing null instead of obj.
			_washAndGoBaseViewModel.MainWindowViewModel.SelectedView = _washAndGoBaseViewModel.MainWindowViewModel.CleaningView;
			_washAndGoBaseViewModel.CleaningViewModel.StartScanCommand.Execute(null);
		}

        /// <summary>
        /// True only when a last cleaning is known, its result has a report path, and that file
        /// exists on disk at the moment the command is queried.
        /// </summary>
        private bool CanShowLastCleaningReport(object obj)
        {
			if (LastCleaningKnown)
			{
				if (LastCleaningResult?.ReportFile != null)
				{ 
					return System.IO.File.Exists(LastCleaningResult.ReportFile);
				}
			}

			return false;
        }

        private void ShowLastCleaningReport(object obj)
        {
			ReportHelper.OpenReportFile(_log, LastCleaningResult.ReportFile);
        }
	}
}
