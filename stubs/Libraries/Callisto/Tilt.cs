// Stand-in for Callisto.Effects.Tilt (Callisto toolkit): the tilt attached properties, kept on the element.
using Windows.UI.Xaml;

namespace Callisto.Effects
{
    public static class Tilt
    {
        public static readonly DependencyProperty IsTiltEnabledProperty =
            DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(Tilt), new PropertyMetadata(false));

        public static readonly DependencyProperty SuppressTiltProperty =
            DependencyProperty.RegisterAttached("SuppressTilt", typeof(bool), typeof(Tilt), new PropertyMetadata(false));

        public static bool GetIsTiltEnabled(DependencyObject source)
        {
            return (bool)source.GetValue(IsTiltEnabledProperty);
        }

        public static void SetIsTiltEnabled(DependencyObject source, bool value)
        {
            source.SetValue(IsTiltEnabledProperty, value);
        }

        public static bool GetSuppressTilt(DependencyObject source)
        {
            return (bool)source.GetValue(SuppressTiltProperty);
        }

        public static void SetSuppressTilt(DependencyObject source, bool value)
        {
            source.SetValue(SuppressTiltProperty, value);
        }
    }
}
