// Stand-in for Windows.UI.Xaml.Media (WinRT): render transforms and projections.
using Windows.Foundation;

namespace Windows.UI.Xaml.Media
{
    public class GeneralTransform : DependencyObject
    {
        public virtual Point TransformPoint(Point point)
        {
            return point;
        }
    }

    public class Transform : GeneralTransform
    {
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }

        public double Y { get; set; }

        public override Point TransformPoint(Point point)
        {
            return new Point(point.X + X, point.Y + Y);
        }
    }

    public sealed class CompositeTransform : Transform
    {
        public double TranslateX { get; set; }

        public double TranslateY { get; set; }

        public override Point TransformPoint(Point point)
        {
            return new Point(point.X + TranslateX, point.Y + TranslateY);
        }
    }

    public class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
    }
}
