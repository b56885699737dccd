/*
 * Declares an attached bool ShowBadge, default false, that any element can carry and styles or
 * templates can read; the Get/Set pair follows WPF's naming rule so XAML can set
 * BadgeManager.ShowBadge.
 */
using System.Windows;

namespace WashAndGo.Commons.View.Extensions
{
    public static class BadgeManager
    {
        public static readonly DependencyProperty ShowBadgeProperty =
            DependencyProperty.RegisterAttached("ShowBadge", typeof(bool), typeof(BadgeManager),
                new PropertyMetadata(false));
        public static bool GetShowBadge(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowBadgeProperty);
        }
        public static void SetShowBadge(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowBadgeProperty, value);
        }
    }
}
