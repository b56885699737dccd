/*
 * Hosts the older settings view and passes scroll-to-backup requests on to it.
 */
namespace WashAndGo.View.UserControls
{
    using System.Windows.Controls;
    using AbCommons;
    using WashAndGo.View.Views;

    using Animation = System.Windows.Media.Animation;
    using System.Windows;
    using GuiUtils;
    using AbCommons.Commands;
    using System.Runtime.CompilerServices;

    public partial class Settings : UserControl
    {
        #region Constructors
        /// <summary>
        /// Der Konstruktor über den das Fenster instanziiert wird.
        /// </summary>
        public Settings()
        {
            this.InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Passes the call straight to oldSettingsView.
        /// </summary>
        public void ScrollToBackupBehaviour()
        {
            oldSettingsView.ScrollToBackupBehaviour();
        }
    }
}
