namespace WashAndGo.Interfaces
{
    /// <summary>
    /// A chart tooltip that moves itself away from the pointer by the given offsets.
    /// </summary>
    public interface ICustomTooltip
    {
        double GetXOffset();
        double GetYOffset();
    }
}
