namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// What the main view model of the older screens shows.
    /// </summary>
    public enum WAndGoState
    {
        Result
    }
}
