/*
 * Shows a dialog that downloads a zip archive into the user's local application data folder,
 * unpacks it into a FolderVisualizer subfolder, and then deletes the archive. The constructor
 * starts the download at once, and WebClient progress and completion events drive the progress bar
 * and the next step. After a successful download, unpacking runs on a thread pool thread while
 * m_unpacking keeps the window from closing. The static Exsits and Start members build the same
 * executable path, so callers can check whether it is installed and launch it without opening the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;


namespace WashAndGo.Dialog
{
    /// <summary>
    /// Dialog um den FolderVisualizer herunterladen zu lassen, falls dieser noch nicht vom Benutzer installiert wurde
    /// </summary>
    public partial class FolderVisualizerDownload : Window
    {
        /// <summary>
        /// Full path of the downloaded archive. It is set in the constructor and reused by the
        /// unpacking step and by Window_Closing, which deletes it.
        /// </summary>
        private string m_zipFile;
        private WebClient m_client;
        /// <summary>
        /// Set only while the background unpack runs. Window_Closing reads it to refuse closing
        /// until the worker reports back.
        /// </summary>
        private bool m_unpacking;
        public static bool Exsits
        {
            get
            {
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Unless the folder path ends in a forward slash, a backslash is appended before
                // the relative path is joined.
                if (!localAppData.EndsWith("/"))
                    localAppData = localAppData.Insert(localAppData.Length, @"\");
                localAppData = localAppData.Insert(localAppData.Length, @"Obrotia\WashAndGo\FolderVisualizer\FolderVisualizer.exe");
                return System.IO.File.Exists(localAppData);
            }
        }

        public static void Start()
        {
            string localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (!localAppData.EndsWith("/"))
                localAppData = localAppData.Insert(localAppData.Length, @"\");
            localAppData = localAppData.Insert(localAppData.Length, @"Obrotia\WashAndGo\FolderVisualizer\FolderVisualizer.exe");
            // The executable path and the current language id are passed to
            // GuiUtils.Helper.CreateProcess. Nothing here checks Exsits first.
            GuiUtils.Helper.CreateProcess(localAppData, Settings.Language.LanguageId);
        }
              
        /// <summary>
        /// Ctor
        /// </summary>
        public FolderVisualizerDownload()
        {
            InitializeComponent();
            m_zipFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (!m_zipFile.EndsWith("/"))
                m_zipFile = m_zipFile.Insert(m_zipFile.Length, @"\");
            m_zipFile = m_zipFile.Insert(m_zipFile.Length, @"Obrotia\WashAndGo\FolderVisualizer.zip");
            m_client = new WebClient();
            // Both handlers are attached before DownloadFileAsync is called, so no early progress
            // or completion event is missed.
            m_client.DownloadFileCompleted += new AsyncCompletedEventHandler(m_client_DownloadFileCompleted);
            m_client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(m_client_DownloadProgressChanged);
            // The download begins as soon as the dialog object is constructed, even before it is
            // shown.
            m_client.DownloadFileAsync(new Uri("https://obrotia.de/FolderVisualizer.zip"), m_zipFile);
            Settings.LanguageChanged += delegate { setLang(); };
            setLang();            
        }

        /// <summary>
        /// Setzt die Sprache im Dialog
        /// </summary>
        private void setLang()
        {
            // Any failure to read an entry is swallowed, so the controls keep whatever text they
            // already had.
            try
            {
                m_title.Text = Settings.Language.GetEntry("dlg.foldervisualizerdownload.title");
                m_cancelText.Text = Settings.Language.GetEntry("dlg.foldervisualizerdownload.cancel");
            }
            catch
            {
                // nothing to do here yet
            }

        }

        /// <summary>
        /// Wird vom WebClient als Progress-Methode aufgerufen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The bar's range follows the byte counts. For example, 512 of 2048 bytes received
            // fills it to one quarter.
            m_progressBar.Maximum = e.TotalBytesToReceive;
            m_progressBar.Value = e.BytesReceived;
        }

        /// <summary>
        /// Wird von WebClient als Completed-Methode aufgerufen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Errors are checked before cancellation. A failed download shows the message and
            // closes the dialog with a false result.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, Settings.Language.GetEntry("msgtitle.error"),
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                DialogResult = false;
                return;
            }

            if (e.Cancelled)
            {
                DialogResult = false;
                return;
            }

            // Entpacken über Thread
            this.Cursor = Cursors.Wait;
            // Cancel is disabled because the download can no longer be aborted once unpacking has
            // begun.
            m_cancel.IsEnabled = false;
            m_unpacking = true;
            // Unpacking runs off the UI thread so the window stays responsive. No controls are
            // touched until the Dispatcher call below.
            ThreadPool.QueueUserWorkItem(delegate
            {
                WashAndGo.Api.UnzipHelper ziphelper = new WashAndGo.Api.UnzipHelper(AbLogHelper.AbLogInstance.Instance, new Uri(m_zipFile), "");
                String targetFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                if (!targetFolder.EndsWith("/"))
                    targetFolder = targetFolder.Insert(targetFolder.Length, @"\");
                targetFolder = targetFolder.Insert(targetFolder.Length, @"Obrotia\WashAndGo\FolderVisualizer\");
                bool bSilentMode = true;
                Exception error = null;
                try
                {
                    // On an IOException the unpack waits 5 seconds and tries exactly once more. A
                    // second failure, or any other exception, is stored in error rather than
                    // thrown.
                    ziphelper.Restore(targetFolder, ref bSilentMode, true, null);
                }
                catch (System.IO.IOException)
                {
                    // retry after 5 sec and if works - done
                    System.Threading.Thread.Sleep(5000);
                    try
                    {
                        ziphelper.Restore(targetFolder, ref bSilentMode, true, null);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // The result is marshalled back to the UI thread. There the flag is cleared first,
                // so setting DialogResult can close the window without Window_Closing cancelling
                // it.
                this.Dispatcher.Invoke(new ThreadStart(delegate
                {
                    m_unpacking = false;
                    this.Cursor = Cursors.Arrow;
                    if (error != null)
                        MessageBox.Show(error.Message, Settings.Language.GetEntry("msgtitle.error"),
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    // True only when unpacking finished without an exception.
                    DialogResult = error == null;
                }));
            });
        }

        /// <summary>
        /// Löscht die heruntergeladene Datei, wenn der Dialog geschlossen wird; während des Entpackens bleibt er offen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_unpacking)
            {
                // Cancelling the close while unpacking keeps the window open until the worker sets
                // DialogResult.
                e.Cancel = true;
                return;
            }
            // Detaching the handlers here stops a completion arriving after a cancel from touching
            // the closing window.
            m_client.DownloadFileCompleted -= new AsyncCompletedEventHandler(m_client_DownloadFileCompleted);
            m_client.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(m_client_DownloadProgressChanged);
            try
            {
                System.IO.File.Delete(m_zipFile);
            }
            catch
            {

                // On failure it waits 2 seconds and tries one more delete; a second failure is
                // ignored, so closing never throws here.
                System.Threading.Thread.Sleep(2000);
                // nochmal probieren (vielleicht wurde der Stream des ZipHelpers erst geschlossen)
                try
                {
                    System.IO.File.Delete(m_zipFile);
                }
                catch
                {
                    // nichts zu tun hier
                }
            }
        }
        
        /// <summary>
        /// Wird aufgerufen, wenn auf den Abbrechen-Button geklickt wird
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // download abbrechen und zurück gehen
            m_client.CancelAsync();
            // Setting DialogResult closes the modal dialog, which runs Window_Closing to detach
            // the handlers and delete the archive.
            DialogResult = false;
        }
    }
}
