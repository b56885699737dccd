// Stand-in for the maker's AbGui library (not in this tree): shows one balloon at a time in a popup at the bottom right of the work area.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace AbGui.Controls.NotifyIcon
{
    public class NotificationScheduler
    {
        private readonly Queue<Tuple<Popup, int>> _waiting = new Queue<Tuple<Popup, int>>();
        private Popup _open;
        private DispatcherTimer _timer;

        public static NotificationScheduler Instance { get; } = new NotificationScheduler();

        /// <summary>
        /// Shows balloon for timeout milliseconds, or until it is closed when timeout is 0. A
        /// balloon that waits for the open one is shown after it; otherwise it replaces it.
        /// </summary>
        public void Balloon(UIElement balloon, int timeout, PopupAnimation animation, bool waitForOpenBalloon)
        {
            var popup = new Popup { Child = balloon, PopupAnimation = animation, AllowsTransparency = true, Placement = PlacementMode.AbsolutePoint, StaysOpen = true };
            if (_open != null && waitForOpenBalloon)
            {
                _waiting.Enqueue(Tuple.Create(popup, timeout));
                return;
            }

            Hide();
            Show(popup, timeout);
        }

        public void CloseBalloon()
        {
            Hide();
            if (_waiting.Count > 0)
            {
                var next = _waiting.Dequeue();
                Show(next.Item1, next.Item2);
            }
        }

        private void Show(Popup popup, int timeout)
        {
            popup.Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            popup.HorizontalOffset = SystemParameters.WorkArea.Right - popup.Child.DesiredSize.Width;
            popup.VerticalOffset = SystemParameters.WorkArea.Bottom - popup.Child.DesiredSize.Height;
            popup.IsOpen = true;
            _open = popup;
            if (timeout > 0)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout) };
                _timer.Tick += (sender, e) => CloseBalloon();
                _timer.Start();
            }
        }

        private void Hide()
        {
            _timer?.Stop();
            _timer = null;
            if (_open != null)
                _open.IsOpen = false;
            _open = null;
        }
    }
}
