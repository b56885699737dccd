/*
 * Backs the scanning screen. It receives scan status and finish events, formats the counts of
 * registry and file traces for display, and shows the total size from the Radical mode result.
 * Cancel and next-step actions change the shared CleaningViewModel status or call into it.
 * ResetView must run before a new scan to clear the previous numbers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Commons.Services;

namespace WashAndGo.ViewModel.ViewModels;

public class ScanningStepViewModel : BaseViewModel
{
	private readonly IAbLog _log;

	private readonly CleaningViewModel _cleaningViewModel;

	/// <summary>
	/// The bar starts indeterminate, and ResetView switches it to a determinate bar starting at 0.
	/// </summary>
	private bool _indeterminateProgress = true;

	private int _progressValue;

	private string _currentlyWorkedOnApplication;

	private string _fileTraces;

	private string _registryTraces;

	private double _traceSize;

	public bool IndeterminateProgress
	{
		get
		{
			return _indeterminateProgress;
		}
		set
		{
			SetProperty(ref _indeterminateProgress, value, "IndeterminateProgress");
		}
	}

	public int ProgressValue
	{
		get
		{
			return _progressValue;
		}
		set
		{
			if (SetProperty(ref _progressValue, value, "ProgressValue") && value % 5 == 0)
			{
				// The label depends on the shared status: "Scan" during Scanning, otherwise
				// "Cleaning"; as in the cleaning step, only changed multiples of 5 are logged.
				_log?.Info($"{((_cleaningViewModel.Status == WashAndGo.Model.Enums.CleaningProgressStep.Scanning) ? "Scan" : "Cleaning")} progress: {value}%");
			}
		}
	}

	public string CurrentlyWorkedOnApplication
	{
		get
		{
			return _currentlyWorkedOnApplication;
		}
		set
		{
			SetProperty(ref _currentlyWorkedOnApplication, value, "CurrentlyWorkedOnApplication");
		}
	}

	public string FileTraces
	{
		get
		{
			return _fileTraces;
		}
		set
		{
			SetProperty(ref _fileTraces, value, "FileTraces");
		}
	}

	public string RegistryTraces
	{
		get
		{
			return _registryTraces;
		}
		set
		{
			SetProperty(ref _registryTraces, value, "RegistryTraces");
		}
	}

	public double TraceSize
	{
		get
		{
			return _traceSize;
		}
		set
		{
			SetProperty(ref _traceSize, value, "TraceSize");
			InvokePropertyChanged("TraceSizeString");
		}
	}

	public string TraceSizeString => DataSizeStringHelper.GetStringForDataSize(_traceSize, DataSize.MB);

	public ICommand CancelScanCommand { get; }

	public ICommand ShowOptionsCommand { get; }

	public ScanningStepViewModel(IAbLog log, CleaningViewModel cleaningViewModel)
	{
		_log = log;
		_cleaningViewModel = cleaningViewModel;
		if (!DebugHelper.IsDesignTime())
		{
			CancelScanCommand = new RelayCommand(CancelScan, CanCancelScan);
			ShowOptionsCommand = new RelayCommand(ShowOptions);
		}
	}

	public void ResetView()
	{
		IndeterminateProgress = false;
		ProgressValue = 0;
		CurrentlyWorkedOnApplication = null;
		// The trace counts become empty strings rather than null, so the text bindings show
		// nothing.
		RegistryTraces = string.Empty;
		FileTraces = string.Empty;
		TraceSize = 0.0;
	}

	public void OnScanCancelled(object sender, EventArgs e)
	{
		// Only logs; the numbers on screen are updated later by OnScanFinished.
		_log?.Info("Cleaning cancelled while scanning. Waiting for OnScanFinished()");
	}

	public void OnScanStatusChanged(object sender, ScanStatusChangedEventArgs e)
	{
		// The sender must be a Search, or this cast throws an InvalidCastException.
		Search search = (Search)sender;
		CurrentlyWorkedOnApplication = e.CurrentlyScannedTarget;
		// N0 adds digit grouping and drops decimals for the current culture, so in English 12345
		// is shown as 12,345.
		RegistryTraces = search.GetNumberOfRegistryKeysToBeDeletedOrChanged().ToString("N0", CultureInfo.CurrentCulture);
		FileTraces = search.NumberOfFilesAndDirsToBeDeletedOrChanged.ToString("N0", CultureInfo.CurrentCulture);
	}

	public void OnScanFinished(object sender, ScanFinishedEventArgs e)
	{
		// The size shown is taken from the Radical mode result only; CalculateTotalSize must run
		// before TotalSizeinMB is read.
		var cleaningModeResult = e.CleaningModeResults.FirstOrDefault(x => x.CleaningMode == Api.Model.Enums.CleaningMode.Radical);
		if (cleaningModeResult != null)
		{
			cleaningModeResult.CalculateTotalSize();
			TraceSize = cleaningModeResult.TotalSizeinMB;
			return;
		}
		// With no Radical result, the size falls back to 0 instead of keeping a value from a
		// previous scan.
		TraceSize = 0.0;
	}

	private bool CanCancelScan(object obj)
	{
		// Disabled once the status is ScanCancelled, so the scan is cancelled only once.
		return _cleaningViewModel.Status != WashAndGo.Model.Enums.CleaningProgressStep.ScanCancelled;
	}

	private void CancelScan(object obj)
	{
		_cleaningViewModel.CancelScan();
	}

	private void ShowOptions(object obj)
	{
		// Setting the shared status moves the wizard to the options step.
		_cleaningViewModel.Status = WashAndGo.Model.Enums.CleaningProgressStep.OptionsStep;
	}
}
