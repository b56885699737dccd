/*
 * Groups the category results of one cleaning mode. The constructor builds a
 * CleaningCategoryResultViewModel for each category result, in their order, and subscribes to each
 * one. Any IsSelected change on a child is forwarded as CategorySelected, with this mode view
 * model as sender rather than the child.
 */
using AbCommons.ViewModels;
using System;
using System.Collections.ObjectModel;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Interfaces;

namespace WashAndGo.ViewModel.ViewModels
{
    public class CleaningModeResultViewModel : CleaningModeViewModel
    {
        #region Properties

        public CleaningModeResult CleaningModeResult { get; private set; }

        public ObservableCollection<CleaningCategoryResultViewModel> CleaningCategoryResultViewModels { get; private set; } = new ObservableCollection<CleaningCategoryResultViewModel>();

        #endregion Properties

        #region Constructor

        public CleaningModeResultViewModel(CleaningModeResult cleaningModeResult)
            : base(cleaningModeResult.CleaningMode, true)
        {
            CleaningModeResult = cleaningModeResult;

            foreach (var category in CleaningModeResult.CleaningCategoryResults)
            {
                // Created with the default forChartUsage of false, so each ItemCount is the listed
                // item count.
                var categoryResultViewModel = new CleaningCategoryResultViewModel(category);
                categoryResultViewModel.PropertyChanged += Category_PropertyChanged;

                CleaningCategoryResultViewModels.Add(categoryResultViewModel);
            }
        }

        private void Category_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes of a child, such as IsExpanded, are ignored.
            if (e.PropertyName.Equals("IsSelected"))
            {
                CategorySelected?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion Constructor

        public event EventHandler CategorySelected;
    }
}
