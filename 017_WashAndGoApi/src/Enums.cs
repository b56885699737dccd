namespace WashAndGo.Api
{
    /// <summary>
    /// Different StatusTypes for the Protocol file
    /// </summary>
    public enum StatusTypes
    {
        NotStarted,
        Started,
        Done,
        Error
    };

    /// <summary>
    /// All implemented types of Protocol
    /// </summary>
    public enum ProtocolsType
    {
        /// <summary>
        /// Protocol as a PDF-file
        /// </summary>
        PDF,
        /// <summary>
        /// Protocol as a TEXT-file
        /// </summary>
        TEXT,
        /// <summary>
        /// Protocol as a NO_PROTOCOL-file
        /// </summary>
        NO_PROTOCOL
    };
}
