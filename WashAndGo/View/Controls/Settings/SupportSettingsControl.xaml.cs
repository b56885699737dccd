/*
 * WPF user control code-behind whose constructor only builds the control from its XAML.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Controls.Settings
{
    /// <summary>
    /// Логика взаимодействия для SupportSettingsControl.xaml
    /// </summary>
    public partial class SupportSettingsControl : UserControl
    {
        public SupportSettingsControl()
        {
            // Creates the visual tree and named element fields from the XAML.
            InitializeComponent();
        }
    }
}
