// Stand-in for the maker's tools library NmGui (not in this tree): one entry of the tools list, whose texts are
// read again when the language changes.
using System.ComponentModel;

namespace NmGui.Model.ValueObject
{
    public class ToolValueObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells the bindings that every text of the entry is to be read again.
        /// </summary>
        public void LanguageUpdate()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
