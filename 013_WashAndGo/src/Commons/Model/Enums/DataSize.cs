namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Units in ascending order; TrashSizeHelper steps from one to the next.
    /// </summary>
    public enum DataSize
    {
        Byte,
        KByte,
        MByte,
        GByte
    }
}
