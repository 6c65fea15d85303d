// Stand-in for Windows.UI.Xaml.Documents (WinRT): text runs of a TextBlock.
using System.Collections.ObjectModel;

namespace Windows.UI.Xaml.Documents
{
    public class Inline : DependencyObject
    {
        internal virtual string PlainText
        {
            get { return string.Empty; }
        }
    }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = string.Empty;

        internal override string PlainText
        {
            get { return Text; }
        }
    }

    public sealed class InlineCollection : Collection<Inline>
    {
        private readonly DependencyObject _owner;

        internal InlineCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Inline item)
        {
            item.InheritanceParent = _owner;
            base.InsertItem(index, item);
        }
    }
}
