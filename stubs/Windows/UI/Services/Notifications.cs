// Stand-in for Windows.UI.Notifications (WinRT): toasts shown by the app are kept in the notification history.
using System.Collections.Generic;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }
    }

    public sealed class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        public void Show(ToastNotification notification)
        {
            ToastNotificationManager.History.Add(notification);
        }
    }

    public sealed class ToastNotificationHistory
    {
        private readonly List<ToastNotification> _shown = new List<ToastNotification>();

        internal ToastNotificationHistory()
        {
        }

        public IReadOnlyList<ToastNotification> GetHistory()
        {
            lock (_shown)
            {
                return _shown.ToArray();
            }
        }

        public void Clear()
        {
            lock (_shown)
            {
                _shown.Clear();
            }
        }

        internal void Add(ToastNotification notification)
        {
            lock (_shown)
            {
                _shown.Add(notification);
            }
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }
    }
}
