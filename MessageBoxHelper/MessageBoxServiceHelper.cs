/*
 * Holds a shared static IMessageBoxService that stays null until assigned.
 */
namespace MessageBoxHelper
{
    public static class MessageBoxServiceHelper
    {
        public static IMessageBoxService Instance { get; set; }
    }
}
