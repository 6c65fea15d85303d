// Stand-in for Windows.UI.Xaml.Media and .Media.Imaging (WinRT): brushes, fonts, image sources and media enums.
using System;

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }

        public override string ToString()
        {
            return Source;
        }
    }

    public class ImageSource : DependencyObject
    {
    }

    public enum Stretch
    {
        Fill = 1,
        Uniform = 2,
        UniformToFill = 3
    }

    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }

    public enum AudioCategory
    {
        Other
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
