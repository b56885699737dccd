namespace FusionGlobal.Enums
{
    /// <summary>
    /// How much space a duplicate block frees when cleaned.
    /// </summary>
    public enum SavingPotential
    {
        High,
        Medium,
        Low
    }
}
