namespace WashAndGo.Dialog
{
    /// <summary>
    /// The question what to do with running e-mail programs before a cleaning.
    /// </summary>
    public partial class CloseEmailClient
    {
        /// <summary>
        /// Stored as a number in the settings, so the order must stay.
        /// </summary>
        public enum Actions
        {
            CLOSE_EMAIL_CLIENT,
            IGNORE_EMAIL_CLIENT
        }
    }
}
