// Stand-in for Hardcodet's WPF tray icon (not served here): the notification area is a host that is not
// here, so the icon keeps its settings and the balloon tip is dropped.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public string ToolTipText { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        public Icon Icon { get; set; }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
        }

        public void Dispose()
        {
        }
    }
}
