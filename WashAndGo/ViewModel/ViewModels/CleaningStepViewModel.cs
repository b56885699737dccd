/*
 * Drives the cleaning-progress screen. It exposes progress, the number of removed entries, the
 * freed space and the backup phase for binding. It forwards cancel and show-result actions to the
 * shared CleaningViewModel, which owns the overall status. ResetView zeroes the display before a
 * run, and UpdateCleaningResult fills in the final numbers.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Model;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Model.Enums;

namespace WashAndGo.ViewModel.ViewModels;

public class CleaningStepViewModel : BaseViewModel
{
	private readonly IAbLog _log;

	private readonly CleaningViewModel _cleaningViewModel;

	private bool _createBackup = true;

	private int _progressValue;

	private long _removedEntries;

	private double _freedSpace;

	private bool _showFinishedAnimation;

	private BackupSteps _backupStep;

	public bool CreateBackup
	{
		get
		{
			return _createBackup;
		}
		set
		{
			SetProperty(ref _createBackup, value, "CreateBackup");
		}
	}

	public BackupSteps BackupStep
	{
		get
		{
			return _backupStep;
		}
		set
		{
			SetProperty(ref _backupStep, value, "BackupStep");
		}
	}

	public bool ShowFinishedAnimation
	{
		get
		{
			return _showFinishedAnimation;
		}
		set
		{
			SetProperty(ref _showFinishedAnimation, value, "ShowFinishedAnimation");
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
			// Logs only on whole multiples of 5, and only when SetProperty reports true, so the
			// log gets at most about 21 lines per run; a jump from 33 to 37 logs nothing.
			if (SetProperty(ref _progressValue, value, "ProgressValue") && value % 5 == 0)
			{
				_log?.Info($"Cleaning progress: {value}%");
			}
		}
	}

	public long RemovedEntries
	{
		get
		{
			return _removedEntries;
		}
		set
		{
			SetProperty(ref _removedEntries, value, "RemovedEntries");
		}
	}

	public double FreedSpace
	{
		get
		{
			return _freedSpace;
		}
		set
		{
			SetProperty(ref _freedSpace, value, "FreedSpace");
			// FreedSpaceString is computed from _freedSpace, so it needs its own notification each
			// time the value is set.
			InvokePropertyChanged("FreedSpaceString");
		}
	}

	/// <summary>
	/// The value is treated as megabytes, and the helper chooses the displayed unit and text.
	/// </summary>
	public string FreedSpaceString => DataSizeStringHelper.GetStringForDataSize(_freedSpace, DataSize.MB);

	public ICommand CancelCleaningCommand { get; }

	public ICommand ShowResultScreenCommand { get; }

	public CleaningStepViewModel(IAbLog log, CleaningViewModel cleaningViewModel)
	{
		_log = log;
		_cleaningViewModel = cleaningViewModel;
		// In the designer both commands stay null, so bindings there have nothing to execute.
		if (!DebugHelper.IsDesignTime())
		{
			CancelCleaningCommand = new RelayCommand(CancelCleaning, CanCancelCleaning);
			ShowResultScreenCommand = new RelayCommand(ShowResultScreen);
		}
	}

	public void ResetView()
	{
		ProgressValue = 0;
		RemovedEntries = 0L;
		FreedSpace = 0.0;
		ShowFinishedAnimation = false;
		// A new run starts in the backup-creating phase, so an early cancel goes through the
		// backup-cancel path if CreateBackup is true.
		BackupStep = BackupSteps.BackupCreating;
	}

	public void UpdateCleaningResult(CleaningResultValueObject cleaningResult)
	{
		RemovedEntries = cleaningResult.Traces;
		FreedSpace = cleaningResult.SizeInMB;
		// Setting the animation flag after the numbers means the finished state appears with its
		// final values already in place.
		ShowFinishedAnimation = true;
	}

	private bool CanCancelCleaning(object obj)
	{
		// Disables the cancel button once the shared status is CleaningCancelled, so a second
		// request cannot be sent.
		return _cleaningViewModel.Status != CleaningProgressStep.CleaningCancelled;
	}

	private void CancelCleaning(object obj)
	{
		// While a backup is still being created, cancel stops the backup instead; in any other
		// phase, or with backups off, it cancels the cleaning itself.
		if (CreateBackup && BackupStep == BackupSteps.BackupCreating)
		{
			_cleaningViewModel?.CancelBackupCommand.Execute(null);
		}
		else
		{
			_cleaningViewModel?.CancelCleaningCommand.Execute(null);
		}
	}

	private void ShowResultScreen (object obj)
	{
		// Changing the shared status is what moves the wizard on to the result step.
		_cleaningViewModel.Status = CleaningProgressStep.ResultStep;
	}
}
