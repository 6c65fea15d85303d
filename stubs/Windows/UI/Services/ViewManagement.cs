// Stand-in for Windows.UI.ViewManagement (WinRT): the phone's status bar and input pane, keeping their state.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace Windows.UI.ViewManagement
{
    public sealed class StatusBar
    {
        private static readonly StatusBar Instance = new StatusBar();
        private bool _visible = true;

        private StatusBar()
        {
        }

        public Color? BackgroundColor { get; set; }

        public Color? ForegroundColor { get; set; }

        public double BackgroundOpacity { get; set; }

        public Rect OccludedRect
        {
            get { return _visible ? new Rect(0, 0, Window.Current != null ? Window.Current.Bounds.Width : 0, 26) : new Rect(); }
        }

        public static StatusBar GetForCurrentView()
        {
            return Instance;
        }

        public IAsyncAction ShowAsync()
        {
            _visible = true;
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncAction HideAsync()
        {
            _visible = false;
            return Task.CompletedTask.AsAsyncAction();
        }
    }

    public sealed class InputPane
    {
        private static readonly InputPane Instance = new InputPane();

        private InputPane()
        {
        }

        public bool Visible { get; private set; }

        public static InputPane GetForCurrentView()
        {
            return Instance;
        }

        public bool TryShow()
        {
            Visible = true;
            return true;
        }

        public bool TryHide()
        {
            Visible = false;
            return true;
        }
    }
}
