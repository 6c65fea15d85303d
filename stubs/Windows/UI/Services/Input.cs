// Stand-in for Windows.UI.Input (WinRT): gesture states and manipulation values.
using Windows.Foundation;

namespace Windows.UI.Input
{
    public enum HoldingState
    {
        Started
    }

    public struct ManipulationDelta
    {
        public Point Translation;
    }

    public struct ManipulationVelocities
    {
        public Point Linear;
    }
}
