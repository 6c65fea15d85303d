// Stand-in for the WinRT flyouts (Windows.UI.Xaml.Controls and .Primitives): attached flyouts that hand on their owner's DataContext.
using System.Collections.Generic;
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class FlyoutBase : DependencyObject
    {
        private const string AttachedFlyoutKey = "FlyoutBase.AttachedFlyout";

        public bool IsOpen { get; private set; }

        public static FlyoutBase GetAttachedFlyout(FrameworkElement element)
        {
            return element.GetAttached<FlyoutBase>(AttachedFlyoutKey, null);
        }

        public static void SetAttachedFlyout(FrameworkElement element, FlyoutBase value)
        {
            element.SetAttached(AttachedFlyoutKey, value);
            value?.Attach(element);
        }

        public static void ShowAttachedFlyout(FrameworkElement flyoutOwner)
        {
            GetAttachedFlyout(flyoutOwner)?.ShowAt(flyoutOwner);
        }

        public void ShowAt(FrameworkElement placementTarget)
        {
            Attach(placementTarget);
            IsOpen = true;
        }

        public void Hide()
        {
            IsOpen = false;
        }

        internal virtual IEnumerable<FrameworkElement> Elements()
        {
            yield break;
        }

        private void Attach(FrameworkElement target)
        {
            InheritanceParent = target;
            foreach (var element in Elements())
            {
                element.InheritanceParent = this;
            }
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public sealed class Flyout : FlyoutBase
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> Elements()
        {
            if (Content is FrameworkElement element)
            {
                yield return element;
            }
        }
    }

    public sealed class MenuFlyout : FlyoutBase
    {
        public IList<MenuFlyoutItemBase> Items { get; } = new List<MenuFlyoutItemBase>();

        internal override IEnumerable<FrameworkElement> Elements()
        {
            return Items;
        }
    }

    public class MenuFlyoutItemBase : Control
    {
    }

    public class MenuFlyoutItem : MenuFlyoutItemBase
    {
        public string Text { get; set; }

        public event RoutedEventHandler Click;
    }
}
