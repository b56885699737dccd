/*
 * Shows one cleaning protocol as a card: its time, freed megabytes and trace count, plus links to
 * restore or delete the backup and to open the zipped report. Assigning Protocol runs init, which
 * sets which links are visible from PdfFile, HasBackup and IsDetails, and then setLang, which
 * fills every text from the translation table. Deleting asks for confirmation first, then
 * refreshes the card through init and raises backupdeleted so the owner can react. Only the
 * parameterless constructor follows later language changes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using WashAndGo.Api;
using WashAndGo.Dialog;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für Backup.xaml
    /// </summary>
    public partial class Backup
    {
        /// <summary>
        /// Backing field; the Protocol setter always runs init afterwards, so the card follows each
        /// newly assigned protocol.
        /// </summary>
        private CleanProtocol m_protocol;
        public CleanProtocol Protocol
        {
            set
            {
                m_protocol = value;
                init();
            }
            get
            {
                return m_protocol;
            }
        }

        /// <summary>
        /// Read only inside init, so it takes effect only if set before Protocol is assigned;
        /// changing it later does not refresh the links.
        /// </summary>
        public bool IsDetails
        {
            get;
            set;
        }

        /// <summary>
        /// IsDetails is still false when the Protocol assignment runs init here, so link visibility
        /// depends on HasBackup and PdfFile alone.
        /// </summary>
        public Backup(CleanProtocol protocol)
        {
            IsDetails = false;
            InitializeComponent();

            Protocol = protocol;
        }

        public Backup()
        {
            IsDetails = false;
            InitializeComponent();
            // The subscription keeps this control reachable from the language object for as long
            // as that object lives.
            AbDefault.AbstractApplication.Language.LanguageChanged += ((e) => {
                setLang();
            });
            setLang();
        }

        /// <summary>
        /// Texts that depend on the protocol are written only when one is set; any exception from
        /// the translation lookup is swallowed and leaves the previous texts in place.
        /// </summary>
        private void setLang()
        {
            try
            {
                if (Protocol != null)
                {
                    m_title.Text = string.Format(App.Settings.GetTranslatedString("cls.backup.title"), Protocol.Time);
                    // The translated suffix is appended with no separator, so any space must be
                    // part of the translation itself.
                    m_memoryText.Text = Protocol.FileGarbageMegaBytes + App.Settings.GetTranslatedString("cls.backup.memory");
                    m_registryKeysText.Text = Protocol.TracesCount + " " + App.Settings.GetTranslatedString("cls.backup.registry");
                }
                m_hasBackupText.Text = App.Settings.GetTranslatedString("cls.backup.has.backup");

                m_restoreBackup.Text = App.Settings.GetTranslatedString("cls.backup.restore");
                m_deleteBackup.Text = App.Settings.GetTranslatedString("cls.backup.delete");
                m_protocolBackup.Text = App.Settings.GetTranslatedString("cls.backup.protocol");
            }
            catch
            {

            }
        }

        private void init()
        {
            if (Protocol != null)
            {
                // The report link appears only when the protocol names a non-empty PDF file.
                if (string.IsNullOrEmpty(Protocol.PdfFile))
                    m_protocolBackup.Visibility = System.Windows.Visibility.Collapsed;
                else
                    m_protocolBackup.Visibility = System.Windows.Visibility.Visible;

                if (Protocol.HasBackup)
                {
                    m_hasBackupText.Visibility = System.Windows.Visibility.Visible;
                    m_deleteBackup.Visibility = System.Windows.Visibility.Visible;
                    m_restoreBackup.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_hasBackupText.Visibility = System.Windows.Visibility.Collapsed;

                    m_deleteBackup.Visibility = System.Windows.Visibility.Collapsed;
                    m_restoreBackup.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Details mode overrides the HasBackup branch above and hides all three backup
                // items even when a backup exists.
                if(IsDetails)
                {
                    m_deleteBackup.Visibility = System.Windows.Visibility.Collapsed;
                    m_restoreBackup.Visibility = System.Windows.Visibility.Collapsed;
                    m_hasBackupText.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            // Runs even when Protocol is null, so the fixed labels are translated either way.
            setLang();
        }

        public event EventHandler backupdeleted;

        private void m_deleteBackup_Click(object sender, MouseButtonEventArgs e)
        {
            if(System.Windows.MessageBox.Show(App.Settings.GetTranslatedString("msg.delete.backup"), App.Settings.GetTranslatedString("msgtitle.delete.backup"), 
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                Protocol.DeleteBackup();
                // Re-running init lets the links follow the protocol's state after DeleteBackup
                // has run.
                init();
                backupdeleted.Invoke(null, null);
            }
        }

        private void m_restoreBackup_Click(object sender, MouseButtonEventArgs e)
        {
            // ShowDialog blocks until the restore dialog closes.
            BackupRestore br = new BackupRestore(Protocol);
            br.ShowDialog();
        }

        private void m_protocolBackup_Click(object sender, MouseButtonEventArgs e)
        {
            Protocol.OpenZippedReport();
        }
    }
}
