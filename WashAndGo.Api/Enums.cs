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
        NO_PROTOCOL,
        /// <summary>
        /// The older settings' names of the three, kept there as the numbers 0 to 2
        /// </summary>
        Days = 0,
        Counter = 1,
        No = 2
    };
}
