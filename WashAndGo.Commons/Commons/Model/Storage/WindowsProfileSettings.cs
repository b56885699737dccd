namespace WashAndGo.Commons.Model.Storage
{
    /// <summary>
    /// The user's own profile picture and name; null keeps the Windows profile's.
    /// </summary>
    public class WindowsProfileSettings
    {
        public string Image { get; set; }
        public string FullName { get; set; }
    }
}
