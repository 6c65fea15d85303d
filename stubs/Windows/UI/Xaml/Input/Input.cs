// Stand-in for Windows.UI.Xaml.Input (WinRT): routed input event arguments and their handlers.
using System;
using Windows.System;
using Windows.UI.Input;

namespace Windows.UI.Xaml.Input
{
    [Flags]
    public enum ManipulationModes : uint
    {
        None = 0,
        TranslateX = 1,
        TranslateY = 2,
        System = 65536
    }

    public sealed class TappedRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }

    }

    public sealed class DoubleTappedRoutedEventArgs : RoutedEventArgs
    {
    }

    public sealed class RightTappedRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class HoldingRoutedEventArgs : RoutedEventArgs
    {
        public HoldingState HoldingState { get; set; }

        public bool Handled { get; set; }
    }

    public sealed class PointerRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class KeyRoutedEventArgs : RoutedEventArgs
    {
        public VirtualKey Key { get; set; }
    }

    public sealed class ManipulationStartingRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedRoutedEventArgs : RoutedEventArgs
    {
    }

    public sealed class ManipulationDeltaRoutedEventArgs : RoutedEventArgs
    {
        public ManipulationDelta Cumulative { get; set; }

        public ManipulationDelta Delta { get; set; }
    }

    public sealed class ManipulationCompletedRoutedEventArgs : RoutedEventArgs
    {
        public ManipulationDelta Cumulative { get; set; }

        public ManipulationVelocities Velocities { get; set; }
    }

    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public delegate void DoubleTappedEventHandler(object sender, DoubleTappedRoutedEventArgs e);

    public delegate void RightTappedEventHandler(object sender, RightTappedRoutedEventArgs e);

    public delegate void HoldingEventHandler(object sender, HoldingRoutedEventArgs e);

    public delegate void PointerEventHandler(object sender, PointerRoutedEventArgs e);

    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);

    public delegate void ManipulationStartingEventHandler(object sender, ManipulationStartingRoutedEventArgs e);

    public delegate void ManipulationStartedEventHandler(object sender, ManipulationStartedRoutedEventArgs e);

    public delegate void ManipulationDeltaEventHandler(object sender, ManipulationDeltaRoutedEventArgs e);

    public delegate void ManipulationCompletedEventHandler(object sender, ManipulationCompletedRoutedEventArgs e);
}
