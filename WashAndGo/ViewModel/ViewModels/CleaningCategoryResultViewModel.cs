/*
 * Wraps one CleaningCategoryResult for display. It provides a translated name and count label, a
 * size or item-count value for charts, a sorted copy of the item list, and a selection state that
 * reads and writes straight through to the underlying result. CheckCommand toggles the selection,
 * and whether it can run depends on the category. ResetToInitialState restores the selection, and
 * both paths raise IsSelected so a parent can react. Expanding the item requests scroll-to-top,
 * RevealCommand raises RevelationRequested, and language changes re-raise the translated texts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using WashAndGo.Helper;
using WashAndGo.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class CleaningCategoryResultViewModel : BaseViewModel, IRevealable, IScrollToTop, IStackedBarChartItem
    {
        #region Events

        /// <summary>
        /// Explicit accessors store handlers in _revelationRequestedEvent, which Reveal invokes.
        /// </summary>
        public event EventHandler RevelationRequested
        {
            add => _revelationRequestedEvent += value;
            remove => _revelationRequestedEvent -= value;
        }

        /// <summary>
        /// Handlers are kept in _scrollToTopRequestedEvent and invoked by the IsExpanded setter
        /// when the item is expanded.
        /// </summary>
        public event EventHandler ScrollToTopRequested
        {
            add => _scrollToTopRequestedEvent += value;
            remove => _scrollToTopRequestedEvent -= value;
        }

        #endregion Events

        #region Members

        /// <summary>
        /// Underlying result. Selection, size, counts and registry states are read live from it on
        /// every access; only the item list is copied, into Items.
        /// </summary>
        private readonly CleaningCategoryResult _cleaningCategoryResult;
        /// <summary>
        /// When true, ItemCount reports ItemsDeleted instead of the number of listed items.
        /// </summary>
        private readonly bool _forChartUsage;
        /// <summary>
        /// Fixed at construction from the category; chooses between the to-be-deleted and
        /// to-be-changed labels.
        /// </summary>
        private readonly bool _isDeletionCategory;
        private EventHandler _revelationRequestedEvent;
        private EventHandler _scrollToTopRequestedEvent;
        private bool _isExpanded;
        private List<string> _files;

        #endregion Members

        #region Properties

        /// <summary>
        /// Builds the key from the category enum name, e.g. Browser gives
        /// WashAndGo.CleaningCategory.Browser. The text is translated on each read, so
        /// OnLanguageChanged only has to raise the change.
        /// </summary>
        public string Name => AbstractApplication.Language.GetTranslation(string.Format("WashAndGo.CleaningCategory.{0}", _cleaningCategoryResult.CleaningCategory));

        public string ItemCountString => AbstractApplication.Language.GetTranslation(_isDeletionCategory
            ? "WashAndGo.Cleaning.Step.Options.ToBeDeletedItems"
            : "WashAndGo.Cleaning.Step.Options.ToBeChangedItems");

        public double Value => _cleaningCategoryResult.SizeInMB;

        /// <summary>
        /// Size results show the megabyte value formatted by the helper; other results show
        /// ItemCount as plain digits, e.g. 12.
        /// </summary>
        public string ValueString => IsDataSize ? DataSizeStringHelper.GetStringForDataSize(Value, DataSize.Megabyte) : $"{ItemCount}";

        public object Glyph { get; }

        public bool IsSelected
        {
            get => _cleaningCategoryResult.IsSelected;
            // Writes through to the model and raises the change on every set, even when the value
            // is unchanged. CleaningModeResultViewModel listens for this property name.
            set
            {
                _cleaningCategoryResult.IsSelected = value;
                InvokePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                SetProperty(ref _isExpanded, value);
                // Only expanding, not collapsing, asks subscribers to scroll this item to the top.
                if (_isExpanded)
                {
                    _scrollToTopRequestedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public List<string> Items
        {
            get => _files;
            private set => SetProperty(ref _files, value);
        }

        public IEnumerable<ChuckCore.Model.RegistryKeyState> RegistryKeyStates => _cleaningCategoryResult.RegistryKeyStates;

        public CleaningCategory CleaningCategory => _cleaningCategoryResult.CleaningCategory;

        /// <summary>
        /// For chart usage the count is ItemsDeleted from the result; otherwise it is the result's
        /// own Items count.
        /// </summary>
        public int ItemCount => _forChartUsage ? _cleaningCategoryResult.ItemsDeleted : _cleaningCategoryResult.Items.Count;

        /// <summary>
        /// A size value is shown even when no items are counted; a count value is hidden at zero.
        /// </summary>
        public bool ShowValue => ItemCount > 0 || IsDataSize;

        public bool IsInitialState => _cleaningCategoryResult.IsInitialState;

        public bool IsDataSize { get; }

        public Brush Brush { get; }

        #endregion Properties

        #region Commands

        public ICommand RevealCommand { get; }

        public ICommand CheckCommand { get; }

        #endregion Commands

        #region Constructor

        public CleaningCategoryResultViewModel(CleaningCategoryResult cleaningCategoryResult, bool forChartUsage = false)
        {
            _cleaningCategoryResult = cleaningCategoryResult;
            _forChartUsage = forChartUsage;
            _isDeletionCategory = CleaningCategoryHelper.IsDeletionCategory(_cleaningCategoryResult.CleaningCategory);
            // Copies before sorting so the result's own item order is left untouched.
            Items = new List<string>(_cleaningCategoryResult.Items);
            Items.Sort();

            Glyph = CleaningCategoryHelper.GetCleaningCategoryGlyph(_cleaningCategoryResult.CleaningCategory);
            Brush = CleaningCategoryHelper.GetCleaningCategoryBrush(_cleaningCategoryResult.CleaningCategory);
            // Set before anything reads ValueString or ShowValue, which both depend on it.
            IsDataSize = _cleaningCategoryResult.IsDataSize;
            InvokePropertyChanged(nameof(ItemCountString));
            InvokePropertyChanged(nameof(ValueString));

            CheckCommand = new RelayCommand(Check, CanCheck);
            RevealCommand = new RelayCommand((x) => Reveal());

            // Subscribes to the application-wide language event so Name and ItemCountString follow
            // the current language.
            AbstractApplication.Language.LanguageChanged += OnLanguageChanged;
        }

        #endregion Constructor

        #region Methods

        public CleaningCategoryResult GetCleaningCategoryResult()
        {
            return _cleaningCategoryResult;
        }

        public void Reveal()
        {
            _revelationRequestedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ResetToInitialState()
        {
            // The result restores its own selection state; the notification then lets bindings and
            // the parent mode view model see the restored value.
            _cleaningCategoryResult.ResetSelectedState();
            InvokePropertyChanged(nameof(IsSelected));
        }

        private bool CanCheck(object obj)
        {
            // DirectX and Windows need at least one listed item, and the size-based categories
            // need a positive size. Any other category can always be toggled.
            switch (_cleaningCategoryResult.CleaningCategory)
            {
                case CleaningCategory.DirectX:
                case CleaningCategory.Windows:
                    return _cleaningCategoryResult.Items.Count > 0;

                case CleaningCategory.Browser:
                case CleaningCategory.TemporaryFiles:
                case CleaningCategory.RecycleBin:
                case CleaningCategory.Thumbnails:
                case CleaningCategory.LogFiles:
                    return _cleaningCategoryResult.SizeInMB > 0;

                default:
                    return true;
            }
        }

        private void Check(object obj)
        {
            // Goes through the property setter so the model is updated and IsSelected is raised.
            IsSelected = !IsSelected;
        }

        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            InvokePropertyChanged(nameof(Name));
            InvokePropertyChanged(nameof(ItemCountString));
        }

        #endregion Methods
    }
}
