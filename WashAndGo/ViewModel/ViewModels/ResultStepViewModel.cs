/*
 * Backs the result screen shown after a cleaning. It shares the application's statistics view
 * model and keeps the path of the latest report, which enables the open-report command while that
 * file exists. Both navigation commands reset the cleaning flow before switching views.
 */
using System.IO;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Helper;

namespace WashAndGo.ViewModel.ViewModels;

public class ResultStepViewModel : BaseViewModel
{
	private readonly IAbLog _log;
	private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;
	private string _latestReportPath;

	public StatisticsViewModel StatisticsViewModel { get; }

	public ICommand CleanAgainCommand { get; private set; }

	public ICommand GoToAutomationCommand { get; }

	public ICommand OpenReportCommand { get; }

	public ResultStepViewModel(IAbLog log, WashAndGoBaseViewModel washAndGoBaseViewModel)
	{
		_log = log;
		_washAndGoBaseViewModel = washAndGoBaseViewModel;
		if (!DebugHelper.IsDesignTime())
		{
			// Shares the one statistics instance owned by the base view model instead of creating
			// its own.
			StatisticsViewModel = _washAndGoBaseViewModel.StatisticsViewModel;
			CleanAgainCommand = new RelayCommand(CleanAgain);
			GoToAutomationCommand = new RelayCommand(GoToAutomation);
			OpenReportCommand = new RelayCommand(OpenReport, CanOpenReport);
		}
	}

	public void ResetView()
	{
		// Clears the path so the open-report command is disabled until a new report is recorded.
		_latestReportPath = null;
	}

	public void UpdateLatestReportPath(string path)
	{
		_latestReportPath = path;
	}

	private void GoToAutomation(object obj)
	{
		// The cleaning flow is reset first so the cleaning view starts from the beginning the next
		// time it is shown.
		_washAndGoBaseViewModel.CleaningViewModel.ResetView();
		_washAndGoBaseViewModel.MainWindowViewModel.ShowViewCommand.Execute(_washAndGoBaseViewModel.MainWindowViewModel.AutomationView);
	}

	private void CleanAgain(object obj)
	{
		_washAndGoBaseViewModel.CleaningViewModel.ResetView();
		_washAndGoBaseViewModel.MainWindowViewModel.ShowViewCommand.Execute(_washAndGoBaseViewModel.MainWindowViewModel.CleaningView);
	}

	private bool CanOpenReport(object obj)
	{
		// Blank paths are rejected before the disk is checked, and a report deleted in the
		// meantime disables the command.
		if (!string.IsNullOrWhiteSpace(_latestReportPath))
		{
			return File.Exists(_latestReportPath);
		}
		return false;
	}

	private void OpenReport(object obj)
	{
		ReportHelper.OpenReportFile(_log, _latestReportPath);
	}
}
