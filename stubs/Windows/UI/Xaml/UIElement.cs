// Stand-in for Windows.UI.Xaml (WinRT): the element tree (DependencyObject, UIElement, FrameworkElement).
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public class DependencyProperty
    {
        private DependencyProperty(PropertyMetadata metadata)
        {
            Metadata = metadata;
        }

        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(defaultMetadata);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }

    public class DependencyObject
    {
        private Dictionary<object, object> _values;

        internal DependencyObject InheritanceParent { get; set; }

        public CoreDispatcher Dispatcher
        {
            get { return CoreDispatcher.Main; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_values != null && _values.TryGetValue(dp, out value))
            {
                return value;
            }
            return dp.Metadata != null ? dp.Metadata.DefaultValue : null;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            (_values ?? (_values = new Dictionary<object, object>()))[dp] = value;
        }

        internal T GetAttached<T>(string key, T fallback)
        {
            object value;
            return _values != null && _values.TryGetValue(key, out value) ? (T)value : fallback;
        }

        internal void SetAttached(string key, object value)
        {
            (_values ?? (_values = new Dictionary<object, object>()))[key] = value;
        }
    }

    public class RoutedEventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public sealed class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public delegate void ExceptionRoutedEventHandler(object sender, ExceptionRoutedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class DataContextChangedEventArgs
    {
        internal DataContextChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public class UIElement : DependencyObject
    {
        private Visibility _visibility;

        internal UIElement VisualParent { get; set; }

        internal bool IsLive { get; private set; }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }

        public double Opacity { get; set; } = 1;

        public bool IsHitTestVisible { get; set; } = true;

        public Transform RenderTransform { get; set; }

        public Projection Projection { get; set; }

        public ManipulationModes ManipulationMode { get; set; } = ManipulationModes.System;

        public event TappedEventHandler Tapped;

        public event DoubleTappedEventHandler DoubleTapped;

        public event RightTappedEventHandler RightTapped;

        public event HoldingEventHandler Holding;

        public event PointerEventHandler PointerPressed;

        public event PointerEventHandler PointerMoved;

        public event KeyEventHandler KeyDown;

        public event ManipulationStartingEventHandler ManipulationStarting;

        public event ManipulationStartedEventHandler ManipulationStarted;

        public event ManipulationDeltaEventHandler ManipulationDelta;

        public event ManipulationCompletedEventHandler ManipulationCompleted;

        public void InvalidateArrange()
        {
        }

        public void InvalidateMeasure()
        {
        }

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            return new TranslateTransform { X = Offset(true) - (visual != null ? visual.Offset(true) : 0), Y = Offset(false) - (visual != null ? visual.Offset(false) : 0) };
        }

        internal double Offset(bool horizontal)
        {
            var own = this is FrameworkElement fe ? (horizontal ? fe.Margin.Left : fe.Margin.Top) : 0;
            return own + (VisualParent != null ? VisualParent.Offset(horizontal) : 0);
        }

        internal void AddVisualChild(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            if (child.VisualParent != null && child.VisualParent != this)
            {
                child.VisualParent.RemoveVisualChild(child);
            }
            var fe = child as FrameworkElement;
            var before = fe != null ? fe.DataContext : null;
            child.VisualParent = this;
            child.InheritanceParent = this;
            if (fe != null && !fe.HasLocalDataContext && !Equals(before, fe.DataContext))
            {
                fe.OnDataContextChanged(fe.DataContext);
            }
            if (IsLive)
            {
                child.SetLive(true);
            }
        }

        internal void RemoveVisualChild(UIElement child)
        {
            if (child == null || child.VisualParent != this)
            {
                return;
            }
            child.VisualParent = null;
            if (child.IsLive)
            {
                child.SetLive(false);
            }
        }

        internal void SetLive(bool live)
        {
            var changed = new List<UIElement>();
            Mark(live, changed);
            if (changed.Count == 0)
            {
                return;
            }
            Action raise = () =>
            {
                foreach (var element in changed)
                {
                    if (element.IsLive == live && element is FrameworkElement fe)
                    {
                        fe.RaiseLiveChange(live);
                    }
                }
            };
            var dispatcher = CoreDispatcher.Main;
            if (dispatcher != null)
            {
                dispatcher.Post(raise);
            }
            else
            {
                raise();
            }
        }

        private void Mark(bool live, List<UIElement> changed)
        {
            if (IsLive == live)
            {
                return;
            }
            IsLive = live;
            changed.Add(this);
            foreach (var child in VisualChildren.ToList())
            {
                child.Mark(live, changed);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;
        private ResourceDictionary _resources;
        private Style _style;

        internal bool HasLocalDataContext { get; private set; }

        internal Dictionary<string, object> NameScope { get; set; }

        internal event Action EffectiveDataContextChanged;

        public string Name { get; set; }

        public object Tag { get; set; }

        public string Language { get; set; }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public double MaxHeight { get; set; } = double.PositiveInfinity;

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        internal bool HasResources
        {
            get { return _resources != null; }
        }

        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                value?.ApplyTo(this);
            }
        }

        public object DataContext
        {
            get
            {
                if (HasLocalDataContext)
                {
                    return _dataContext;
                }
                for (var p = InheritanceParent; p != null; p = p.InheritanceParent)
                {
                    if (p is FrameworkElement fe && fe.HasLocalDataContext)
                    {
                        return fe._dataContext;
                    }
                }
                return null;
            }
            set
            {
                var old = DataContext;
                _dataContext = value;
                HasLocalDataContext = true;
                if (!Equals(old, value))
                {
                    OnDataContextChanged(value);
                }
            }
        }

        public double ActualWidth
        {
            get { return Layout.Measure(this, true); }
        }

        public double ActualHeight
        {
            get { return Layout.Measure(this, false); }
        }

        public event TypedEventHandler<FrameworkElement, DataContextChangedEventArgs> DataContextChanged;

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            for (DependencyObject p = this; p != null; p = p.InheritanceParent)
            {
                var fe = p as FrameworkElement;
                object found;
                if (fe != null && fe.NameScope != null && fe.NameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return FindInTree(this, name);
        }

        private static object FindInTree(UIElement element, string name)
        {
            foreach (var child in element.VisualChildren)
            {
                if (child is FrameworkElement fe && fe.Name == name)
                {
                    return fe;
                }
                var found = FindInTree(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal void OnDataContextChanged(object value)
        {
            DataContextChanged?.Invoke(this, new DataContextChangedEventArgs(value));
            EffectiveDataContextChanged?.Invoke();
            foreach (var child in VisualChildren.ToList())
            {
                if (child is FrameworkElement fe && !fe.HasLocalDataContext && fe.InheritanceParent == this)
                {
                    fe.OnDataContextChanged(value);
                }
            }
        }

        internal void RaiseLiveChange(bool live)
        {
            if (live)
            {
                Loaded?.Invoke(this, new RoutedEventArgs());
                if (ActualWidth > 0 || ActualHeight > 0)
                {
                    SizeChanged?.Invoke(this, new SizeChangedEventArgs());
                }
            }
            else
            {
                Unloaded?.Invoke(this, new RoutedEventArgs());
            }
        }

        internal virtual double MeasureContent(bool horizontal, double available)
        {
            double size = 0;
            foreach (var child in VisualChildren)
            {
                if (child is FrameworkElement fe)
                {
                    var margin = Layout.Margin(fe, horizontal);
                    size = Math.Max(size, Layout.Desired(fe, horizontal, available - margin) + margin);
                }
            }
            return size;
        }
    }

    internal static class Layout
    {
        public static double Measure(FrameworkElement e, bool horizontal)
        {
            if (e.Visibility == Visibility.Collapsed)
            {
                return 0;
            }
            var fixedSize = horizontal ? e.Width : e.Height;
            if (!double.IsNaN(fixedSize))
            {
                return Clamp(e, horizontal, fixedSize);
            }
            var available = Available(e, horizontal);
            var stretch = horizontal ? e.HorizontalAlignment == HorizontalAlignment.Stretch : e.VerticalAlignment == VerticalAlignment.Stretch;
            var size = stretch && !double.IsInfinity(available) ? available : Math.Min(e.MeasureContent(horizontal, available), available);
            return Clamp(e, horizontal, size);
        }

        public static double Desired(FrameworkElement e, bool horizontal, double available)
        {
            if (e.Visibility == Visibility.Collapsed)
            {
                return 0;
            }
            var fixedSize = horizontal ? e.Width : e.Height;
            return Clamp(e, horizontal, double.IsNaN(fixedSize) ? e.MeasureContent(horizontal, available) : fixedSize);
        }

        public static double Margin(FrameworkElement e, bool horizontal)
        {
            return horizontal ? e.Margin.Left + e.Margin.Right : e.Margin.Top + e.Margin.Bottom;
        }

        private static double Clamp(FrameworkElement e, bool horizontal, double size)
        {
            return horizontal ? size : Math.Min(e.MaxHeight, size);
        }

        private static double Available(FrameworkElement e, bool horizontal)
        {
            var parent = e.VisualParent as FrameworkElement;
            double outer;
            if (parent != null)
            {
                var stacked = parent is Controls.StackPanel sp && (sp.Orientation == Controls.Orientation.Horizontal) == horizontal;
                if (stacked || (parent is Controls.ScrollViewer && !horizontal))
                {
                    return double.PositiveInfinity;
                }
                outer = Measure(parent, horizontal);
                if (parent is Controls.Grid grid)
                {
                    outer = grid.CellSize(e, horizontal, outer);
                }
            }
            else if (Window.Current != null && Window.Current.Content == e)
            {
                outer = horizontal ? Window.Current.Bounds.Width : Window.Current.Bounds.Height;
            }
            else
            {
                return 0;
            }
            return Math.Max(0, outer - Margin(e, horizontal));
        }
    }
}
