// Stand-in for the maker's AbNotification library (not in this tree): a plain notification.
using AbNotification.Interface;

namespace AbNotification.ViewModel.ViewModels
{
    public class NotificationViewModel : INotificationViewModel
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }
}
