namespace FusionGlobal.Models
{
    /// <summary>
    /// Whose access rule a FileAccessPriority was rated from.
    /// </summary>
    public enum FileAccessRole
    {
        CurrentUser,
        User,
        Administrator
    }
}
