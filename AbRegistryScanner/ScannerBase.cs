/*
 * A base class that lets subclasses raise PropertyChanged for a named property.
 */
using System.ComponentModel;
namespace AbRegistryScanner {

    public class ScannerBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or blank property name is ignored and no event fires.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName)) {
                return;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
