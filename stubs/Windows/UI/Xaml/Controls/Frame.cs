// Stand-in for Windows.UI.Xaml.Controls.Frame (WinRT): page navigation with a back stack and page caching.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public class Frame : ContentControl
    {
        private readonly Dictionary<Type, Page> _cache = new Dictionary<Type, Page>();
        private PageStackEntry _current;

        public IList<PageStackEntry> BackStack { get; } = new List<PageStackEntry>();

        public int CacheSize { get; set; } = 10;

        public bool CanGoBack
        {
            get { return BackStack.Count > 0; }
        }

        public Type CurrentSourcePageType
        {
            get { return _current != null ? _current.SourcePageType : null; }
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Type sourcePageType)
        {
            return Navigate(sourcePageType, null);
        }

        public bool Navigate(Type sourcePageType, object parameter)
        {
            return Go(new PageStackEntry(sourcePageType, parameter), NavigationMode.New);
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }
            Go(BackStack[BackStack.Count - 1], NavigationMode.Back);
        }

        public string GetNavigationState()
        {
            if (Content is Page page && _current != null)
            {
                page.NavigatedFrom(new NavigationEventArgs(page, _current.Parameter, _current.SourcePageType, NavigationMode.Forward));
            }
            return string.Join("\n", BackStack.Concat(_current != null ? new[] { _current } : new PageStackEntry[0]).Select(e => e.SourcePageType.AssemblyQualifiedName + "|" + (e.Parameter as string ?? string.Empty)));
        }

        public void SetNavigationState(string navigationState)
        {
            BackStack.Clear();
            var entries = (navigationState ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split('|')).Select(p => new PageStackEntry(Type.GetType(p[0]), p[1].Length == 0 ? null : p[1])).ToList();
            if (entries.Count == 0)
            {
                return;
            }
            foreach (var entry in entries.Take(entries.Count - 1))
            {
                BackStack.Add(entry);
            }
            Go(entries.Last(), NavigationMode.Refresh);
        }

        private bool Go(PageStackEntry entry, NavigationMode mode)
        {
            var oldPage = Content as Page;
            Page page;
            try
            {
                page = entry.Page;
                if (page == null && _cache.TryGetValue(entry.SourcePageType, out var cached))
                {
                    page = cached;
                }
                if (page == null)
                {
                    page = (Page)Activator.CreateInstance(entry.SourcePageType);
                }
            }
            catch (Exception e)
            {
                var failed = new NavigationFailedEventArgs(entry.SourcePageType, e is global::System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled && NavigationFailed == null)
                {
                    throw;
                }
                return false;
            }
            if (oldPage != null && _current != null)
            {
                oldPage.NavigatedFrom(new NavigationEventArgs(page, entry.Parameter, entry.SourcePageType, mode));
                if (oldPage.NavigationCacheMode == NavigationCacheMode.Disabled)
                {
                    _cache.Remove(_current.SourcePageType);
                }
                if (mode == NavigationMode.New)
                {
                    _current.Page = oldPage.NavigationCacheMode == NavigationCacheMode.Disabled ? null : oldPage;
                    BackStack.Add(_current);
                }
            }
            if (mode == NavigationMode.Back)
            {
                BackStack.Remove(entry);
            }
            if (page.NavigationCacheMode == NavigationCacheMode.Required || (page.NavigationCacheMode == NavigationCacheMode.Enabled && _cache.Count < CacheSize))
            {
                _cache[entry.SourcePageType] = page;
            }
            else
            {
                _cache.Remove(entry.SourcePageType);
            }
            entry.Page = null;
            _current = entry;
            page.Frame = this;
            Content = page;
            var args = new NavigationEventArgs(page, entry.Parameter, entry.SourcePageType, mode);
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
            return true;
        }
    }
}
