namespace WashAndGo.Dialog.CB
{
    /// <summary>
    /// The activation server's answer to a code: result is 1 for a valid code.
    /// </summary>
    public class ApiResponse
    {
        public int result { get; set; }
    }
}
