// Stand-in for Windows.UI.Xaml.Shapes (WinRT): shapes that only keep their properties.
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public sealed class Rectangle : Shape
    {
    }
}
