// Stand-in for Android.Text.TextUtils, InputFilterLengthFilter, Layout / DynamicLayout, TextPaint (Mono.Android).
using System;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;
        public static string Join(string delimiter, System.Collections.IEnumerable tokens)
        {
            var partes = new System.Collections.Generic.List<string>();
            // A null token is joined here as an empty string, while Android's join appends the
            // text "null".
            foreach (var t in tokens) partes.Add(t?.ToString());
            return string.Join(delimiter, partes);
        }
        public static bool Equals(string a, string b) => a == b;
        /// <summary>
        /// A null string gives false in this stub, while Android's isDigitsOnly throws on null.
        /// </summary>
        public static bool IsDigitsOnly(string str) => str != null && System.Linq.Enumerable.All(str, char.IsDigit);

        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3, EndSmall = 4 }
    }

    /// <summary>Keeps the text at most Max characters long (Java's InputFilter.LengthFilter).</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int resta = Max - (dest.Length() - (dend - dstart));
            if (resta <= 0) return new Java.Lang.String("");
            if (resta >= end - start) return null;
            resta += start;
            if (char.IsHighSurrogate(source.CharAt(resta - 1)) && --resta == start) return new Java.Lang.String("");
            return source.SubSequenceFormatted(start, resta);
        }
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
        public TextPaint(Paint p) : base(p) { }
        public int LinkColor { get; set; }
        public int BgColor { get; set; }
    }

    public abstract class Layout : Java.Lang.Object
    {
        protected Layout(ICharSequence text, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd)
        {
            TextFormatted = text; Paint = paint; Width = width; Align = align; SpacingMultiplier = spacingMult; SpacingAdd = spacingAdd;
        }

        public ICharSequence TextFormatted { get; }
        public string Text => TextFormatted?.ToString();
        public TextPaint Paint { get; }
        public int Width { get; }
        public Alignment Align { get; }
        public float SpacingMultiplier { get; }
        public float SpacingAdd { get; }
        public int LineCount => Linhas().Length;
        /// <summary>
        /// The height comes from TextSize, SpacingMultiplier and SpacingAdd, not from font metrics
        /// as in Android. For example, 3 lines at size 12 with multiplier 1 and add 2 give 36 + 4 =
        /// 40.
        /// </summary>
        public int Height => (int)System.Math.Ceiling(LineCount * (Paint?.TextSize ?? 12f) * SpacingMultiplier + (LineCount - 1) * SpacingAdd);

        /// <summary>The text broken into lines that fit Width (at Paint.MeasureText's width per character).</summary>
        public string[] Linhas()
        {
            var texto = Text?.ToString() ?? "";
            float larguraDoCaractere = Paint?.MeasureText("m") ?? 6f;
            int porLinha = System.Math.Max(1, (int)(Width / System.Math.Max(1f, larguraDoCaractere)));
            var linhas = new System.Collections.Generic.List<string>();
            foreach (var paragrafo in texto.Split('\n'))
            {
                var resto = paragrafo;
                while (resto.Length > porLinha)
                {
                    int corte = resto.LastIndexOf(' ', porLinha);
                    if (corte <= 0) corte = porLinha;
                    linhas.Add(resto.Substring(0, corte));
                    resto = resto.Substring(corte).TrimStart(' ');
                }
                linhas.Add(resto);
            }
            return linhas.ToArray();
        }

        /// <summary>The line under the vertical position (in pixels from the top), clamped to the existing lines.</summary>
        public int GetLineForVertical(int vertical)
        {
            float altura = (Paint?.TextSize ?? 12f) * SpacingMultiplier + SpacingAdd;
            int linha = (int)(vertical / System.Math.Max(1f, altura));
            return System.Math.Max(0, System.Math.Min(linha, LineCount - 1));
        }

        /// <summary>The character offset in Text nearest the horizontal position on the given line.</summary>
        public int GetOffsetForHorizontal(int line, float horiz)
        {
            var texto = Text?.ToString() ?? "";
            var linhas = Linhas();
            int inicio = 0;
            for (int i = 0; i < line && i < linhas.Length; i++)
                inicio = System.Math.Max(inicio, texto.IndexOf(linhas[i], inicio, StringComparison.Ordinal)) + linhas[i].Length;
            if (line >= linhas.Length) return texto.Length;
            inicio = System.Math.Max(inicio, texto.IndexOf(linhas[line], inicio, StringComparison.Ordinal));
            float larguraDoCaractere = Paint?.MeasureText("m") ?? 6f;
            int coluna = (int)(horiz / System.Math.Max(1f, larguraDoCaractere));
            return inicio + System.Math.Max(0, System.Math.Min(coluna, linhas[line].Length));
        }

        public void Draw(Canvas canvas)
        {
            float altura = (Paint?.TextSize ?? 12f) * SpacingMultiplier + SpacingAdd;
            var linhas = Linhas();
            // Every line is drawn at x 0, so Align has no effect here, unlike Android's Layout,
            // which places each line by its alignment.
            for (int i = 0; i < linhas.Length; i++) canvas.DrawText(linhas[i], 0, (i + 1) * altura, Paint);
        }

        public enum Alignment { AlignNormal = 0, AlignOpposite = 1, AlignCenter = 2 }
    }

    public class DynamicLayout : Layout
    {
        /// <summary>
        /// includepad is ignored here and in StaticLayout, while Android adds font padding above
        /// and below when it is true.
        /// </summary>
        public DynamicLayout(ICharSequence @base, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : base(@base, paint, width, align, spacingmult, spacingadd) { }
        public DynamicLayout(string @base, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : base(new Java.Lang.String(@base ?? ""), paint, width, align, spacingmult, spacingadd) { }
    }

    public class StaticLayout : Layout
    {
        public StaticLayout(ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : base(source, paint, width, align, spacingmult, spacingadd) { }
    }
}
