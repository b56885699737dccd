/*
 * Base user control that adds a bindable string Title dependency property for pages deriving from
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.View.Views
{
    public class PageBase : UserControl
    {
        public static DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PageBase));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                SetValue(TitleProperty, value);
            }
        }
    }
}
