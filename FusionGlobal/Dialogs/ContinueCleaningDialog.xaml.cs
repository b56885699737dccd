/*
 * A modal yes/no prompt window whose texts, button labels and No-button visibility are WPF
 * dependency properties, and whose buttons invoke RelayCommands that call Yes and No. The
 * constructor registers the string and visibility properties on first use and seeds their defaults
 * from the given resource dictionary, title and description. It then creates the commands and
 * loads the markup. A button press records Result, sets DialogResult and closes the window; any
 * other close goes through dialog_Closing, which records Cancel. Every shown path sets
 * DialogResult to true, so callers must read Result to learn the answer.
 */
using AbCommons.Commands;
using System.Windows;
using System.Windows.Controls;

namespace FusionGlobal.Dialogs
{
    /// <summary>
    /// Interaction logic for ContinueCleaningDialog.xaml
    /// </summary>
    public partial class ContinueCleaningDialog : Window
    {
        /// <summary>
        /// Set by Yes and No before they close the window, so dialog_Closing can tell a button
        /// press from any other close and leave their Result alone.
        /// </summary>
        bool ClosedByCode = false;

        /// <summary>
        /// These six are registered in the constructor rather than in static initializers because
        /// their defaults come from constructor arguments. The null-coalescing there registers each
        /// one only once per process, since registering the same name twice on this owner type
        /// throws.
        /// </summary>
        public static DependencyProperty DialogTitleProperty { get; private set; } = null;
        public static DependencyProperty DialogDescriptionProperty { get; private set; } = null;
        public static DependencyProperty OperationLabelProperty { get; private set; } = null;
        public static DependencyProperty NoVisibilityProperty { get; private set; } = null;
        public static DependencyProperty NoLabelProperty { get; private set; } = null;
        public static DependencyProperty YesLabelProperty { get; private set; } = null;

        /// <summary>
        /// The two command properties have no default and are registered once, when the type is
        /// first used; the constructor fills them for each instance.
        /// </summary>
        public static readonly DependencyProperty YesCommandProperty =
                                                        DependencyProperty.Register("YesCommand", typeof(System.Windows.Input.ICommand),
                                                                       typeof(ContinueCleaningDialog));
        public static readonly DependencyProperty NoCommandProperty =
                                                        DependencyProperty.Register("NoCommand", typeof(System.Windows.Input.ICommand), 
                                                                       typeof(ContinueCleaningDialog));

        public string OperationLabel
        {
            get { return (string)GetValue(OperationLabelProperty); }
            set { SetValue(OperationLabelProperty, value); }
        }
        public string NoLabel
        {
            get { return (string)GetValue(NoLabelProperty); }
            set { SetValue(NoLabelProperty, value); }
        }
        public string YesLabel
        {
            get { return (string)GetValue(YesLabelProperty); }
            set { SetValue(YesLabelProperty, value); }
        }
        public System.Windows.Input.ICommand NoCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NoCommandProperty); }
            set { SetValue(NoCommandProperty, value); }
        }
        public System.Windows.Input.ICommand YesCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(YesCommandProperty); }
            set { SetValue(YesCommandProperty, value); }
        }
        public Visibility NoVisibility
        {
            get { return (Visibility)GetValue(NoVisibilityProperty); }
            set { SetValue(NoVisibilityProperty, value); }
        }
        public string DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); }
            set { SetValue(DialogTitleProperty, value); }
        }
        public string DialogDescription
        {
            get { return (string)GetValue(DialogDescriptionProperty); }
            set { SetValue(DialogDescriptionProperty, value); }
        }
        /// <summary>
        /// Stays None until a button or a close sets it. Retry and Ignore are never assigned by
        /// this class.
        /// </summary>
        public Results Result { get; private set; } = Results.None;
        public enum Results
        {
            Retry,
            Cancel,
            Ignore,
            Yes,
            No,
            None
        }

        public ContinueCleaningDialog(ResourceDictionary resources, string title, string description)
        {
            // Defaults come from the resources, title and description passed to the first instance
            // only, and later instances reuse that metadata. Title and description are therefore
            // also assigned per instance below, while the labels keep the first instance's
            // resource strings unless they are set through their properties.
            OperationLabelProperty = OperationLabelProperty ?? 
                                     DependencyProperty.Register("OperationLabel", typeof(string), 
                                     typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.Ignore"]));

            NoVisibilityProperty = NoVisibilityProperty ??
                                   DependencyProperty.Register("NoVisibility", typeof(Visibility),
                                   typeof(ContinueCleaningDialog), new PropertyMetadata(Visibility.Visible));

            NoLabelProperty = NoLabelProperty ??
                                     DependencyProperty.Register("NoLabel", typeof(string),
                                     typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.No"]));

            YesLabelProperty = YesLabelProperty ??
                                DependencyProperty.Register("YesLabel", typeof(string),
                                typeof(ContinueCleaningDialog), new PropertyMetadata((string)resources["FileFusion.Actions.Yes"]));

            DialogTitleProperty = DialogTitleProperty ??
                                  DependencyProperty.Register("DialogTitle", typeof(string),
                                  typeof(ContinueCleaningDialog), new PropertyMetadata(title));

            DialogDescriptionProperty = DialogDescriptionProperty ??
                                        DependencyProperty.Register("DialogDescription", typeof(string),
                                        typeof(ContinueCleaningDialog), new PropertyMetadata(description));

            DialogTitle = title;
            DialogDescription = description;

            // Each instance gets its own commands, which route the two button clicks to No and Yes
            // below.
            NoCommand = new RelayCommand(No);
            YesCommand = new RelayCommand(Yes);
            InitializeComponent();
        }
        /// <summary>
        /// Order matters: ClosedByCode is set before DialogResult and Close because both can raise
        /// Closing on a modal window. If it were set later, dialog_Closing would overwrite Result
        /// with Cancel.
        /// </summary>
        private void No(object o)
        {
            ClosedByCode = true;
            this.Result = Results.No;
            DialogResult = true;
            Close();
        }
        private void Yes(object o)
        {
            ClosedByCode = true;
            this.Result = Results.Yes;
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Runs for every close, including those started by Yes and No. When no button started the
        /// close it records Cancel, so closing the window counts as a cancel rather than leaving
        /// Result at None.
        /// </summary>
        private void dialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ClosedByCode)
            {
                this.Result = Results.Cancel;
                DialogResult = true;
            }
        }
    }
}
