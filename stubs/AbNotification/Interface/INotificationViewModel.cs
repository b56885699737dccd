// Stand-in for the maker's AbNotification library (not in this tree): the content of a notification.
namespace AbNotification.Interface
{
    public interface INotificationViewModel
    {
    }
}
