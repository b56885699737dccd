// Stand-in for the maker's AbDefault library (not in this tree): what the settings screen's base needs of the
// application's settings: they tell their changes and save themselves.
using System.ComponentModel;

namespace AbDefault
{
    public interface ISettings : INotifyPropertyChanged
    {
        void Save();
    }
}
