/*
 * Shows an automation advertisement whose buy button opens the translated purchase link with an
 * upgrade coupon appended, and shows any launch error in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.View.UserControls {
    /// <summary>
    /// Interaction logic for AutomatisationAdvertisement.xaml
    /// </summary>
    public partial class AutomatisationAdvertisement : UserControl {
        public AutomatisationAdvertisement() {
            InitializeComponent();
        }

        private void buy_Click(object sender, RoutedEventArgs e) {
            try {
                var buyLink = App.Settings.GetTranslatedString("dlg.buy.link");
                System.Diagnostics.Process.Start(buyLink + "&coupon=upgradeoffer");
            } catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
