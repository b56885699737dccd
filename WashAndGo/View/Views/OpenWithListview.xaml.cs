/*
 * Code-behind for a user control that keeps a placeholder prompt in a search text box, taken from
 * the application resources. One handler clears that prompt, and another restores it when the view
 * model's search string is blank. FindParent is a separate helper that walks up the visual tree to
 * the nearest ancestor of a requested type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WashAndGo.ViewModel.ViewModels;
using System.Windows.Media;

namespace WashAndGo.View.Views
{
    /// <summary>
    /// Interaction logic.
    /// </summary>
    public partial class OpenWithListView : UserControl
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public OpenWithListView()
        {
            InitializeComponent();
        }

        private void ResetText(object sender, RoutedEventArgs eventArgs)
        {
            var textBox = (TextBox)sender;
            // Clears only when the current text equals the resource prompt, so anything the user
            // typed is kept.
            if (textBox != null && textBox.Text.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as String))
            {
                textBox.Text = String.Empty;
            }
        }

        private void SetText(object sender, RoutedEventArgs eventArgs)
        {
            var textBox = (TextBox)sender;
            if (textBox != null)
            {
                // The prompt is restored only when the DataContext is an OpenWithViewModel whose
                // SearchString is null, empty or whitespace; with any other DataContext the text
                // is left alone.
                if (OWView.DataContext is OpenWithViewModel vm && string.IsNullOrWhiteSpace(vm.SearchString))
                {
                    textBox.Text = Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as String;
                }
            }
        }

        /// <summary>
        /// Search parent.
        /// </summary>
        /// <typeparam name="T">What</typeparam>
        /// <param name="child">Child</param>
        /// <returns>Returns parent or null</returns>
        public T FindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            try
            {
                DependencyObject parent = VisualTreeHelper.GetParent(child);

                if (parent == null)
                {
                    return null;
                }

                // Recursion moves one parent up per call and returns the first ancestor assignable
                // to T, or null once the root is passed.
                T parentOfObject = (parent as T);
                if (null != parentOfObject)
                {
                    return parentOfObject;
                }

                return FindParent<T>(parent);
            }
            catch (Exception)
            {
                // ignored
            }

            // Any exception thrown during the walk gives null, the same result as reaching the
            // root.
            return null;
        }
    }
}
