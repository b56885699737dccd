using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WashAndGo.Helper
{
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the application's GUI thread: at once when called there, otherwise
        /// waiting until the GUI thread has run it. Without an application it runs on the caller.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }
            dispatcher.Invoke(action);
        }

        /// <summary>
        /// The nearest parent of the given type in the visual tree, or null.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Finds all children of a parent of the given type and its derived types.
        /// </summary>
        /// <typeparam name="T">The type of children to look for.</typeparam>
        /// <param name="parent">The <see cref="DependencyObject"/> which should contain the children.</param>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Because this is an iterator, the null check runs on first enumeration, not at the
            // call.
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // Breadth-first, so shallower matches come first. The parent itself is never returned.
            var queue = new Queue<DependencyObject>(new[] { parent });
            while (queue.Any())
            {
                var currentDependencyObject = queue.Dequeue();
                var currentDependencyObjectChildrenCount = VisualTreeHelper.GetChildrenCount(currentDependencyObject);

                for (var index = 0; index < currentDependencyObjectChildrenCount; index++)
                {
                    var currentChild = VisualTreeHelper.GetChild(currentDependencyObject, index);
                    if (currentChild is T tChild)
                    {
                        yield return tChild;
                    }

                    // Every child is queued whether it matches or not, so matches nested inside
                    // other matches are also found.
                    queue.Enqueue(currentChild);
                }
            }
        }
    }
}
