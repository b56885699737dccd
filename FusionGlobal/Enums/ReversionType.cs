namespace FusionGlobal.Enums
{
    /// <summary>
    /// How replaced duplicates are undone.
    /// </summary>
    public enum ReversionType
    {
    }
}
