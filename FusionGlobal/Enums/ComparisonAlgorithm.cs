namespace FusionGlobal.Enums
{
    /// <summary>
    /// How the contents of files of equal size are compared.
    /// </summary>
    public enum ComparisonAlgorithm
    {
        MD5,
        SHA256,
        ByteByByte
    }
}
