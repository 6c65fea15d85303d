// Stand-in for Windows.UI.Xaml.Controls (WinRT): controls, panels and text elements of the element tree.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public enum Orientation
    {
        Vertical = 0,
        Horizontal = 1
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public double FontSize { get; set; } = 15;

        public FontFamily FontFamily { get; set; }

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        public FocusState FocusState { get; private set; }

        public bool Focus(FocusState value)
        {
            FocusState = value;
            return true;
        }
    }

    public class ContentControl : Control
    {
        private object _content;
        private UIElement _presented;

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                Present();
            }
        }

        internal DataTemplate ContentTemplate { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return _presented != null ? new[] { _presented } : Enumerable.Empty<UIElement>(); }
        }

        internal void Present()
        {
            RemoveVisualChild(_presented);
            _presented = null;
            if (_content is UIElement element)
            {
                _presented = element;
            }
            else if (ContentTemplate != null && _content != null)
            {
                _presented = ContentTemplate.LoadContent() as UIElement;
                if (_presented is FrameworkElement fe)
                {
                    fe.DataContext = _content;
                }
            }
            else if (_content is DependencyObject d)
            {
                d.InheritanceParent = this;
            }
            AddVisualChild(_presented);
        }
    }

    public class ContentPresenter : ContentControl
    {
    }

    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set
            {
                RemoveVisualChild(_content);
                _content = value;
                AddVisualChild(value);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return _content != null ? new[] { _content } : Enumerable.Empty<UIElement>(); }
        }
    }

    public class Page : UserControl
    {
        private AppBar _bottomAppBar;

        public Frame Frame { get; internal set; }

        public NavigationCacheMode NavigationCacheMode { get; set; }

        public AppBar BottomAppBar
        {
            get { return _bottomAppBar; }
            set
            {
                _bottomAppBar = value;
                if (value != null)
                {
                    value.InheritanceParent = this;
                }
            }
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement _owner;

        internal UIElementCollection(UIElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            _owner.AddVisualChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            _owner.RemoveVisualChild(this[index]);
            base.SetItem(index, item);
            _owner.AddVisualChild(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveVisualChild(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
            {
                _owner.RemoveVisualChild(item);
            }
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Children; }
        }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element)
        {
            return element.GetAttached("Grid.Row", 0);
        }

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetAttached("Grid.Row", value);
        }

        public static int GetColumn(FrameworkElement element)
        {
            return element.GetAttached("Grid.Column", 0);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetAttached("Grid.Column", value);
        }

        public static int GetRowSpan(FrameworkElement element)
        {
            return element.GetAttached("Grid.RowSpan", 1);
        }

        public static void SetRowSpan(FrameworkElement element, int value)
        {
            element.SetAttached("Grid.RowSpan", value);
        }

        internal double CellSize(FrameworkElement child, bool horizontal, double total)
        {
            var lengths = horizontal ? ColumnDefinitions.Select(c => c.Width).ToList() : RowDefinitions.Select(r => r.Height).ToList();
            if (lengths.Count == 0)
            {
                return total;
            }
            var index = Math.Min(horizontal ? GetColumn(child) : GetRow(child), lengths.Count - 1);
            var span = horizontal ? 1 : Math.Max(1, GetRowSpan(child));
            double fixedSum = 0;
            double stars = 0;
            for (var i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Star)
                {
                    stars += lengths[i].Value;
                }
                else
                {
                    fixedSum += lengths[i].GridUnitType == GridUnitType.Auto ? AutoSize(i, horizontal) : lengths[i].Value;
                }
            }
            double size = 0;
            for (var i = index; i < Math.Min(lengths.Count, index + span); i++)
            {
                size += lengths[i].GridUnitType == GridUnitType.Star ? Math.Max(0, total - fixedSum) * lengths[i].Value / stars : lengths[i].GridUnitType == GridUnitType.Auto ? AutoSize(i, horizontal) : lengths[i].Value;
            }
            return Math.Max(0, size);
        }

        private double AutoSize(int index, bool horizontal)
        {
            double size = 0;
            foreach (var child in Children.OfType<FrameworkElement>())
            {
                if ((horizontal ? GetColumn(child) : GetRow(child)) == index)
                {
                    var margin = Layout.Margin(child, horizontal);
                    size = Math.Max(size, Layout.Desired(child, horizontal, double.PositiveInfinity) + margin);
                }
            }
            return size;
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }

        internal override double MeasureContent(bool horizontal, double available)
        {
            var stacked = (Orientation == Orientation.Horizontal) == horizontal;
            double size = 0;
            foreach (var child in Children.OfType<FrameworkElement>())
            {
                var margin = Layout.Margin(child, horizontal);
                var own = Layout.Desired(child, horizontal, stacked ? double.PositiveInfinity : available - margin) + margin;
                size = stacked ? size + own : Math.Max(size, own);
            }
            return size;
        }
    }

    public class Canvas : Panel
    {
        public static void SetZIndex(UIElement element, int value)
        {
            element.SetAttached("Canvas.ZIndex", value);
        }
    }

    public sealed class VariableSizedWrapGrid : Panel
    {
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        public int MaximumRowsOrColumns { get; set; } = -1;
    }

    public sealed class TextBlock : FrameworkElement
    {
        private string _text = string.Empty;

        public TextBlock()
        {
            Inlines = new InlineCollection(this);
        }

        public string Text
        {
            get { return Inlines.Count > 0 ? string.Concat(Inlines.Select(i => i.PlainText)) : _text; }
            set
            {
                Inlines.Clear();
                _text = value ?? string.Empty;
            }
        }

        public InlineCollection Inlines { get; private set; }

        public double FontSize { get; set; } = 15;

        public FontFamily FontFamily { get; set; }

        public Brush Foreground { get; set; }

        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;

        public TextTrimming TextTrimming { get; set; }

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;

        public event RoutedEventHandler SelectionChanged;

        internal override double MeasureContent(bool horizontal, double available)
        {
            var lines = Text.Split('\n');
            var charWidth = FontSize * 0.5;
            var lineHeight = FontSize * 1.33;
            if (horizontal)
            {
                return lines.Max(l => l.Length) * charWidth;
            }
            var width = TextWrapping == TextWrapping.NoWrap ? double.PositiveInfinity : Layout.Measure(this, true);
            return lines.Sum(l => width > 0 && !double.IsInfinity(width) ? Math.Max(1, Math.Ceiling(l.Length * charWidth / width)) : 1) * lineHeight;
        }
    }

    public sealed class TextBox : Control
    {
        private string _text = string.Empty;

        public string Text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                _text = value;
            }
        }

        public string PlaceholderText { get; set; }

        public object Header { get; set; }

        public bool AcceptsReturn { get; set; }

        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public sealed class ScrollViewerViewChangedEventArgs
    {
    }

    public sealed class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }

        public double ScrollableHeight
        {
            get { return Content is FrameworkElement fe ? Math.Max(0, Layout.Desired(fe, false, double.PositiveInfinity) - ActualHeight) : 0; }
        }

        public event EventHandler<ScrollViewerViewChangedEventArgs> ViewChanged;

        public bool ChangeView(double? horizontalOffset, double? verticalOffset, float? zoomFactor)
        {
            VerticalOffset = Math.Max(0, verticalOffset ?? VerticalOffset);
            ViewChanged?.Invoke(this, new ScrollViewerViewChangedEventArgs());
            return true;
        }
    }

    public sealed class ProgressRing : Control
    {
        public bool IsActive { get; set; }
    }

    public sealed class ToggleSwitch : Control
    {
        private bool _isOn;

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    Toggled?.Invoke(this, new RoutedEventArgs());
                }
            }
        }

        public object Header { get; set; }

        public event RoutedEventHandler Toggled;
    }

    public class Button : Primitives.ButtonBase
    {
        public Primitives.FlyoutBase Flyout { get; set; }
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    public sealed class ProgressBar : Primitives.RangeBase
    {
        public ProgressBar()
        {
            Maximum = 100;
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class RangeBase : Control
    {
        public double Maximum { get; set; } = 1;

        public double Value { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }

    public class ToggleButton : ButtonBase
    {
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                var args = new RoutedEventArgs();
                if (value == true)
                {
                    Checked?.Invoke(this, args);
                }
                else
                {
                    Unchecked?.Invoke(this, args);
                }
            }
        }

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;
    }
}
