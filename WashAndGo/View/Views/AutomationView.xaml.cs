using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// The automation screen: the introduction, the cleaning plans and the plan editor, by the
    /// view model's SelectedView.
    /// </summary>
    public partial class AutomationView : UserControl
    {
        public AutomationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the editor for a new plan.
        /// </summary>
        private void AddPlan_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is AutomationViewModel automationViewModel)) return;

            automationViewModel.EditPlanViewModel.ResetView();
            automationViewModel.SelectedView = "EditPlan";
        }

        /// <summary>
        /// Adds the day of the box to the plan's days or takes it out; the editor takes a new list.
        /// </summary>
        private void WeekDay_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox checkBox) || !(checkBox.DataContext is EditPlanViewModel editPlanViewModel)) return;

            var day = (DayOfWeek)checkBox.Tag;
            var days = editPlanViewModel.SelectedWeekDays.Where(d => d != day).ToList();
            if (checkBox.IsChecked == true)
                days.Add(day);
            editPlanViewModel.SelectedWeekDays = days;
        }
    }
}
