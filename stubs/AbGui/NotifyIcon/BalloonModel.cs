// Stand-in for the maker's AbGui library (not in this tree): what a notification balloon shows.
using System.Windows.Input;

namespace AbGui.NotifyIcon
{
    public class BalloonModel
    {
        public string Text { get; set; }

        public bool IsMainButtonVisible { get; set; }

        public string ButtonText { get; set; }

        public ICommand ButtonCommand { get; set; }

        /// <summary>
        /// The key under which the user can ignore this kind of notification.
        /// </summary>
        public string UniqueIgnoreKey { get; set; }
    }
}
