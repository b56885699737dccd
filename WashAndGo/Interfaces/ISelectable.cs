namespace WashAndGo.Interfaces
{
    /// <summary>
    /// An item the user can select or deselect.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
