/*
 * Drives the options screen shown after a scan, with one result view model per cleaning mode. The
 * selected mode sets the trash size and the badge. SetCleaningCategories builds the items on the
 * dispatcher and selects Express by default. Each category check change sums the selected sizes
 * again. StartCleanup hands the modes, the chosen mode and the backup choice to the shared
 * CleaningViewModel, or opens the free-version screen when the badge applies. ResetView clears
 * everything on the dispatcher before the next scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Commons.Interfaces;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Services;
using WashAndGo.View.Dialogs;

namespace WashAndGo.ViewModel.ViewModels;

public class OptionsStepViewModel : BaseViewModel
{
	private readonly IAbLog _log;

	private readonly CleaningViewModel _cleaningViewModel;

	private readonly WashAndGoBaseViewModel _washAndGoBaseViewModel;

	private readonly Dispatcher _dispatcher;

	private bool _downloadCategorySelected;

	/// <summary>
	/// Null means the user has made no choice for this run, and the value comes from the app
	/// settings instead.
	/// </summary>
	private bool? _backupActiveForCurrentCleaning;

	private double _selectedTrashSize;

	private CleaningModeResultViewModel _selectedCleaningModeResult;

	public bool BackupActiveForCurrentCleaning
	{
		get
		{
			if (!_backupActiveForCurrentCleaning.HasValue)
			{
				return App.Settings.BackupActive;
			}
			return _backupActiveForCurrentCleaning.GetValueOrDefault();
		}
		set
		{
			// The toggle command runs only when the value changes and the new value is true;
			// turning backup off never triggers it.
			if (SetProperty(ref _backupActiveForCurrentCleaning, value, "BackupActiveForCurrentCleaning") && value)
			{
				CreateBackupToggleCommand.Execute(this);
			}
		}
	}

	/// <summary>
	/// Setter only: the size is shown through SelectedTrashSizeString, which is raised here.
	/// </summary>
	public double SelectedTrashSize
	{
		set
		{
			_selectedTrashSize = value;
			InvokePropertyChanged("SelectedTrashSizeString");
		}
	}

	public CleaningModeResultViewModel SelectedCleaningModeResult
	{
		get
		{
			return _selectedCleaningModeResult;
		}
		set
		{
			SetProperty(ref _selectedCleaningModeResult, value, "SelectedCleaningModeResult");
			// The first time the free-version badge applies, the Download category is ticked
			// automatically. The flag is never cleared, not even by ResetView, so this happens at
			// most once per instance.
			if (ShowBadge && !_downloadCategorySelected)
			{
				_downloadCategorySelected = true;
				CleaningCategoryResultViewModel cleaningCategoryResultViewModel = _selectedCleaningModeResult.CleaningCategoryResultViewModels.FirstOrDefault(x => x.CleaningCategory == CleaningCategory.Download);
				if (cleaningCategoryResultViewModel != null)
				{
					cleaningCategoryResultViewModel.IsSelected = true;
				}
			}
			// The trash size and badge depend on the new selection, so both are refreshed even
			// when the value is set to null.
			UpdateTrashSize();
			InvokePropertyChanged("ShowBadge");
		}
	}

	public ObservableCollection<CleaningModeResultViewModel> CleaningModeResultViewModels { get; private set; } = new ObservableCollection<CleaningModeResultViewModel>();

	public bool ShowBadge
	{
		get
		{
			// The badge is shown only when Radical is selected in the free version.
			if (_selectedCleaningModeResult != null
				&& _selectedCleaningModeResult.CleaningMode == CleaningMode.Radical)
			{
				return _washAndGoBaseViewModel.MainWindowViewModel.IsFreeVersion;
			}
			return false;
		}
	}

	public string SelectedTrashSizeString => DataSizeStringHelper.GetStringForDataSize(_selectedTrashSize, DataSize.MB);

	public ICommand CancelOptionsCommand { get; }

	public ICommand ResetCategoriesCommand { get; }

	public ICommand StartCleanupCommand { get; }

	public ICommand CreateBackupToggleCommand { get; }

	public OptionsStepViewModel(IAbLog log, CleaningViewModel cleaningViewModel, Dispatcher dispatcher, WashAndGoBaseViewModel washAndGoBaseViewModel)
	{
		_log = log;
		_cleaningViewModel = cleaningViewModel;
		_washAndGoBaseViewModel = washAndGoBaseViewModel;
		_dispatcher = dispatcher;
		if (DebugHelper.IsDesignTime())
		{
			return;
		}
		CancelOptionsCommand = new RelayCommand(CancelOptions);
		ResetCategoriesCommand = new RelayCommand(ResetCategories, CanResetCategories);
		StartCleanupCommand = new RelayCommand(StartCleanup, CanStartCleanup);
		CreateBackupToggleCommand = new RelayCommand(CreateBackupToggle);
	}

	private void CreateBackupToggle(object obj)
	{
		// The dialog opens only when backup is on and the user has not chosen to hide it.
		if (BackupActiveForCurrentCleaning && !_washAndGoBaseViewModel.DashboardViewModel.DontShowToggleBackupDialogAgain)
		{
			_washAndGoBaseViewModel.ShowDialog(new ToggleBackupDialog(), _washAndGoBaseViewModel.DashboardViewModel);
		}
	}

	public void RefreshBackupSettings()
	{
		InvokePropertyChanged("BackupActiveForCurrentCleaning");
	}

	public void ResetView()
	{
		// Drops this run's backup override so the getter falls back to the settings.
		_backupActiveForCurrentCleaning = null;
		InvokePropertyChanged("BackupActiveForCurrentCleaning");
		// Invoke runs the work synchronously on the UI thread, since the bound collection and the
		// selection must be changed there.
		_dispatcher.Invoke(delegate
		{
			CleaningModeResultViewModels.Clear();
			SelectedCleaningModeResult = null;
			// Forces command availability to be re-evaluated, because clearing the selection
			// changes CanResetCategories and CanStartCleanup.
			CommandManager.InvalidateRequerySuggested();
		});
	}

	public void SetCleaningCategories(List<CleaningModeResult> cleaningModeResults)
	{
		_dispatcher.Invoke(delegate
		{
			foreach (CleaningModeResult cleaningModeResult in cleaningModeResults)
			{
				var cleaningModeResultViewModel = new CleaningModeResultViewModel(cleaningModeResult);
				// The subscription is what keeps SelectedTrashSize current as categories are
				// checked.
				cleaningModeResultViewModel.CategorySelected += OnCleaningCategoryCheckedChanged;
				CleaningModeResultViewModels.Add(cleaningModeResultViewModel);
			}
			// Express is the default selection; if no result has that mode, the selection becomes
			// null.
			SelectedCleaningModeResult = CleaningModeResultViewModels.FirstOrDefault(x => x.CleaningMode == CleaningMode.Express);
		});
	}

	private void CancelOptions(object obj)
	{
		_cleaningViewModel.ResetView();
	}

	private bool CanResetCategories(object obj)
	{
		if (SelectedCleaningModeResult == null)
		{
			return false;
		}
		// Reset is offered only when at least one category differs from its initial state.
		return SelectedCleaningModeResult.CleaningCategoryResultViewModels.Any(x => !x.IsInitialState);
	}

	private void ResetCategories(object obj)
	{
		foreach (CleaningCategoryResultViewModel cleaningCategoryResultViewModel in SelectedCleaningModeResult.CleaningCategoryResultViewModels)
		{
			cleaningCategoryResultViewModel.ResetToInitialState();
		}
	}

	private bool CanStartCleanup(object obj)
	{
		if (_cleaningViewModel.CanStartCleanup())
		{
			return AnyCleaningCategorySelected();
		}
		return false;
	}

	private void StartCleanup(object obj)
	{
		// The free version cannot clean in Radical mode, so the free screen opens instead and no
		// cleanup starts.
		if (ShowBadge)
		{
			((App)Application.Current).OpenFreeScreen("cleaning");
			return;
		}
		// All mode results are passed, not only the selected one.
		_cleaningViewModel.StartCleanup(CleaningModeResultViewModels.ToList(), SelectedCleaningModeResult.CleaningMode, BackupActiveForCurrentCleaning);
	}

	private bool AnyCleaningCategorySelected()
	{
		if (SelectedCleaningModeResult != null)
		{
			return SelectedCleaningModeResult.CleaningCategoryResultViewModels.Any(x => x.IsSelected);
		}
		return false;
	}

	private void OnCleaningCategoryCheckedChanged(object sender, EventArgs e)
	{
		// Sums the Value of the checked categories in the selected mode; checking items of 120 and
		// 30 gives 150.
		SelectedTrashSize = SelectedCleaningModeResult.CleaningCategoryResultViewModels.Where(x => x.IsSelected).Sum(x => x.Value);
	}

	private void UpdateTrashSize()
	{
		if (SelectedCleaningModeResult != null)
		{
			SelectedTrashSize = SelectedCleaningModeResult.CleaningCategoryResultViewModels.Where(x => x.IsSelected).Sum(x => x.Value);
		}
	}
}
