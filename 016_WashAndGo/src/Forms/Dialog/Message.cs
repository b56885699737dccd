namespace WashAndGo.Forms.Dialog
{
    /// <summary>
    /// A message of the older cleaner form's dialogs; the older screens name it and take nothing
    /// from it.
    /// </summary>
    public class Message
    {
    }
}
