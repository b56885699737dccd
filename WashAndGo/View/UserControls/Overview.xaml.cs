/*
 * Shows how long it has been since the last clean, using a needle and a text pair. On load, the
 * day count picks one of five target angles and one of three resource text pairs. A new thread
 * then calls the dispatcher every 10 ms to turn the needle one degree at a time until it reaches
 * the target angle. The scan button switches to the analysis view and starts the scan procedure.
 */
namespace WashAndGo.View.UserControls
{
    using Forms.Cleaner;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using WashAndGo.ViewModel.ViewModels;
    using WashAndGo.Model.ValueObject;
    using WashAndGo.Model.Settings;

    public partial class Overview : UserControl
    {
        #region Constructors
        /// <summary>
        /// Der Konstruktor über den das Fenster instanziiert wird.
        /// </summary>
        public Overview()
        {
            this.InitializeComponent();
        }

        private void TachoNadel_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A never-cleaned install counts as 9 days, which falls in the 8–11 band, so it shows
            // angle -90 and the Needle2 texts.
            int days = 9;
            if (App.Settings.LastClean != WashAndGoSettings.NeverCleaned)
                days = (DateTime.Now - App.Settings.LastClean).Days;
            // The defaults cover days outside every band: a negative count (last clean in the
            // future) keeps -160 and step -1, so the texts keep their XAML values.
            int destAngleposition = -160;
            int step = -1;
            // The bands are 0–4, 5–7, 8–11, 12–14 and 15+; for example, 13 days gives angle -50
            // and step 1 (Needle2).
            if (days >= 0 && days <= 4)
            {
                destAngleposition = -160;
                step = 0;
            }
            if (days >= 5 && days <= 7)
            {
                destAngleposition = -130;
                step = 0;
            }
            if (days >= 8 && days <= 11)
            {
                destAngleposition = -90;
                step = 1;
            }
            if (days >= 12 && days <= 14)
            {
                destAngleposition = -50;
                step = 1;
            }
            if (days >= 15)
            {
                destAngleposition = -10;
                step = 2;
            }
            if (step == 0)
            {
                overview_textTitle.Text = FindResource("General.Overview.Needle1.Title") as string;
                overview_textDescription.Text = FindResource("General.Overview.Needle1.Text") as string;
            }
            if (step == 1)
            {
                overview_textTitle.Text = FindResource("General.Overview.Needle2.Title") as string;
                overview_textDescription.Text = FindResource("General.Overview.Needle2.Text") as string;
            }
            if (step == 2)
            {
                overview_textTitle.Text = FindResource("General.Overview.Needle3.Title") as string;
                overview_textDescription.Text = FindResource("General.Overview.Needle3.Text") as string;
            }
            // Each loop adds one degree and then checks it against the target; for example, a
            // start at -160 needs 70 steps to reach -90, taking at least 0.7 s. Each Loaded event
            // starts another such thread.
            Thread thread = new Thread(() =>
            {
                bool done = false;
                while (!done)
                {
                    try
                    {
                        // The angle is read and written only inside Invoke on the UI thread; any
                        // exception, such as the dispatcher being unavailable, ends the loop.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            needle.rotation.Angle += 1;
                            if (needle.rotation.Angle >= destAngleposition)
                                done = true;
                        });
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }
            });
            thread.Start();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The view switches first, then the flag is set before the scan begins, just as
            // StartButton_Click does in Analyze.
            MainWindow.SwitchToAnalyze();
            Main.scanStartedTroughButton = true;
            Main.StartScanProcedure();
        }
    }
}
