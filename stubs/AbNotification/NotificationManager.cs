// Stand-in for the maker's AbNotification library (not in this tree): the desktop notification popup is
// not here, so notifications wait in a queue and the first one counts as shown until it is cleared.
using System;
using System.Collections.Generic;
using AbNotification.Interface;
using AbNotification.Model;

namespace AbNotification
{
    public class NotificationManager
    {
        private readonly Queue<(object notification, int messageId)> _notifications = new Queue<(object, int)>();

        public event EventHandler<NotificationClosedEventArgs> NotificationClosed;

        public void AddNotification(INotificationViewModel notification, int? duration, int messageId)
        {
            _notifications.Enqueue((notification, messageId));
        }

        public void AddNotification(ICustomNotification notification, int? duration, int messageId)
        {
            _notifications.Enqueue((notification, messageId));
        }

        public void ClearCurrentNotification()
        {
            if (_notifications.Count > 0)
            {
                var (notification, messageId) = _notifications.Dequeue();
                NotificationClosed?.Invoke(this, new NotificationClosedEventArgs(notification, messageId));
            }
        }
    }
}
