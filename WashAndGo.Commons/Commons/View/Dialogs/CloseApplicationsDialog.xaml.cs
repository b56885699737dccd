/*
 * Code-behind for a dialog whose dependency properties carry a title, a description, a mode and
 * one flag per browser. Its three routed-event handlers each record a choice in Result and close
 * the window. Callers read Result after the dialog closes: Close or Ignore as
 * ExternalApplicationPolicy values, or null when aborted. It also exposes a static list of ids
 * shared by all instances.
 */
using WashAndGo.Commons.Model.Enums;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;

namespace WashAndGo.Commons.View.Dialogs
{
    public partial class CloseApplicationsDialog
    {
        /// <summary>
        /// Static, so the list and its contents live for the whole process and are shared by every
        /// dialog. The getter hands out this same list, so callers add and remove ids on it
        /// directly.
        /// </summary>
        private static readonly List<long> _ignoredEmailCleanerIds = new List<long>();
        public static List<long> IgnoredEmailCleanerIds => _ignoredEmailCleanerIds;

        /// <summary>
        /// Starts as Ignore, so a dialog closed without any of the three handlers running reports
        /// Ignore rather than null.
        /// </summary>
        public ExternalApplicationPolicy? Result { get; private set; } = ExternalApplicationPolicy.Ignore;

        public CloseApplicationsDialog()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Registered with empty metadata, so each property starts at its type's default: null for
        /// the strings, false for the browser flags and the zero value for Mode. The Category and
        /// Browsable attributes show them under Common in a designer's property grid.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode), typeof(CloseApplicationMode), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public CloseApplicationMode Mode
        {
            get => (CloseApplicationMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// One bool per browser, each with the same registration pattern, so markup can set or bind
        /// the flags separately.
        /// </summary>
        public static readonly DependencyProperty ChromeProperty =
            DependencyProperty.Register(nameof(Chrome), typeof(bool), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool Chrome
        {
            get => (bool)GetValue(ChromeProperty);
            set => SetValue(ChromeProperty, value);
        }

        public static readonly DependencyProperty InternetExplorerProperty =
            DependencyProperty.Register(nameof(InternetExplorer), typeof(bool), typeof(CloseApplicationsDialog),
                new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool InternetExplorer
        {
            get => (bool)GetValue(InternetExplorerProperty);
            set => SetValue(InternetExplorerProperty, value);
        }

        public static readonly DependencyProperty FirefoxProperty =
            DependencyProperty.Register(nameof(Firefox), typeof(bool), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool Firefox
        {
            get => (bool)GetValue(FirefoxProperty);
            set => SetValue(FirefoxProperty, value);
        }

        public static readonly DependencyProperty OperaProperty =
            DependencyProperty.Register(nameof(Opera), typeof(bool), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool Opera
        {
            get => (bool)GetValue(OperaProperty);
            set => SetValue(OperaProperty, value);
        }

        public static readonly DependencyProperty SafariProperty =
            DependencyProperty.Register(nameof(Safari), typeof(bool), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool Safari
        {
            get => (bool)GetValue(SafariProperty);
            set => SetValue(SafariProperty, value);
        }

        public static readonly DependencyProperty EdgeProperty =
            DependencyProperty.Register(nameof(Edge), typeof(bool), typeof(CloseApplicationsDialog), new PropertyMetadata());
        [System.ComponentModel.Category("Common"), System.ComponentModel.Browsable(true)]
        public bool Edge
        {
            get => (bool)GetValue(EdgeProperty);
            set => SetValue(EdgeProperty, value);
        }

        #endregion

        /// <summary>
        /// Null marks an abort, distinct from both policies.
        /// </summary>
        private void AbortDialog(object sender, RoutedEventArgs e)
        {
            Result = null;
            Close();
        }

        /// <summary>
        /// Each handler sets Result before calling Close, so the value is in place when the caller
        /// resumes.
        /// </summary>
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            Result = ExternalApplicationPolicy.Close;
            Close();
        }

        private void IgnoreDialog(object sender, RoutedEventArgs e)
        {
            Result = ExternalApplicationPolicy.Ignore;
            Close();
        }
    }
}
