/*
 * Declares an attached string PlaceholderText, defaulting to null, so any element can carry hint
 * text for its template to show.
 */
using System.Windows;

namespace WashAndGo.Commons.View.Extensions
{
    public static class PlaceholderManager
    {
        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.RegisterAttached("PlaceholderText", typeof(string), typeof(PlaceholderManager));
        
        public static string GetPlaceholderText(DependencyObject obj)
        {
            return (string) obj.GetValue(PlaceholderTextProperty);
        }

        public static void SetPlaceholderText(DependencyObject obj, string value)
        {
            obj.SetValue(PlaceholderTextProperty, value);
        }
    }
}
