/*
 * Presents one result tree node as a selectable cleaning rule. Selection is stored inverted in the
 * node's IgnoredByCleaner flag: setting IsSelected writes the flag, and Init reads it back. Init
 * also reloads the display name, both in the constructor and again on every language change. The
 * cleaning mode the rule belongs to is looked up in the preset id lists once, on first access.
 */
using System;
using System.Linq;
using AbCommons.ViewModels;
using AbDefault;
using AbLanguage;
using AbLanguage.Model;
using WashAndGo.Api.Model;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class CleaningRuleViewModel : BaseViewModel, ISelectable
    {
        private readonly IResultTreeNode _resultTreeNode;

        private bool _isSelected;

        private readonly Lazy<CleaningMode> _associatedCleaningMode;

        public string Name { get; private set; }
        public string SearchName { get; }

        public CleaningMode AssociatedCleaningMode => _associatedCleaningMode.Value;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The node is written before SetProperty and on every assignment, so unselecting a
                // rule always marks its node as ignored, even when the value is unchanged.
                _resultTreeNode.IgnoredByCleaner = !value;
                SetProperty(ref _isSelected, value);
            }
        }

        public CleaningRuleViewModel(IResultTreeNode resultTreeNode)
        {
            _resultTreeNode = resultTreeNode;
            SearchName = resultTreeNode.Name;
            // The preset lookup is deferred until AssociatedCleaningMode is first read, and its
            // result is then cached for the life of this object.
            _associatedCleaningMode = new Lazy<CleaningMode>(GetCleaningModes);

            Init();

            AbstractApplication.Language.LanguageChanged += OnLanguageChanged;
        }

        private CleaningMode GetCleaningModes()
        {
            // Express is checked first, so an id in both preset lists maps to Express; an id in
            // neither list falls back to Regular.
            if (CleaningSelectionPresets.DontIgnoreExpress.Contains(_resultTreeNode.Id))
            {
                return CleaningMode.Express;
            }

            if (CleaningSelectionPresets.DontIgnoreIntensive.Contains(_resultTreeNode.Id))
            {
                return CleaningMode.Intensive;
            }

            return CleaningMode.Regular;
        }

        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            Init();
        }

        private void Init()
        {
            Name = _resultTreeNode.GetDisplayName(AbstractApplication.Language.IsGermanSelected);
            InvokePropertyChanged(nameof(Name));
            // The field is set through SetProperty with an explicit name rather than the
            // IsSelected setter, so the node's flag is only read here and never written back.
            SetProperty(ref _isSelected, !_resultTreeNode.IgnoredByCleaner, nameof(IsSelected));

            if (!IsSelected)
            {
                AbstractApplication.Log?.Debug($"Created {Name} (IsSelected: {IsSelected})");
            }
        }
    }
}
