/*
 * Shows the progress of a scan and a clean and reacts to the events that end them. The constructor
 * points the trophy animation at a JSON file under the application path. It also subscribes to the
 * current search's Finished event and to Main.CleaningDone. A finished search shows the scan
 * animation, starts cleaning at once if AutoCleanAfterScan is set, and updates the status label.
 * Cleaning hides the scan animation and calls Main.StartCleaning; when CleaningDone fires, the
 * trophy plays. UI changes go through Application.Current.Dispatcher.Invoke, so the handlers work
 * whichever thread raises the events.
 */
namespace WashAndGo.View.UserControls
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using WashAndGo.ViewModel.ViewModels;
    using Forms.Cleaner;
    using AbCommons.Helper;
    using Forms.Dialog;
    using LottieSharp;
    using WashAndGo.Legacy;


    public partial class Analyze : UserControl
    {
        #region Fields
        #endregion

        #region Constructors
        /// <summary>
        /// Der Konstruktor über den das Fenster instanziiert wird.
        /// </summary>
        public Analyze()
        {
            this.InitializeComponent();
            LottieAnimationViewTrophy.FileName = Path.Combine(ApplicationPathHelper.GetApplicationPath(), @"Resources\LottieAnimations\trophy.json");
            // The handler is bound to the search object that is current at construction, so a
            // later replacement of CurrentSearch is not observed by this control.
            App.MainViewModel.CurrentSearch.Finished += this.CurrentSearch_Finished;
            Main.CleaningDone += Cleaner_Finished;
        }

        private void Cleaner_Finished(object sender, EventArgs e)
        {
            // Invoke is synchronous, so the animation switch and the label text are in place
            // before the event handler returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LottieAnimationViewScan.Visibility = Visibility.Collapsed;
                LottieAnimationViewTrophy.Visibility = Visibility.Visible;
                // The repeat settings are applied before PlayAnimation so they govern this
                // playback.
                LottieAnimationViewTrophy.RepeatCount = 0;
                LottieAnimationViewTrophy.RepeatMode = RepeatMode.Restart;
                LottieAnimationViewTrophy.PlayAnimation();
                // FindResource throws when the key is missing, and "as string" yields null if the
                // resource is not a string.
                this.lbl_state.Text = this.FindResource("WashAndGo.Analyze.Header.cleaningdone") as string;
            });
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Handles the Click event of the CheckResults control.
        /// Erstellt das Fenster zur Ergebnisüberprüfung und wechselt das MainFenster in diesen Dialog.
        /// </summary>
        /// <param name="sender">Das Objekt, auf dem der Event ausgeführt wurde.</param>
        /// <param name="e">Die Eventparameter.</param>
        private void CheckResults_Click(object sender, RoutedEventArgs e)
        {
            // The check dialog is fed only the "SEARCH" child of the result tree.
            CheckSearchResult check = new CheckSearchResult(App.MainViewModel.CurrentSearch.ResultsTree.GetChildNodeWithName("SEARCH"), true);
            // Done and Canceled both return to this view, so the dialog always ends back on the
            // analysis screen.
            check.Done += (s, o) => { MainWindow.SwitchToAnalyze(); };
            check.Canceled += (x, o) => { MainWindow.SwitchToAnalyze(); };
            MainWindow.SwitchToDialog(check);
        }

        /// <summary>
        /// Currents the search_ finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CurrentSearch_Finished(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => {
                LottieAnimationViewScan.Visibility = Visibility.Visible;
            });

            // Auto-clean reuses the button handler; it passes nulls because Cleaning_Click never
            // reads sender or e.
            if (App.Settings.AutoCleanAfterScan)
            {
                this.Cleaning_Click(null, null);
            }
            // This runs after any auto-clean start, so the "endanalysis" text replaces the
            // "cleaning" text that Cleaning_Click set a moment earlier.
            Application.Current.Dispatcher.Invoke(() => { this.lbl_state.Text = this.FindResource("WashAndGo.Analyze.Header.endanalysis") as string; });
        }

        /// <summary>
        /// Handles the Click event of the CancelSearch control.
        /// Bricht die jeweilige Suche (keine, Schnell- oder Tiefenanalyse) mit allen Threads/Subthreads ab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search is cancelled first; the label then reports the cancel regardless of how
            // Cancel turned out.
            App.MainViewModel.CurrentSearch.Cancel();
            Application.Current.Dispatcher.Invoke(() => { this.lbl_state.Text = this.FindResource("WashAndGo.Analyze.Header.analysiscanceled") as string; });
        }

        /// <summary>
        /// Handles the Click event of the Cleaning control.
        /// Startet die Bereinigung aller gefundenen Daten.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cleaning_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => {
                LottieAnimationViewScan.Visibility = Visibility.Collapsed;
            });
            // Completion comes back through Main.CleaningDone, which runs Cleaner_Finished.
            Main.StartCleaning();
            Application.Current.Dispatcher.Invoke(() => { this.lbl_state.Text = this.FindResource("WashAndGo.Analyze.Header.cleaning") as string; });
        }


        /// <summary>
        /// Protocols the button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a backup object there is no path to derive protocols from, so the handler
            // logs and stops.
            if (Main.Cleaner.Backup == null)
            {
                Log.Logger.Error("Backup object is null, cannot open protocol.");
                return;
            }

            // Empty defaults make both File.Exists checks below false, so nothing opens when the
            // backup path is unusable.
            var pdfProtocol = "";
            var textProtocol = "";
            if (Main.Cleaner.Backup.BackupFile != null && !String.IsNullOrWhiteSpace(Main.Cleaner.Backup.BackupFile.LocalPath))
            {
                // The protocol paths are the backup path with a suffix appended, e.g. C:\b\x.bk
                // gives C:\b\x.bk.pdf.zip and C:\b\x.bk.txt.zip.
                pdfProtocol = $"{Main.Cleaner.Backup.BackupFile.LocalPath}.pdf.zip";
                textProtocol = $"{Main.Cleaner.Backup.BackupFile.LocalPath}.txt.zip";
            }
            else
            {
                Log.Logger.Error("Path for Backupfile/Protocol is empty or null.. path is:" + (Main.Cleaner.Backup.BackupFile?.LocalPath ?? "NULL"));
            }


            // The PDF protocol takes precedence; the text protocol is opened only when no PDF
            // exists, and if neither exists nothing happens.
            if (File.Exists(pdfProtocol))
            {
                WashAndGo.Api.CleanProtocol.OpenZippedReport(pdfProtocol);
            }
            else
            {
                if (File.Exists(textProtocol))
                {
                    WashAndGo.Api.CleanProtocol.OpenZippedReport(textProtocol);
                }
            }
        }

        private void Automatisation_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.SwitchToAutomatisation();
        }

        /// <summary>
        /// Fills the view model with a fixed sample result (Size 100, SizeOpenTillRestart 200,
        /// Traces 5400) and switches it to the result state; the casts throw if DataContext is not
        /// a WAndGoVM.
        /// </summary>
        private void TestEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (this.DataContext as WAndGoVM).CleaningResult = new WashAndGo.Model.ValueObject.CleaningResultValueObject()
            {
                Size = 100,
                SizeOpenTillRestart = 200,
                Traces = 5400
            };
            (this.DataContext as WAndGoVM).CurrentState = WAndGoState.Result;
            (this.DataContext as WAndGoVM).CurrentSearch.Status = WashAndGo.Api.StatusType.SpecialRequestPause;
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the call, so it already reads true while the scan procedure
            // runs.
            Main.scanStartedTroughButton = true;
            Main.StartScanProcedure();
        }

        #endregion
    }
}
