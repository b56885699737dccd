// Stand-in for the maker's AbNotification library (not in this tree): a notification with its own view.
namespace AbNotification.Interface
{
    public interface ICustomNotification
    {
    }
}
