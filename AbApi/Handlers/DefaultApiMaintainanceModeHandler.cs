/*
 * Shows a server message as a tray balloon on the UI thread. "showUi" allows the display, together
 * with the caller's UiNotifications flag or a "hard"/"force" override. "url" with "buttontext"
 * adds a button that opens the link and closes the balloon. "ignorekey" sets an ignore key.
 * "timeskey" with "showOnlyTimes" limits how often the message appears, using a counter kept in
 * the settings store. If building the balloon throws, a plain message box is shown instead.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using AbCommons.Internet;
using AbGui;
using AbGui.Commands;
using AbGui.Controls.NotifyIcon;
using AbGui.NotifyIcon;
using AbSettings;

namespace AbApi.Handlers
{
    public class DefaultApiMaintainanceModeHandler
    {
        public virtual void HandleElementMaintainanceMode(object sender, XElement xml)
        {
            // api is read only after the showUi attribute is found, since the condition stops
            // evaluating before that point otherwise.
            var api = sender as AbApiCall;
            
           
            if ( xml.Attribute("showUi") != null && (api.UiNotifications || xml.Attribute("hard") != null || xml.Attribute("force") != null))
            {
                var msg = xml.Value;

                // An empty or whitespace body falls back to the localized default maintenance
                // text.
                if (string.IsNullOrWhiteSpace(msg)) msg = LanguageStrings.Instance.MaintainanceMessage;

                // The popup is built in a queued dispatcher callback, because WPF controls belong
                // to the UI thread. BeginInvoke returns at once, so errors are handled only by the
                // catch inside the callback.
                Application.Current.Dispatcher.BeginInvoke(
                    new System.Threading.ThreadStart(()=>
                        {
                            try
                            {

                                var defaultNotificationPopup = new AbGui.NotifyIcon.DefaultNotificationPopup();
                                var bm = new BalloonModel();
                                bm.Text = msg;
                                bm.IsMainButtonVisible = false;
                                if (xml.Attribute("url") != null)
                                {

                                    var url = xml.Attribute("url").Value;
                                    // The URL counts as valid only if the Uri constructor parses
                                    // it. An invalid URL just leaves out the button, and the
                                    // balloon still shows.
                                    var pok = true;
                                    try
                                    {
                                        new Uri(url);
                                    }
                                    catch (Exception)
                                    {
                                        pok = false;
                                    }

                                    if (pok)
                                    {
                                        if (xml.Attribute("buttontext") != null) //if button text does not exist, it won't be used - there needs to consiusly declared button
                                        {
                                            bm.IsMainButtonVisible = true;
                                            bm.ButtonText = xml.Attribute("buttontext").Value;
                                            bm.ButtonCommand = new DelegateCommand(parameter =>
                                                                                       {
                                                                                           InternetTools.OpenURL(url);
                                                                                           AbGui.Controls.NotifyIcon.NotificationScheduler.Instance.CloseBalloon();
                                                                                       }
                                                    );
                                        }
                                    }
                                }

                                if (xml.Attribute("ignorekey") != null &&
                                    !string.IsNullOrEmpty(xml.Attribute("ignorekey").Value))
                                {
                                    // For example, ignorekey "x" becomes "TextMessageIgnore.x".
                                    bm.UniqueIgnoreKey = "TextMessageIgnore." + xml.Attribute("ignorekey").Value; 
                                }


                                // -2 means no counter is in use. The count is saved later only if
                                // it ends up positive.
                                int timesShowed = -2;
                                string timeskey = null;
                                if (xml.Attribute("timeskey") != null)
                                {
                                    timeskey = "TextMessageTimesKey."+xml.Attribute("timeskey").Value;

                                    // An empty timeskey value still sets timeskey, but no counting
                                    // happens. timesShowed stays -2, so nothing is saved.
                                    if (!string.IsNullOrEmpty(xml.Attribute("timeskey").Value))
                                    {
                                        if (xml.Attribute("showOnlyTimes") != null &&
                                            !string.IsNullOrEmpty(xml.Attribute("showOnlyTimes").Value))
                                        {
                                            var showonlytimes = -1;
                                            try
                                            {
                                                // A non-numeric limit leaves showonlytimes at -1.
                                                // That turns off the cap, but shows are still
                                                // counted.
                                                showonlytimes = Int32.Parse(xml.Attribute("showOnlyTimes").Value);
                                            }
                                            catch (Exception) { }

                                             timesShowed = AbSettings.G.Store.Get<int>(timeskey, -2);
                                            // With showOnlyTimes="3" and a stored count of 3, the
                                            // callback returns without showing. With a stored
                                            // count of 2, it shows and saves 3.
                                            if (showonlytimes >= 0 && timesShowed >= showonlytimes)
                                            {
                                                return;
                                            }
                                            // The default of -2 means never shown. It is raised to
                                            // 0 so that this show counts as 1.
                                            if (timesShowed < 0) timesShowed = 0;
                                            timesShowed++;

                                        }
                                    }
                                }

                                defaultNotificationPopup.DataContext = bm;
                                NotificationScheduler.Instance.Balloon(defaultNotificationPopup, 0,
                                                                       PopupAnimation.Slide, false);
                                // The count is saved only after Balloon returns. If an earlier
                                // step throws, the stored count stays as it was.
                                if (timeskey != null && timesShowed > 0)
                                    AbSettings.G.Store.Set<int>(timeskey,timesShowed );
                            }
                            catch (Exception)
                            {
                              // Falls back to a plain message box.
                              MessageBox.Show(msg, AbSettings.G.S.AppName);
                            }
                        }
                        ));
            }
            else
            {
                // When display is not allowed, the message text is only written to the log.
                AbSettings.G.log("UINotifications off: TextMessage from API: " + xml.Value);
            }
        }
    }
}
