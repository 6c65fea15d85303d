// Stand-in for Windows.UI.Xaml (WinRT): value types, enums, styles, templates, resources and the dispatcher timer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Windows.UI.Core;

namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1
    }

    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3
    }

    public enum TextWrapping
    {
        NoWrap = 1,
        Wrap = 2
    }

    public enum TextTrimming
    {
        None = 0,
        CharacterEllipsis = 1
    }

    public enum TextAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2
    }

    public enum FocusState
    {
        Unfocused = 0,
        Programmatic = 3
    }

    public enum GridUnitType
    {
        Auto = 0,
        Pixel = 1,
        Star = 2
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
            : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        internal static Thickness Parse(string s)
        {
            var p = Array.ConvertAll(s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), v => double.Parse(v, CultureInfo.InvariantCulture));
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1], p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public struct GridLength
    {
        public GridLength(double pixels)
            : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }

        public GridUnitType GridUnitType { get; private set; }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        internal static GridLength Parse(string s)
        {
            s = s.Trim();
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
            {
                return Auto;
            }
            if (s.EndsWith("*"))
            {
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }

    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public sealed class Setter : DependencyObject
    {
        public object Value { get; set; }

        internal string PropertyName { get; set; }
    }

    public sealed class Style : DependencyObject
    {
        public Style()
        {
        }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }

        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void ApplyTo(FrameworkElement element)
        {
            foreach (var setter in Setters)
            {
                XamlLoader.SetByName(element, setter.PropertyName, setter.Value);
            }
        }
    }

    public sealed class DataTemplate : DependencyObject
    {
        internal global::System.Xml.Linq.XElement Content { get; set; }

        internal XamlContext Context { get; set; }

        public DependencyObject LoadContent()
        {
            return Content == null ? null : XamlLoader.LoadTemplate(this);
        }
    }

    public class ResourceDictionary : DependencyObject
    {
        private readonly Dictionary<object, object> _items = new Dictionary<object, object>();

        public object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { _items[key] = value; }
        }

        public void Add(object key, object value)
        {
            _items[key] = value;
        }

        public bool Remove(object key)
        {
            return _items.Remove(key);
        }

        public bool TryGetValue(object key, out object value)
        {
            return _items.TryGetValue(key, out value) || (this != ThemeResources.Dictionary && ThemeResources.Dictionary.TryGetLocal(key, out value));
        }

        internal bool TryGetLocal(object key, out object value)
        {
            return _items.TryGetValue(key, out value);
        }
    }

    public class DispatcherTimer
    {
        private static readonly HashSet<DispatcherTimer> Running = new HashSet<DispatcherTimer>();
        private Timer _timer;
        private int _generation;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler<object> Tick;

        public void Start()
        {
            Stop();
            IsEnabled = true;
            lock (Running)
            {
                Running.Add(this);
            }
            Schedule(++_generation);
        }

        public void Stop()
        {
            IsEnabled = false;
            lock (Running)
            {
                Running.Remove(this);
            }
            _generation++;
            _timer?.Dispose();
            _timer = null;
        }

        private void Schedule(int generation)
        {
            var dispatcher = CoreDispatcher.Main;
            var due = Math.Max(1, (long)Interval.TotalMilliseconds);
            _timer = new Timer(_ =>
            {
                if (dispatcher == null)
                {
                    return;
                }
                dispatcher.Post(() =>
                {
                    if (!IsEnabled || generation != _generation)
                    {
                        return;
                    }
                    Tick?.Invoke(this, null);
                    if (IsEnabled && generation == _generation)
                    {
                        Schedule(generation);
                    }
                });
            }, null, due, Timeout.Infinite);
        }
    }
}
