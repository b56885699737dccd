namespace WashAndGo.Interfaces
{
    /// <summary>
    /// The space of the system drive, in GB.
    /// </summary>
    public interface ISystemDriveInfo
    {
        double TotalSpace { get; }

        double FreeSpace { get; }

        double UsedSpace { get; }
    }
}
