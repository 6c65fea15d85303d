// Stand-in for Windows.UI.Xaml.Navigation (WinRT): navigation events, modes and back-stack entries.
using System;

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode
    {
        New = 0,
        Back = 1,
        Forward = 2,
        Refresh = 3
    }

    public enum NavigationCacheMode
    {
        Disabled = 0,
        Required = 1,
        Enabled = 2
    }

    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(object content, object parameter, Type sourcePageType, NavigationMode mode)
        {
            Content = content;
            Parameter = parameter;
            SourcePageType = sourcePageType;
            NavigationMode = mode;
        }

        public object Content { get; private set; }

        public object Parameter { get; private set; }

        public Type SourcePageType { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public sealed class NavigationFailedEventArgs
    {
        internal NavigationFailedEventArgs(Type sourcePageType, Exception exception)
        {
            SourcePageType = sourcePageType;
            Exception = exception;
        }

        public Type SourcePageType { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    public sealed class PageStackEntry
    {
        internal PageStackEntry(Type sourcePageType, object parameter)
        {
            SourcePageType = sourcePageType;
            Parameter = parameter;
        }

        public Type SourcePageType { get; private set; }

        public object Parameter { get; private set; }

        internal Controls.Page Page { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}
