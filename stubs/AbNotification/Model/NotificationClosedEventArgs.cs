// Stand-in for the maker's AbNotification library (not in this tree): which notification was closed.
using System;

namespace AbNotification.Model
{
    public class NotificationClosedEventArgs : EventArgs
    {
        public NotificationClosedEventArgs(object notification, int messageId)
        {
            Notification = notification;
            MessageId = messageId;
        }

        public object Notification { get; }
        public int MessageId { get; }
    }
}
