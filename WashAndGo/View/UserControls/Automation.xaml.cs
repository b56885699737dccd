/*
 * Lets the user pick an automation mode and saves the choice when the panel is hidden. On hiding,
 * it takes the daily and weekly schedule entries and the selected entry from the list box, writes
 * them into the shared App.SettingsVM and saves it. Any exception along the way is logged, not
 * raised. A buy button opens a translated purchase link with an upgrade coupon.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WashAndGo.Legacy;
using ValueObject = WashAndGo.Model.ValueObject;

namespace WashAndGo.View.UserControls {
    /// <summary>
    /// Interaction logic for a automation user controls
    /// </summary>
    public partial class Automation : UserControl {
        // Declare the dependency property
        public static readonly DependencyProperty SelectedAutomatisationProperty =
            DependencyProperty.Register("SelectedAutomatisation",
                typeof(ValueObject.Settings.AutomatisationValueObject), typeof(Automation),
                new FrameworkPropertyMetadata(new ValueObject.Settings.AutomatisationScheduleValueObject() { ShortDescription = "sgfn" }));

        public Automation() {
            this.InitializeComponent();
        }

        // Wrap the dependency property inside a CLR property
        public ValueObject.Settings.AutomatisationValueObject SelectedAutomatisation {
            get { return (ValueObject.Settings.AutomatisationValueObject)this.GetValue(SelectedAutomatisationProperty); }
            set { this.SetValue(SelectedAutomatisationProperty, value); }
        }

        private void AutomatisationChangedEventHandler(object sender, RoutedEventArgs e) {
        }

        private void VisibilityChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e) {
            // For a visibility change the new value is a bool, so this runs only when the control
            // becomes hidden.
            if(!(bool)e.NewValue) {
                try {
                    var daily = (ValueObject.Settings.AutomatisationDailyValueObject)automatisationListbox.Items
                    .Cast<ValueObject.Settings.AutomatisationValueObject>()
                    .FirstOrDefault(p => p.AutoCleanId == Model.Settings.AutoClean.DailySchedule);
                    // FirstOrDefault returns null when there is no daily entry, so the daily
                    // schedule is set to null instead of failing.
                    App.SettingsVM.DailyAutomatisation = daily?.Schedule;

                    var weekly = (ValueObject.Settings.AutomatisationWeeklyValueObject)automatisationListbox.Items
                        .Cast<ValueObject.Settings.AutomatisationValueObject>()
                        .FirstOrDefault(p => p.AutoCleanId == Model.Settings.AutoClean.WeeklySchedule);
                    App.SettingsVM.WeeklyAutomatisation = weekly?.Schedule;

                    // Set after both schedules so that Save writes all three values together. With
                    // no selection, reading AutoCleanId throws, and the catch below logs it.
                    App.SettingsVM.AutoCleaning = ((ValueObject.Settings.AutomatisationValueObject)automatisationListbox.SelectedItem).AutoCleanId;
                    App.SettingsVM.Save();
                } catch(Exception ex) {
                    Log.Logger.Error("could not save autocleaning: maybe because of language selection changed.", ex);
                }
            }
        }

        private void buy_Click(object sender, RoutedEventArgs e) {
            try {
                var buyLink = App.Settings.GetTranslatedString("dlg.buy.link");
                // The coupon is joined with '&', so it is a separate query parameter only if the
                // translated link already has a query string.
                System.Diagnostics.Process.Start(buyLink + "&coupon=upgradeoffer");
            } catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
