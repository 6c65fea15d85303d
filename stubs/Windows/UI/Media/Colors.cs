// Stand-in for Windows.UI (WinRT): Color and the named Colors.
using System;

namespace Windows.UI
{
    public struct Color : IEquatable<Color>
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);

        public static Color Red => Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);

        public static Color Transparent => Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);

        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
    }
}
