/*
 * WPF user control code-behind whose constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace WashAndGo.View.Controls.Settings
{
    /// <summary>
    /// Логика взаимодействия для GeneralSettingsControl.xaml
    /// </summary>
    public partial class GeneralSettingsControl : UserControl
    {
        public GeneralSettingsControl()
        {
            // Without this call the control shows no content.
            InitializeComponent();
        }
    }
}
