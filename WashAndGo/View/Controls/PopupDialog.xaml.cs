/*
 * A user control that shows a message with two commands and reports the user's choice as a
 * MessageBoxResult through the ButtonClicked event. Message and Callback are dependency
 * properties, so XAML can bind them. Both constructors call InitCommands after
 * InitializeComponent, and that call is what sets the two command properties. The execute command
 * runs the callback and then raises OK, while the close command raises only Cancel.
 */
using AbCommons.Commands;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Interaction logic for PopupDialog.xaml
    /// </summary>
    public partial class PopupDialog : UserControl, INotifyPropertyChanged, IAbMessageBoxResultCommand
    {
        #region Properties
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(PopupDialog), new PropertyMetadata(string.Empty, null));

        /// <summary>
        /// With the default null, ExecuteAction runs no callback and just raises OK.
        /// </summary>
        public static readonly DependencyProperty CallbackProperty = DependencyProperty.Register("Callback", typeof(System.Action), typeof(PopupDialog), new PropertyMetadata(null));

        /// <summary>
        /// DontShowAgain is a plain field with change notification rather than a dependency
        /// property, and its setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        private bool _dontShowAgain;
        public bool DontShowAgain
        {
            get
            {
                return _dontShowAgain;
            }
            set
            {
                _dontShowAgain = value;
                this.InvokePropertyChanged();
            }
        }

        public System.Action Callback
        {
            get { return (System.Action)GetValue(CallbackProperty); }
            set { SetValue(CallbackProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public ICommand CloseDialogCommand { get; private set; }

        public ICommand ExecuteActionCommand { get; private set; }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling member's name, so DontShowAgain's setter reports
        /// "DontShowAgain" without passing a literal.
        /// </summary>
        protected void InvokePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Event raised by ButtonOK/Cancel in AbMessageBox
        /// </summary>
        public event ButtonClicked ButtonClicked;

        public PopupDialog()
        {
            InitializeComponent();

            this.InitCommands();
        }

        public PopupDialog(string message, System.Action callback)
        {
            InitializeComponent();
            Message = message;
            Callback = callback;
            this.InitCommands();
        }

        private void InitCommands()
        {
            CloseDialogCommand = new RelayCommand(CloseDialog);
            ExecuteActionCommand = new RelayCommand(ExecuteAction);
        }

        private void CloseDialog(object obj)
        {
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel));
        }

        private void ExecuteAction(object obj)
        {
            // The callback runs before OK is raised, so it finishes while the dialog is still
            // shown; if it throws, ButtonClicked is not raised.
            Callback?.Invoke();
            // Close dialog
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
        }
    }
}
