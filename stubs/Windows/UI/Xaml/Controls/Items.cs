// Stand-in for Windows.UI.Xaml.Controls (WinRT): item controls that realise one container per item, and selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml.Controls
{
    public enum SelectionMode
    {
        Single = 0,
        Multiple = 1
    }

    public enum ListViewSelectionMode
    {
        Single = 1,
        Multiple = 2
    }

    public enum ListViewReorderMode
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum ScrollIntoViewAlignment
    {
        Default = 0,
        Leading = 1
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList<object> removedItems, IList<object> addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; private set; }

        public IList<object> RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class ItemCollection : Collection<object>
    {
        private readonly ItemsControl _owner;

        internal ItemCollection(ItemsControl owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            _owner.ItemInserted(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _owner.ItemRemoved(index);
        }

        protected override void SetItem(int index, object item)
        {
            base.RemoveItem(index);
            _owner.ItemRemoved(index);
            base.InsertItem(index, item);
            _owner.ItemInserted(index, item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _owner.ItemsCleared();
        }
    }

    public class ItemsControl : Control
    {
        private object _itemsSource;
        private DataTemplate _itemTemplate;
        private readonly List<UIElement> _containers = new List<UIElement>();
        private bool _deferring;
        private bool _layoutQueued;

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            ItemsHost = this is Pivot ? (Panel)new Grid() : new StackPanel();
            AddVisualChild(ItemsRoot);
        }

        public ItemCollection Items { get; private set; }

        internal Panel ItemsHost { get; private set; }

        internal virtual UIElement ItemsRoot
        {
            get { return ItemsHost; }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new[] { ItemsRoot }; }
        }

        public object ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                {
                    return;
                }
                if (_itemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= OnSourceChanged;
                }
                _itemsSource = value;
                if (value is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += OnSourceChanged;
                }
                Mirror(() =>
                {
                    Items.Clear();
                    if (value is IEnumerable items)
                    {
                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }
                });
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set
            {
                _itemTemplate = value;
                Rebuild();
            }
        }

        public Style ItemContainerStyle { get; set; }

        public string DisplayMemberPath { get; set; }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < _containers.Count ? _containers[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return ContainerFromIndex(Items.IndexOf(item));
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Mirror(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        for (var i = 0; i < e.NewItems.Count; i++)
                        {
                            Items.Insert(e.NewStartingIndex < 0 ? Items.Count : e.NewStartingIndex + i, e.NewItems[i]);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        for (var i = 0; i < e.OldItems.Count; i++)
                        {
                            Items.RemoveAt(e.OldStartingIndex);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        Items[e.NewStartingIndex] = e.NewItems[0];
                        break;
                    default:
                        Items.Clear();
                        foreach (var item in (IEnumerable)sender)
                        {
                            Items.Add(item);
                        }
                        break;
                }
            }, e.Action == NotifyCollectionChangedAction.Add && CoreDispatcher.Main != null);
        }

        private void Mirror(Action action, bool deferred = false)
        {
            _deferring = deferred;
            try
            {
                action();
            }
            finally
            {
                _deferring = false;
            }
        }

        internal virtual void ItemInserted(int index, object item)
        {
            _containers.Insert(index, null);
            if (!_deferring)
            {
                Realise(index);
            }
            else if (!_layoutQueued)
            {
                _layoutQueued = true;
                CoreDispatcher.Main.Post(() =>
                {
                    _layoutQueued = false;
                    for (var i = 0; i < _containers.Count; i++)
                    {
                        if (_containers[i] == null)
                        {
                            Realise(i);
                        }
                    }
                });
            }
        }

        internal virtual void ItemRemoved(int index)
        {
            ItemsHost.Children.Remove(_containers[index]);
            _containers.RemoveAt(index);
        }

        internal virtual void ItemsCleared()
        {
            _containers.Clear();
            ItemsHost.Children.Clear();
        }

        private void Rebuild()
        {
            _containers.Clear();
            ItemsHost.Children.Clear();
            for (var i = 0; i < Items.Count; i++)
            {
                _containers.Add(null);
                Realise(i);
            }
        }

        private void Realise(int index)
        {
            _containers[index] = ContainerFor(Items[index]);
            ItemsHost.Children.Insert(_containers.Take(index).Count(c => c != null), _containers[index]);
        }

        internal virtual ContentControl CreateContainer()
        {
            return new ContentPresenter();
        }

        private UIElement ContainerFor(object item)
        {
            if (item is UIElement element)
            {
                return element;
            }
            var container = CreateContainer();
            if (ItemContainerStyle != null)
            {
                container.Style = ItemContainerStyle;
            }
            container.DataContext = item;
            container.ContentTemplate = ItemTemplate;
            if (ItemTemplate == null && !string.IsNullOrEmpty(DisplayMemberPath))
            {
                container.Content = new TextBlock { Text = Convert.ToString(Data.Binding.Evaluate(item, DisplayMemberPath)) };
            }
            else
            {
                container.Content = item;
            }
            return container;
        }
    }

    public class SelectorItem : ContentControl
    {
    }

    public sealed class ListViewItem : SelectorItem
    {
    }

    public class ComboBoxItem : SelectorItem
    {
    }

    public sealed class ItemClickEventArgs : RoutedEventArgs
    {
        public object ClickedItem { get; set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ListViewBase : Selector
    {
        private readonly ScrollViewer _scrollViewer = new ScrollViewer();
        private readonly StackPanel _layout = new StackPanel();
        private object _header;
        private object _footer;

        public ListViewBase()
        {
            _layout.Children.Add(ItemsHost);
            _scrollViewer.Content = _layout;
        }

        internal override UIElement ItemsRoot
        {
            get { return _scrollViewer; }
        }

        public object Header
        {
            get { return _header; }
            set
            {
                if (_header is UIElement old)
                {
                    _layout.Children.Remove(old);
                }
                _header = value;
                if (value is UIElement element)
                {
                    _layout.Children.Insert(0, element);
                }
            }
        }

        public object Footer
        {
            get { return _footer; }
            set
            {
                if (_footer is UIElement old)
                {
                    _layout.Children.Remove(old);
                }
                _footer = value;
                if (value is UIElement element)
                {
                    _layout.Children.Add(element);
                }
            }
        }

        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;

        public bool IsItemClickEnabled { get; set; }

        public event ItemClickEventHandler ItemClick;

        public void ScrollIntoView(object item)
        {
            ScrollIntoView(item, ScrollIntoViewAlignment.Default);
        }

        public void ScrollIntoView(object item, ScrollIntoViewAlignment alignment)
        {
            var container = ContainerFromItem(item) as FrameworkElement;
            if (container == null)
            {
                return;
            }
            var index = ItemsHost.Children.IndexOf(container);
            var offset = ItemsHost.Children.Take(index).OfType<FrameworkElement>().Sum(c => c.ActualHeight);
            _scrollViewer.ChangeView(null, offset, null);
        }

        internal override ContentControl CreateContainer()
        {
            return new ListViewItem();
        }
    }

    public class ListView : ListViewBase
    {
    }

    public class ComboBox : Selector
    {
        public object Header { get; set; }

        public string PlaceholderText { get; set; }

        internal override ContentControl CreateContainer()
        {
            return new ComboBoxItem();
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : Selector
    {
        public object Title { get; set; }

        internal override bool SelectsFirst
        {
            get { return true; }
        }
    }

    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput = 0,
        ProgrammaticChange = 1,
        SuggestionChosen = 2
    }

    public sealed class AutoSuggestBoxTextChangedEventArgs
    {
        public AutoSuggestionBoxTextChangeReason Reason { get; set; }
    }

    public sealed class AutoSuggestBoxSuggestionChosenEventArgs
    {
        public object SelectedItem { get; set; }
    }

    public sealed class AutoSuggestBox : ItemsControl
    {
        private string _text = string.Empty;

        public string Text
        {
            get { return _text; }
            set { SetText(value, AutoSuggestionBoxTextChangeReason.ProgrammaticChange); }
        }

        public string PlaceholderText { get; set; }

        public object Header { get; set; }

        public bool IsSuggestionListOpen { get; set; }

        public event TypedEventHandler<AutoSuggestBox, AutoSuggestBoxTextChangedEventArgs> TextChanged;

        public event TypedEventHandler<AutoSuggestBox, AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;

        internal void SetText(string value, AutoSuggestionBoxTextChangeReason reason)
        {
            value = value ?? string.Empty;
            if (_text == value)
            {
                return;
            }
            _text = value;
            TextChanged?.Invoke(this, new AutoSuggestBoxTextChangedEventArgs { Reason = reason });
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;
        private int _pendingIndex = -1;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value >= Items.Count)
                {
                    _pendingIndex = value;
                    return;
                }
                _pendingIndex = -1;
                Select(Math.Max(-1, value));
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < Items.Count ? Items[_selectedIndex] : null; }
            set
            {
                var index = value == null ? -1 : Items.IndexOf(value);
                if (value == null || index >= 0)
                {
                    Select(index);
                }
            }
        }

        public object SelectedValue
        {
            get { return SelectedItem; }
            set { SelectedItem = value; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        internal virtual bool SelectsFirst
        {
            get { return false; }
        }

        private void Select(int index)
        {
            if (index == _selectedIndex)
            {
                return;
            }
            var old = SelectedItem;
            _selectedIndex = index;
            var item = SelectedItem;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old != null ? new List<object> { old } : new List<object>(), item != null ? new List<object> { item } : new List<object>()));
        }

        internal override void ItemInserted(int index, object item)
        {
            base.ItemInserted(index, item);
            if (_selectedIndex >= 0 && index <= _selectedIndex)
            {
                _selectedIndex++;
            }
            else if (_selectedIndex < 0 && SelectsFirst)
            {
                _selectedIndex = 0;
            }
            if (_pendingIndex >= 0 && _pendingIndex < Items.Count)
            {
                var pending = _pendingIndex;
                _pendingIndex = -1;
                Select(pending);
            }
        }

        internal override void ItemRemoved(int index)
        {
            base.ItemRemoved(index);
            if (index < _selectedIndex)
            {
                _selectedIndex--;
            }
            else if (index == _selectedIndex)
            {
                _selectedIndex = Items.Count + 1;
                Select(-1);
            }
        }

        internal override void ItemsCleared()
        {
            base.ItemsCleared();
            if (_selectedIndex >= 0)
            {
                _selectedIndex = int.MaxValue;
                Select(-1);
            }
        }
    }
}
