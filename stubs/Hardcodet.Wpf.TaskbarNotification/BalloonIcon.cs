// Stand-in for Hardcodet's WPF tray icon (not served here): the symbol of a balloon tip.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}
