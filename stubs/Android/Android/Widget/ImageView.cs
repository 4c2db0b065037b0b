// Stand-in for Android.Widget.ImageView (Mono.Android): keeps its drawable (from a resource, bitmap or drawable),
// scale type, matrix, tint and colour filter.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        ScaleType _escala = ScaleType.FitCenter;

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public Drawable Drawable { get; private set; }
        /// <summary>The drawable resource last set with SetImageResource (0 when the image came from elsewhere).</summary>
        public int RecursoDaImagem { get; private set; }

        public virtual void SetImageResource(int resId)
        {
            RecursoDaImagem = resId;
            Drawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
            Invalidate();
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            RecursoDaImagem = 0;
            Drawable = drawable;
            Invalidate();
        }

        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
        /// <summary>
        /// Only the URI's path is read as a file here; Android also loads content and
        /// android.resource URIs through the content resolver.
        /// </summary>
        public virtual void SetImageURI(Android.Net.Uri uri) => SetImageDrawable(uri == null ? null : Drawable.CreateFromPath(uri.Path));

        public ScaleType GetScaleType() => _escala;
        public void SetScaleType(ScaleType scaleType) { _escala = scaleType ?? throw new Java.Lang.NullPointerException(); Invalidate(); }

        public Matrix ImageMatrix { get; set; } = new Matrix();
        public bool AdjustViewBounds { get; set; }
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        /// <summary>
        /// Only stored here; Android applies the alpha to the drawable and redraws.
        /// </summary>
        public int ImageAlpha { get; set; } = 255;
        public ColorStateList ImageTintList { get; set; }
        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        /// <summary>
        /// MaxWidth and MaxHeight are only stored here; Android caps the measured size by them when
        /// AdjustViewBounds is set.
        /// </summary>
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public void SetMaxWidth(int maxWidth) => MaxWidth = maxWidth;
        public void SetMaxHeight(int maxHeight) => MaxHeight = maxHeight;

        public sealed class ScaleType : Java.Lang.Object
        {
            readonly string _nome;
            ScaleType(string nome) { _nome = nome; }
            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
            public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
            public override string ToString() => _nome;
        }
    }
}
