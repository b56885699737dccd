/*
 * Backs the starting screen of the cleaning wizard. It tracks whether the worker service is ready,
 * and it enables the start command and raises IsReady only while that holds. Starting a scan hands
 * control to the shared CleaningViewModel.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Services;

namespace WashAndGo.ViewModel.ViewModels;

public class IntroductionStepViewModel : BaseViewModel
{
	private readonly IAbLog _log;

	private readonly CleaningViewModel _cleaningViewModel;

	private readonly WorkerService _workerService;

	public bool IsReady => _workerService.IsWashAndGoReady;

	public ICommand StartScanCommand { get; }

	public IntroductionStepViewModel(IAbLog log, CleaningViewModel cleaningViewModel, WorkerService workerService)
	{
		_log = log;
		_cleaningViewModel = cleaningViewModel;
		_workerService = workerService;
		// In the designer there is no event subscription and StartScanCommand stays null.
		if (!DebugHelper.IsDesignTime())
		{
			_workerService.WashAndGoReadyChanged += WorkerService_WashAndGoReadyChanged;
			StartScanCommand = new RelayCommand(StartScan, CanStartScan);
		}
	}

	private void WorkerService_WashAndGoReadyChanged(object sender, WashAndGoReadyEventArgs e)
	{
		// The event data is not read; the handler only tells bindings to re-read IsReady from the
		// service.
		InvokePropertyChanged("IsReady");
	}

	private bool CanStartScan(object obj)
	{
		// Reads the service directly rather than the cached binding, so the command follows the
		// current state.
		return _workerService.IsWashAndGoReady;
	}

	private void StartScan(object obj)
	{
		_cleaningViewModel.StartScan();
	}
}
