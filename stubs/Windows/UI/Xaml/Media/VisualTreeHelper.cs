// Stand-in for Windows.UI.Xaml.Media.VisualTreeHelper (WinRT): walks the element tree of the XAML stand-in.
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace Windows.UI.Xaml.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference is UIElement element ? element.VisualChildren.Count() : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var found = new List<UIElement>();
            Hit(subtree, intersectingPoint, found);
            return found;
        }

        private static void Hit(UIElement element, Point point, List<UIElement> found)
        {
            if (element == null || element.Visibility != Visibility.Visible || !element.IsHitTestVisible)
            {
                return;
            }
            foreach (var child in element.VisualChildren.Reverse())
            {
                Hit(child, point, found);
            }
            if (element is FrameworkElement fe && !(element is Controls.Panel panel && panel.Background == null))
            {
                var x = fe.Offset(true);
                var y = fe.Offset(false);
                if (point.X >= x && point.Y >= y && point.X < x + fe.ActualWidth && point.Y < y + fe.ActualHeight)
                {
                    found.Add(element);
                }
            }
        }
    }
}
