/*
 * Lazily searches a XAML visual tree breadth-first from a start element and yields each element of
 * the requested type, the start included.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using System.Collections.Generic;
using Windows.UI.Xaml.Controls;

namespace PerfectTube.Helpers
{
    public static class VisualTree
    {
        public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject start) where T : class
        {
            // The queue gives breadth-first order, so all of a parent's children are yielded
            // before any grandchildren.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(start);

            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                if (current is T)
                {
                    yield return current as T;
                }

                // Children are enqueued whether or not current matched, so matches nested inside a
                // match are found too.
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    queue.Enqueue(VisualTreeHelper.GetChild(current, i));
                }
            }
        }
    }
}
