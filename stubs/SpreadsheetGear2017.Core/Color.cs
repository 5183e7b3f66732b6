// Stand-in for SpreadsheetGear (not served): its colour value and named colours.
namespace SpreadsheetGear
{
    public struct Color : System.IEquatable<Color>
    {
        private Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color FromArgb(int alpha, int red, int green, int blue) => new Color((byte)alpha, (byte)red, (byte)green, (byte)blue);
        public static Color FromArgb(int red, int green, int blue) => FromArgb(255, red, green, blue);
        public static Color FromArgb(int argb) => FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public bool Equals(Color other) => ToArgb() == other.ToArgb();
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => ToArgb();
        public static bool operator ==(Color left, Color right) => left.Equals(right);
        public static bool operator !=(Color left, Color right) => !left.Equals(right);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255);
        public static Color LightGray => Color.FromArgb(211, 211, 211);
        public static Color Gray => Color.FromArgb(128, 128, 128);
        public static Color Red => Color.FromArgb(255, 0, 0);
        public static Color Green => Color.FromArgb(0, 128, 0);
        public static Color Blue => Color.FromArgb(0, 0, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 0);
    }
}
