namespace WashAndGo.Commons.Model.Enums
{
    /// <summary>
    /// Units in ascending order; TrashSizeHelper steps from one to the next. The view models name
    /// the same units in other spellings (B, MB, Megabyte, Gigabyte): each is the same value.
    /// </summary>
    public enum DataSize
    {
        Byte,
        KByte,
        MByte,
        GByte,
        B = Byte,
        MB = MByte,
        Megabyte = MByte,
        Gigabyte = GByte
    }
}
