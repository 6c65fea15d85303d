// Stand-in for the WinRT app bar and icons (Windows.UI.Xaml.Controls): command bars with real command lists.
using System.Collections.Generic;

namespace Windows.UI.Xaml.Controls
{
    public interface ICommandBarElement
    {
    }

    public enum AppBarClosedDisplayMode
    {
        Compact,
        Minimal
    }

    public class AppBar : ContentControl
    {
        public AppBarClosedDisplayMode ClosedDisplayMode { get; set; }
    }

    public class CommandBar : AppBar
    {
        public IList<ICommandBarElement> PrimaryCommands { get; } = new List<ICommandBarElement>();

        public IList<ICommandBarElement> SecondaryCommands { get; } = new List<ICommandBarElement>();
    }

    public class AppBarButton : Button, ICommandBarElement
    {
        public string Label { get; set; }

        public IconElement Icon { get; set; }
    }

    public class IconElement : FrameworkElement
    {
    }

    public sealed class SymbolIcon : IconElement
    {
        public SymbolIcon()
        {
        }

        public SymbolIcon(Symbol symbol)
        {
            Symbol = symbol;
        }

        public Symbol Symbol { get; set; }
    }

    public enum Symbol
    {
        Clear = 0xE106,
        Remove = 0xE108,
        Cancel = 0xE10A,
        Home = 0xE10F,
        Setting = 0xE115,
        Find = 0xE11A,
        Upload = 0xE11C,
        Contact = 0xE13D,
        Pin = 0xE141,
        Refresh = 0xE149,
        List = 0xE14C,
        UnPin = 0xE196
    }
}
