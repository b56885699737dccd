/*
 * Code-behind that only loads the control's XAML in its constructor; the protocol button's click
 * handler has an empty body, so clicking it runs no code here.
 */
using System.Windows;
using System.Windows.Controls;
using WashAndGo.Controller.Delegates;
using WashAndGo.Framework.ErrorReporter;
using WashAndGo.Gui;
using WashAndGo.Logging;
using WashAndGo.Model.ValueObject;
using WashAndGo.ViewModel.ViewModels;

namespace WashAndGo.View.UserControls {

    public partial class CleaningResultUserControl : UserControl
    {
        public CleaningResultUserControl()
        {
            InitializeComponent();
        }

        private void m_protocolButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
