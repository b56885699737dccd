/*
 * A two-state switch control whose state lives in the IsOn dependency property. OnActive and
 * OffActive are read-only views of IsOn that the markup can bind to, so the control implements
 * INotifyPropertyChanged to announce them. Changes can come from the two button click handlers,
 * the IsOn setter, or a binding writing the dependency property directly. Each of these paths
 * raises change notices for both derived properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.View.Controls
{
    public partial class OnOffButton : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false, so a new control shows the off state until IsOn is set.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register("IsOn",
            typeof(bool),
            typeof(OnOffButton),
            new UIPropertyMetadata(false, IsOnPropertyChangeCallback));

        public OnOffButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings and styles write the dependency property without calling the IsOn setter,
        /// so this callback is what keeps OnActive and OffActive in step in that case.
        /// </summary>
        private static void IsOnPropertyChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var userControl = d as OnOffButton;
            userControl?.OnPropertyChanged(nameof(OnActive));
            userControl?.OnPropertyChanged(nameof(OffActive));
        }

        #region Properties

        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            // A call through this setter can announce OnActive and OffActive twice, once from the
            // change callback and once here; both notices carry the same values.
            set
            {
                SetValue(IsOnProperty, value);
                OnPropertyChanged(nameof(OnActive));
                OnPropertyChanged(nameof(OffActive));
            }
        }


        /// <summary>
        /// This is always the opposite of OnActive, so at any time exactly one of the two is true.
        /// </summary>
        public bool OffActive => IsOn == false;

        public bool OnActive => IsOn;

        #endregion


        private void OnButton_Click(object sender, RoutedEventArgs e)
        {
            IsOn = true;
            OnPropertyChanged(nameof(OnActive));
            OnPropertyChanged(nameof(OffActive));
        }

        private void OffButton_Click(object sender, RoutedEventArgs e)
        {
            IsOn = false;
            OnPropertyChanged(nameof(OnActive));
            OnPropertyChanged(nameof(OffActive));
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
