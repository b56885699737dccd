/*
 * Declares attached properties that size, supply and place a glyph on any element. Width and
 * height default to 16, the template is an untyped object defaulting to null, and the dock side
 * defaults to Left. Styles and templates read them through the Get methods or through bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Commons.View.Extensions
{
    public static class GlyphManager
    {
        /// <summary>
        /// The default is written 16.0 because WPF requires a default value of exactly the
        /// property's type; an int 16 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty GlyphWidthProperty =
            DependencyProperty.RegisterAttached("GlyphWidth", typeof(double), typeof(GlyphManager),
                new PropertyMetadata(16.0));
        public static double GetGlyphWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(GlyphWidthProperty);
        }
        public static void SetGlyphWidth(DependencyObject obj, double value)
        {
            obj.SetValue(GlyphWidthProperty, value);
        }

        public static readonly DependencyProperty GlyphHeightProperty =
            DependencyProperty.RegisterAttached("GlyphHeight", typeof(double), typeof(GlyphManager),
                new PropertyMetadata(16.0));
        public static double GetGlyphHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(GlyphHeightProperty);
        }
        public static void SetGlyphHeight(DependencyObject obj, double value)
        {
            obj.SetValue(GlyphHeightProperty, value);
        }

        public static readonly DependencyProperty GlyphTemplateProperty =
            DependencyProperty.RegisterAttached("GlyphTemplate", typeof(object), typeof(GlyphManager));
        public static object GetGlyphTemplate(DependencyObject obj)
        {
            return obj.GetValue(GlyphTemplateProperty);
        }
        public static void SetGlyphTemplate(DependencyObject obj, object value)
        {
            obj.SetValue(GlyphTemplateProperty, value);
        }

        /// <summary>
        /// Dock values come from System.Windows.Controls, so the glyph can be placed on any of four
        /// sides; Left applies when nothing is set.
        /// </summary>
        public static readonly DependencyProperty GlyphDockProperty =
            DependencyProperty.RegisterAttached("GlyphDock", typeof(Dock), typeof(GlyphManager),
                new PropertyMetadata(Dock.Left));
        public static Dock GetGlyphDock(DependencyObject obj)
        {
            return (Dock) obj.GetValue(GlyphDockProperty);
        }
        public static void SetGlyphDock(DependencyObject obj, Dock value)
        {
            obj.SetValue(GlyphDockProperty, value);
        }
    }
}
