using System.Configuration;

namespace WashAndGo.Properties
{
    /// <summary>
    /// The program's application settings; the application's .config file can override the
    /// defaults.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The address that checks an activation code: {0} is the code, {1} the user's e-mail.
        /// The activation server is not here, so it points at this machine.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost/washandgo/cbcode?code={0}&email={1}")]
        public string CBCodeURL => (string)this["CBCodeURL"];
    }
}
