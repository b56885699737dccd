namespace WashAndGo.Commons.Interfaces
{
    /// <summary>
    /// A view that shows its overlay while ShowDialog is true.
    /// </summary>
    public interface IDialogHost
    {
        bool ShowDialog { get; set; }
    }
}
