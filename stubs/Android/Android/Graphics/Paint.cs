// Stand-in for Android.Graphics.Paint, PorterDuff, ColorFilter, Xfermode, Typeface (Mono.Android): drawing settings.
using System;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) { Flags = flags; }
        /// <summary>
        /// Copies only colour, text size, flags, xfermode, colour filter and typeface. Android's
        /// copy constructor copies every setting, including stroke width, style, alignment and
        /// shadow.
        /// </summary>
        public Paint(Paint paint) { Color = paint.Color; TextSize = paint.TextSize; Flags = paint.Flags; Xfermode = paint.Xfermode; ColorFilter = paint.ColorFilter; Typeface = paint.Typeface; }

        public Color Color { get; set; } = Color.Black;
        public int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, (byte)value); }
        public float TextSize { get; set; } = 12f;
        public PaintFlags Flags { get; set; }
        public bool AntiAlias { get => Flags.HasFlag(PaintFlags.AntiAlias); set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        /// <summary>
        /// Kept apart from Flags here, while on Android fake bold and the FakeBoldText flag are one
        /// setting.
        /// </summary>
        public bool FakeBoldText { get; set; }
        public float StrokeWidth { get; set; }
        public Style PaintStyle { get; set; } = Style.Fill;
        public Align TextAlign { get; set; } = Align.Left;
        public Typeface Typeface { get; set; }
        public Xfermode Xfermode { get; private set; }
        public ColorFilter ColorFilter { get; private set; }
        public float ShadowRadius { get; private set; }
        public float ShadowDx { get; private set; }
        public float ShadowDy { get; private set; }
        public Color ShadowColor { get; private set; }

        public Xfermode SetXfermode(Xfermode xfermode) => Xfermode = xfermode;
        public ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
        public void SetStyle(Style style) => PaintStyle = style;
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
            ShadowRadius = radius; ShadowDx = dx; ShadowDy = dy; ShadowColor = shadowColor;
        }
        public void ClearShadowLayer() => ShadowRadius = 0;
        /// <summary>Text width: half the text size per character (the device draws no glyphs).</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;

        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
        public enum Align { Left = 0, Center = 1, Right = 2 }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32,
        LinearText = 64, SubpixelText = 128
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, DstOver = 4, SrcIn = 5, DstIn = 6, SrcOut = 7, DstOut = 8, SrcAtop = 9, DstAtop = 10, Xor = 11, Darken = 16, Lighten = 17, Multiply = 13, Screen = 14, Add = 12, Overlay = 15 }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class Xfermode : Java.Lang.Object { }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }
        public PorterDuff.Mode Mode { get; }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string familia, TypefaceStyle estilo) { Familia = familia; Style = estilo; }
        public string Familia { get; }
        public TypefaceStyle Style { get; }
        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
        public bool IsItalic => (Style & TypefaceStyle.Italic) != 0;

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName ?? "sans-serif", style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Familia ?? "sans-serif", style);
        public static Typeface DefaultFromStyle(TypefaceStyle style) => new Typeface("sans-serif", style);
    }
}
