// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB colour value, with ParseColor and the named colours.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff); }

        public byte A => (byte)((_argb >> 24) & 0xff);
        public byte R => (byte)((_argb >> 16) & 0xff);
        public byte G => (byte)((_argb >> 8) & 0xff);
        public byte B => (byte)(_argb & 0xff);
        public int ToArgb() => _argb;

        public static int Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha).ToArgb();
        public static int Rgb(int red, int green, int blue) => Argb(255, red, green, blue);
        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        /// <summary>#RRGGBB, #AARRGGBB or a colour name (red, blue, green, black, white, gray, cyan, magenta, yellow...).</summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString)) throw new Java.Lang.IllegalArgumentException("Unknown color");
            if (colorString[0] == '#')
            {
                if ((colorString.Length != 7 && colorString.Length != 9) ||
                    !long.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var valor))
                    throw new Java.Lang.IllegalArgumentException("Unknown color");
                if (colorString.Length == 7) valor |= 0xff000000;
                return new Color(unchecked((int)valor));
            }
            switch (colorString.ToLowerInvariant())
            {
                case "black": return Black;
                case "darkgray": case "darkgrey": return new Color(unchecked((int)0xFF444444));
                case "gray": case "grey": return new Color(unchecked((int)0xFF888888));
                case "lightgray": case "lightgrey": return new Color(unchecked((int)0xFFCCCCCC));
                case "white": return White;
                case "red": return new Color(unchecked((int)0xFFFF0000));
                case "green": case "lime": return new Color(unchecked((int)0xFF00FF00));
                case "blue": return new Color(unchecked((int)0xFF0000FF));
                case "yellow": return new Color(unchecked((int)0xFFFFFF00));
                case "cyan": case "aqua": return new Color(unchecked((int)0xFF00FFFF));
                case "magenta": case "fuchsia": return new Color(unchecked((int)0xFFFF00FF));
                case "maroon": return new Color(unchecked((int)0xFF800000));
                case "navy": return new Color(unchecked((int)0xFF000080));
                case "olive": return new Color(unchecked((int)0xFF808000));
                case "purple": return new Color(unchecked((int)0xFF800080));
                case "silver": return new Color(unchecked((int)0xFFC0C0C0));
                case "teal": return new Color(unchecked((int)0xFF008080));
                default: throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color Purple => new Color(unchecked((int)0xFF800080));
        public static Color Orange => new Color(unchecked((int)0xFFFFA500));
        public static Color LightGoldenrodYellow => new Color(unchecked((int)0xFFFAFAD2));

        public static implicit operator int(Color color) => color._argb;
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;
        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => _argb;
        public override string ToString() => $"#{unchecked((uint)_argb):X8}";
    }
}
