// Stand-in for Android.Graphics.Matrix (Mono.Android): a 3x3 affine transform (scale / translate) with its nine values.
using System;

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
        public const int MscaleX = 0, MskewX = 1, MtransX = 2, MskewY = 3, MscaleY = 4, MtransY = 5, Mpersp0 = 6, Mpersp1 = 7, Mpersp2 = 8;
        readonly float[] _v = new float[9];

        public Matrix() => Reset();
        public Matrix(Matrix src) => Set(src);

        public void Reset()
        {
            Array.Clear(_v, 0, 9);
            _v[MscaleX] = _v[MscaleY] = _v[Mpersp2] = 1f;
        }
        public void Set(Matrix src) { if (src == null) Reset(); else Array.Copy(src._v, _v, 9); }
        public void GetValues(float[] values) => Array.Copy(_v, values, 9);
        public void SetValues(float[] values) => Array.Copy(values, _v, 9);
        public bool IsIdentity => _v[MscaleX] == 1 && _v[MscaleY] == 1 && _v[MtransX] == 0 && _v[MtransY] == 0 && _v[MskewX] == 0 && _v[MskewY] == 0;

        public void SetScale(float sx, float sy) { Reset(); _v[MscaleX] = sx; _v[MscaleY] = sy; }
        public void SetScale(float sx, float sy, float px, float py) { SetScale(sx, sy); _v[MtransX] = px - sx * px; _v[MtransY] = py - sy * py; }
        public void SetTranslate(float dx, float dy) { Reset(); _v[MtransX] = dx; _v[MtransY] = dy; }

        // post: this = T * this
        public bool PostTranslate(float dx, float dy) { _v[MtransX] += dx; _v[MtransY] += dy; return true; }
        public bool PostScale(float sx, float sy) => PostScale(sx, sy, 0, 0);
        public bool PostScale(float sx, float sy, float px, float py)
        {
            _v[MscaleX] *= sx; _v[MskewX] *= sx; _v[MtransX] = (_v[MtransX] - px) * sx + px;
            _v[MskewY] *= sy; _v[MscaleY] *= sy; _v[MtransY] = (_v[MtransY] - py) * sy + py;
            return true;
        }
        public bool PreTranslate(float dx, float dy)
        {
            _v[MtransX] += _v[MscaleX] * dx + _v[MskewX] * dy;
            _v[MtransY] += _v[MskewY] * dx + _v[MscaleY] * dy;
            return true;
        }
        /// <summary>
        /// Maps affinely and ignores Mpersp0..2. Android divides each point by the perspective
        /// row's result, and its IsIdentity checks those values too.
        /// </summary>
        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _v[MscaleX] * x + _v[MskewX] * y + _v[MtransX];
                pts[i + 1] = _v[MskewY] * x + _v[MscaleY] * y + _v[MtransY];
            }
        }
    }
}
