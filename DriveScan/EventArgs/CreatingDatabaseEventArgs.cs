using DriveScan.DB;

namespace DriveScan.EventArgs
{
    /// <summary>
    /// Progress of a store while it is being filled: the store, the number of files written so far
    /// and the path written last.
    /// </summary>
    public class CreatingDatabaseEventArgs : System.EventArgs
    {
        public CreatingDatabaseEventArgs(IDatabase sender, long numberOfFilesScanned, string pathCurrentlyScanned)
        {
            Sender = sender;
            NumberOfFilesScanned = numberOfFilesScanned;
            PathCurrentlyScanned = pathCurrentlyScanned;
        }

        public IDatabase Sender { get; }
        public long NumberOfFilesScanned { get; }
        public string PathCurrentlyScanned { get; }
    }
}
