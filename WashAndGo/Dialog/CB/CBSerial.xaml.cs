/*
 * Activation dialog for a serial key. The text box enables Activate only for a 12-character key
 * with a "cb-" prefix or for one fixed code. Activate accepts that fixed code directly and
 * otherwise checks the key with an online service. The request URL comes from settings and carries
 * the key and the registered user's email, and a JSON reply with result 1 closes the dialog with
 * DialogResult true. Failures write a status message into tbStatus and leave the dialog open. From
 * load until closing, a background thread brings focus back to the window once a second.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using AbDefault;
using System.ComponentModel;
using AbRegistration;

namespace WashAndGo.Dialog.CB
{
    /// <summary>
    /// Interaktionslogik für CBSerial.xaml
    /// </summary>
    public partial class CBSerial
    {
        /// <summary>
        /// Set by the TextChanged handler; Activate does nothing while it is false.
        /// </summary>
        private bool _validKeyLength;
        /// <summary>
        /// Keeps the focus thread looping; Window_Closing clears it.
        /// </summary>
        private bool running = true;

        public CBSerial()
        {
            InitializeComponent();
        }
        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (_validKeyLength)
            {
                // The || short-circuits, so the online check runs only when the lowercased input
                // is not the fixed code.
                if (tbSerialNumber.Text.ToLowerInvariant().Equals("xpgy-nf2") ||
                SerialOnlineCheck(tbSerialNumber.Text.ToLowerInvariant()))
                {
                    DialogResult = true;
                    Close();
                }
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when .NET reports no SSL policy errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private bool SerialOnlineCheck(string serial)
        {
            // ServicePointManager is process-wide, so this callback also applies to every later
            // HttpWebRequest in the process.
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
            // In the URL format from settings, placeholder 0 receives the key text as typed and
            // placeholder 1 the registration email.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(string.Format(WashAndGo.Properties.Settings.Default.CBCodeURL, tbSerialNumber.Text, AbRegistration.AbRegistrationFacade.GetUserEmail())));
            request.AllowAutoRedirect = true;
            // The timeout is given in milliseconds, 10 seconds being 10,000.
            request.Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;

            try
            {
                // GetResponse throws WebException for error status codes, so those replies reach
                // the catch block below.
                var responseStream = request.GetResponse().GetResponseStream();
                if (responseStream != null)
                {
                    var Result = new StreamReader(responseStream).ReadToEnd();
                    if (!string.IsNullOrWhiteSpace(Result))
                    {
                        var response = Result.JsonDeserializeFromString<ApiResponse>();
                        // Only a result of exactly 1 counts as valid; any other value sets the
                        // invalid-code message.
                        if (response.result == 1)
                        {
                            return true;
                        }
                        else
                            tbStatus.Text = "Ungültiger Freischalt-Code! Bitte überprüfen Sie Ihren Freischalt-Code und achten Sie bei der Eingabe auf die Bindestriche.";
                    }
                    else
                    {
                        tbStatus.Text = "Der Seriennummern Server lieferte eine Fehlerhafte Antwort.";
                    }
                }
                else
                    tbStatus.Text = "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
            }
            catch (System.Net.WebException exc)
            {
                HttpWebResponse wres = exc.Response as HttpWebResponse;
                // A 404 reply may still carry a JSON body, which is judged the same way as a
                // normal reply. Any other failure, or one without an HTTP response, shows the
                // connection message.
                if (wres != null && wres.StatusCode == HttpStatusCode.NotFound)
                {
                    var responseStream = wres.GetResponseStream();
                    if (wres != null)
                    {
                        var Result = new StreamReader(responseStream).ReadToEnd();
                        if (!string.IsNullOrWhiteSpace(Result))
                        {
                            var response = Result.JsonDeserializeFromString<ApiResponse>();
                            if (response.result == 1)
                            {
                                return true;
                            }
                            else
                                tbStatus.Text = "Ungültiger Freischalt-Code! Bitte überprüfen Sie Ihren Freischalt-Code und achten Sie bei der Eingabe auf die Bindestriche.";
                            return false;
                        }
                        else
                        {
                            tbStatus.Text = "Der Seriennummern Server lieferte eine Fehlerhafte Antwort.";
                            return false;
                        }
                    }
                    else
                        tbStatus.Text = "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
                    return false;
                }
                else
                    tbStatus.Text = "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
            }

            // Reached when a normal reply was empty or not valid, or when the exception was not a
            // 404.
            return false;
        }

        private void tbSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = sender as TextBox;
            if (text != null)
            {
                // A "cb-" prefix plus 9 more characters makes 12. The prefix check is
                // case-sensitive, while the comparison with the fixed code lowercases the input
                // first.
                _validKeyLength = (text.Text.Length == 12 && text.Text.StartsWith("cb-")) || text.Text.ToLowerInvariant().Equals("xpgy-nf2");
                BtnActivate.IsEnabled = _validKeyLength;
            }
        }

        private void BtnAbort_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it; Close follows as
            // well.
            DialogResult = false;
            Close();
        }

        private void SaveLicense()
        {
            // Stored under the application's local app-data path with a ".cblicense" suffix; an
            // existing file is never overwritten.
            var licenseFile = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation) + ".cblicense";
            if (!File.Exists(licenseFile))
            {
                var sha256 = new SHA256Managed();
                // SHA-256 gives 32 bytes and each becomes two lowercase hex digits, so the file
                // holds 64 characters derived from the machine name.
                var saveContent =
                    sha256.ComputeHash(Encoding.ASCII.GetBytes(Environment.MachineName),
                        0, Encoding.ASCII.GetByteCount(Environment.MachineName))
                        .Aggregate(string.Empty, (current, bit) => current + bit.ToString("x2"));
                File.WriteAllText(licenseFile, saveContent);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception from the first focus attempt is ignored.
                Focus();
            }
            catch (Exception)
            {
            }

            // IsBackground lets the process exit without waiting for this loop.
            new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        // Invoke blocks this thread until the UI thread has called Focus, and any
                        // exception is swallowed.
                        Application.Current.Dispatcher.Invoke(() => Focus());
                        Thread.Sleep(1000);
                    }
                    catch (Exception)
                    {
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The focus thread sees the cleared flag at its next check, within about a second.
            running = false;
        }
    }
}
