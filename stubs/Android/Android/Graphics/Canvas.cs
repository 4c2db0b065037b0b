// Stand-in for Android.Graphics.Canvas (Mono.Android): the device draws no pixels, so a canvas keeps the list of what was
// drawn on it (text, bitmaps, shapes) with the current translation and save stack.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly Stack<(float X, float Y)> _salvos = new Stack<(float, float)>();
        readonly List<string> _operacoes = new List<string>();
        float _dx, _dy;
        int _largura, _altura;

        public Canvas() { }
        public Canvas(Bitmap bitmap) => SetBitmap(bitmap);

        /// <summary>What has been drawn, one line per operation, in drawing coordinates.</summary>
        public IReadOnlyList<string> Operacoes => _operacoes;
        public Bitmap Bitmap { get; private set; }
        public int Width => Bitmap?.Width ?? _largura;
        public int Height => Bitmap?.Height ?? _altura;
        public int SaveCount => _salvos.Count + 1;

        /// <summary>Stand-in hook: the size of the screen area a view draws into.</summary>
        public void DefinirTamanho(int largura, int altura) { _largura = largura; _altura = altura; }

        public void SetBitmap(Bitmap bitmap)
        {
            if (bitmap != null && !bitmap.IsMutable) throw new Java.Lang.IllegalStateException("Immutable bitmap passed to Canvas constructor");
            Bitmap = bitmap;
            _dx = _dy = 0;
            _salvos.Clear();
        }

        public int Save() { _salvos.Push((_dx, _dy)); return _salvos.Count; }
        public void Restore()
        {
            if (_salvos.Count == 0) throw new Java.Lang.IllegalStateException("Underflow in restore - more restores than saves");
            (_dx, _dy) = _salvos.Pop();
        }
        public void RestoreToCount(int saveCount) { while (_salvos.Count >= saveCount && _salvos.Count > 0) Restore(); }
        public void Translate(float dx, float dy) { _dx += dx; _dy += dy; }

        public void DrawColor(Color color) => Anotar($"color {color}");
        public void DrawColor(Color color, PorterDuff.Mode mode) => Anotar($"color {color} {mode}");
        public void DrawText(string text, float x, float y, Paint paint) => Anotar($"text \"{text}\" at {P(x, y)}");
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Anotar($"bitmap {bitmap?.Width}x{bitmap?.Height} at {P(left, top)}");
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => Anotar($"bitmap {bitmap?.Width}x{bitmap?.Height} into {dst}");
        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) => Anotar($"bitmap {bitmap?.Width}x{bitmap?.Height} with matrix");
        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Anotar($"circle r={radius.ToString(CultureInfo.InvariantCulture)} at {P(cx, cy)}");
        public void DrawRect(Rect r, Paint paint) => Anotar($"rect {r}");
        public void DrawRect(RectF r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Anotar($"rect {P(left, top)}-{P(right, bottom)}");
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Anotar($"line {P(startX, startY)}-{P(stopX, stopY)}");

        void Anotar(string operacao) => _operacoes.Add(operacao);
        string P(float x, float y) => string.Format(CultureInfo.InvariantCulture, "({0},{1})", x + _dx, y + _dy);
    }
}
