namespace FusionGlobal.Filter
{
    /// <summary>
    /// Path parts the scan never offers as duplicates: the folders of Windows and installed programs,
    /// and the system's own files.
    /// </summary>
    public class Blacklists
    {
        private static readonly Blacklists _blacklists = new Blacklists();

        public static Blacklists GetBlackLists()
        {
            return _blacklists;
        }

        public string[] WINDOWS_FOLDER_BLACKLIST { get; } =
        {
            ":\\Windows\\", ":\\Program Files\\", ":\\Program Files (x86)\\", ":\\ProgramData\\",
            ":\\$Recycle.Bin\\", ":\\System Volume Information\\", ":\\Recovery\\"
        };

        public string[] OTHER_BLACKLIST { get; } =
        {
            "pagefile.sys", "hiberfil.sys", "swapfile.sys"
        };
    }
}
