/*
 * Attached properties let a WPF element take its visual state groups from a DataTemplate.
 * VisualStateGroupTemplate only stores a template and has no change callback. Setting
 * VisualStateFromTemplate runs a callback that instantiates the template and takes the groups from
 * the template's root. Those groups then replace the element's own groups, and the element's
 * layout is updated. GetOverWidth reads the same VisualStateGroupTemplate value as
 * GetVisualStateGroupTemplate.
 */
using System.Collections;
using System.Windows;

namespace WashAndGo.Commons.Helpers
{
    public class VisualStateExtensions : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupTemplateProperty =
            DependencyProperty.RegisterAttached(
                "VisualStateGroupTemplate",
                typeof(DataTemplate),
                typeof(VisualStateExtensions),
                new PropertyMetadata(null));

        public static void SetVisualStateGroupTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateGroupTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateGroupTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateGroupTemplateProperty);
        }

        public static DataTemplate GetOverWidth(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateGroupTemplateProperty);
        }

        public static readonly DependencyProperty VisualStateFromTemplateProperty =
            DependencyProperty.RegisterAttached(
                "VisualStateFromTemplate",
                typeof(DataTemplate),
                typeof(VisualStateExtensions),
                new PropertyMetadata(null, VisualStateFromTemplateChanged));

        public static void SetVisualStateFromTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateFromTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateFromTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateFromTemplateProperty);
        }

        /// <summary>
        /// Runs on each change of VisualStateFromTemplate, including the first assignment in
        /// markup.
        /// </summary>
        private static void VisualStateFromTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not FrameworkElements are ignored without error.
            FrameworkElement control = d as FrameworkElement;
            if (control != null)
            {
                IList visualGroups = VisualStateManager.GetVisualStateGroups(control);

                // A cleared template leaves the element's groups as they are.
                if (visualGroups != null && e.NewValue != null)
                {
                    // LoadContent builds a fresh instance of the template's root, and the cast
                    // throws if that root is not a FrameworkElement.
                    IList newStates = VisualStateManager.GetVisualStateGroups((FrameworkElement)((DataTemplate)e.NewValue).LoadContent());

                    // A template whose root has no groups leaves the element's existing groups
                    // unchanged.
                    if (newStates != null && newStates.Count > 0)
                    {
                        // The existing groups are replaced, not merged with the new ones.
                        visualGroups.Clear();
                        foreach (object group in newStates)
                        {
                            visualGroups.Add(group);
                        }
                    }
                }

                // This runs even when no groups were replaced.
                control.UpdateLayout();
            }
        }
    }
}
