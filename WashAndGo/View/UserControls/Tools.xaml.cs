/*
 * Shows the tool list and keeps its texts in step with the application language. It also offers a
 * command that opens the Windows uninstall panel.
 */
namespace WashAndGo.View.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using AbCommons.Commands;
    using AbDefault;
    using AbLanguage;
    using AbLanguage.Model;
    using GuiUtils;
    using NmGui.Model.ValueObject;
    using WashAndGo.Api;
    using WashAndGo.ViewModel.ViewModels;

    public partial class Tools : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Tools"/> class.
        /// </summary>
        public Tools()
        {
            this.InitializeComponent();
            this.listbox.UpdateLayout();

            // The handler is attached to the application-wide language object and keeps this
            // control referenced; every listbox item must be a ToolValueObject, or the foreach
            // cast throws.
            AbDefault.AbstractApplication.Language.LanguageChanged += delegate (AbLanguage.Model.LanguageMeta e)
            {
                foreach (ToolValueObject tool in this.listbox.Items)
                {
                    tool.LanguageUpdate();
                }
            };
        }

        /// <summary>
        /// Gets the uninstaller command.
        /// </summary>
        /// <value>
        /// The uninstaller command.
        /// </value>
        public ICommand UninstallerCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // control.exe with appwiz.cpl opens the Windows Programs and Features panel.
                    GuiUtils.Helper.CreateProcess(
                       "control.exe",
                       "appwiz.cpl"
                        );

                });
            }
        }

        #endregion

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Listbox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }
    }
}
