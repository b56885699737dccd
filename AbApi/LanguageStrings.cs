/*
 * Holds the API's user-visible texts as string properties on one shared object that a UI can bind
 * to. Instance creates it on first read and subscribes to CurrentLanguageChanged so that each
 * change refills the same object. Every refill or replacement raises PropertyChanged for each
 * public instance property, so bound views reread all their texts. LanguageFactory.FillInstance
 * sets the values, receiving the type, the object and Prefix.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AbSettings;
using System;

namespace AbApi
{
    public class LanguageStrings : INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to every FillInstance call together with the type and the object being filled.
        /// </summary>
        public const string Prefix = "AbCore.AbApi.";
        private static LanguageStrings _instance;

        public static LanguageStrings Instance
        {
            get
            {
                // The language-change handler is attached only here, on a read that finds no
                // instance; an instance assigned through the setter before any read skips this
                // subscription.
                if (_instance == null)
                {
                    ResetInstance();

                    G.CurrentLanguageChanged += delegate { ResetInstance(); };
                }
                return _instance;
            }
            set
            {
                // Only subscribers of the newly assigned object are notified; handlers attached to
                // a previous object get no further events from it.
                _instance = value;
                _instance.NotifyAllPropertyChanged();
            }
        }

        public static void ResetInstance()
        {
            // The existing instance is refilled, so what is bound to it follows the new language.
            if (_instance == null) _instance = new LanguageStrings();
            // On first creation the constructor has already filled the new object, so it is filled
            // a second time here before the notification.
            LanguageFactory.FillInstance(typeof(LanguageStrings), _instance, Prefix);
            _instance.NotifyAllPropertyChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers this is a no-op.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        private void NotifyAllPropertyChanged()
        {
            foreach (var item in m_properties)
                NotifyPropertyChanged(item);
        }

        /// <summary>
        /// Built by reflection for each object, before the constructor body runs, so it is ready
        /// for the first notification. The static Instance is excluded, so the list holds only the
        /// text properties.
        /// </summary>
        public string[] m_properties = (from item in typeof(LanguageStrings).GetProperties(BindingFlags.Public | BindingFlags.Instance) select item.Name).ToArray();

        public LanguageStrings()
        {
            // Calling the constructor directly also replaces the shared instance, but raises no
            // PropertyChanged.
            _instance = this;
            LanguageFactory.FillInstance(typeof(LanguageStrings), this, Prefix);
        }

        [DefaultValue("A critical error in the software requires an update. Do you want to update now?")]
        [German("Ein kritischer Fehler in dem Programm erfordert ein Update. Möchten Sie jetzt updaten?")]
        public string HardUpdate { get; set; }
        [DefaultValue("Do you want to ignore this update message in the future?")]
        [German("Wollen Sie diese Update-Nachricht in Zukunft ignorieren?")]
        public string HardUpdateIgnore { get; set; }
        [DefaultValue("Ensure that this program can access the internet, then click here to try again.")]
        [German("Bitte stellen Sie sicher, dass dieses Programm das Internet erreichen kann, klicken Sie dann auf 'Nochmal versuchen'")]
        public string EnsureInternetWorksThenTryAgain { get; set; }
        /// <summary>
        /// Has a DefaultValue but no German attribute, as does MaintainanceMessage.
        /// </summary>
        [DefaultValue("Ignore this type of notification")]
        public string IgnoreThisTypeOfNotification { get; set; }
        [DefaultValue("New Version")]
        [German("Neue Version")]
        public string NeueVersion { get; set; }
        [German("Jetzt das Programm beenden und das Update herunterladen und installieren")]
        [DefaultValue("Close the program, download the update and install it")]
        public string InstallButtonTooltip { get; set; }
        [German("Update installieren")]
        [DefaultValue("Install")]
        public string InstallUpdate { get; set; }
        /// <summary>
        /// Format text: callers must supply the version, e.g. string.Format with "2.1" gives
        /// "Ignore version 2.1 when automatically looking for updates".
        /// </summary>
        [DefaultValue("Ignore version {0} when automatically looking for updates")]
        [German("Version {0} ignorieren, wenn automatisch nach Updates gesucht wird")]
        public string IgnoreVersionXwhenLookingForAutoUpdates { get; set; }
        [DefaultValue("Please confirm")]
        [German("Bitte bestätigen Sie")]
        public string ConfirmAction { get; set; }
        [German("Browser öffnen, um die Datei aus dem Login-Bereich herunterzuladen")]
        [DefaultValue("Open a browser to download the file from login area")]
        public string DownloadFromLoginAreaTooltip { get; set; }
        [German("Zum Login-Bereich")]
        [DefaultValue("Go to web-login")]
        public string GoToWebLoginArea { get; set; }
        [DefaultValue("Language files were updated!")]
        [German("Die Sprachdateien wurde aktualisiert!")]
        public string LanguageFileUpdated { get; set; }
        [German("Problem beim Zugriff auf das Internet. Vielleicht ein Firewall-Problem?")]
        [DefaultValue("Problem accessing the internet - did you prevent access to the internet with a firewall?")]
        public string NetworkIssueText { get; set; }
        [DefaultValue("The service is under maintenance at the moment. Please try again later.")]
        public string MaintainanceMessage { get; set; }
    }
}
