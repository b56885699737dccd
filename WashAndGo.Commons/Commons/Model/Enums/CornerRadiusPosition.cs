namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Exactly two values, with no member for both sides or for none.
    /// </summary>
    public enum CornerRadiusPosition
    {
        Left,
        Right
    }
}
