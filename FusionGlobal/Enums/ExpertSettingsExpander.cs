namespace FusionGlobal.Enums
{
    /// <summary>
    /// Expanders of the expert settings.
    /// </summary>
    public enum ExpertSettingsExpander
    {
    }
}
