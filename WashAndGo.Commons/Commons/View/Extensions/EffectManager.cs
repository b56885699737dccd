/*
 * Declares two attached properties, BorderEffect and ContentEffect, so one element can carry
 * separate values for its border and its content. Both are typed object and registered without
 * metadata, so each defaults to null and accepts any value.
 */
using System.Windows;

namespace WashAndGo.Commons.View.Extensions
{
    public static class EffectManager
    {
        public static readonly DependencyProperty BorderEffectProperty =
            DependencyProperty.RegisterAttached("BorderEffect", typeof(object), typeof(EffectManager));

        public static object GetBorderEffect(DependencyObject obj)
        {
            return obj.GetValue(BorderEffectProperty);
        }

        public static void SetBorderEffect(DependencyObject obj, object value)
        {
            obj.SetValue(BorderEffectProperty, value);
        }

        public static readonly DependencyProperty ContentEffectProperty =
            DependencyProperty.RegisterAttached("ContentEffect", typeof(object), typeof(EffectManager));

        public static object GetContentEffect(DependencyObject obj)
        {
            return obj.GetValue(ContentEffectProperty);
        }

        public static void SetContentEffect(DependencyObject obj, object value)
        {
            obj.SetValue(ContentEffectProperty, value);
        }
    }
}
