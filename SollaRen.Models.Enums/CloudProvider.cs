/*
 * Lists cloud storage services; each member's number follows its order, starting from zero.
 */
namespace SollaRen.Models.Enums
{
    public enum CloudProvider
    {
        OneDrive,
        DropBox,
        OwnCloud,
        NextCloud,
        GoogleDrive,
        ICloud,
        CreativeCloud,
    }
}
