namespace WashAndGo.Dialog
{
    /// <summary>
    /// The question what to do with running browsers before a cleaning.
    /// </summary>
    public partial class CloseBrowser
    {
        /// <summary>
        /// Stored as a number in the settings, so the order must stay.
        /// </summary>
        public enum Actions
        {
            CloseBrowser,
            IgnoreBrowser
        }
    }
}
