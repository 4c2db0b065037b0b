// Stand-in for the Android.Text.Style spans (Mono.Android): colour, style, image, alignment, link and clickable spans.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    public abstract class MetricAffectingSpan : CharacterStyle { }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public ForegroundColorSpan(int color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.Color = new Color(ForegroundColor);
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { BackgroundColor = color; }
        public int BackgroundColor { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.BgColor = BackgroundColor;
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.Typeface = Typeface.Create(tp.Typeface, Style);
    }

    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp) => tp.Flags |= PaintFlags.UnderlineText;
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.TextSize *= SizeChange;
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
        /// <summary>
        /// Only the underline is set; Android's ClickableSpan also paints the text in the paint's
        /// link colour.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds) => ds.Flags |= PaintFlags.UnderlineText;
    }

    /// <summary>A link: clicking it asks the system to view the URL (the device shows it as a line).</summary>
    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        public override void OnClick(View widget)
        {
            // No browser application-id extra is added and a failed start is not caught; Android's
            // URLSpan puts the package name in that extra and logs, rather than throws, when no
            // activity takes the link.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL));
            widget.Context.StartActivity(intent);
        }
    }

    public enum SpanAlign { Bottom = 0, Baseline = 1, Center = 2 }

    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Drawable drawable) : this(drawable, SpanAlign.Bottom) { }
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) { Drawable = drawable; VerticalAlignment = verticalAlignment; }
        public ImageSpan(Context context, int resourceId) : this(Drawable.DoRecurso(context, resourceId)) { }
        public ImageSpan(Context context, int resourceId, SpanAlign verticalAlignment) : this(Drawable.DoRecurso(context, resourceId), verticalAlignment) { }
        public ImageSpan(Context context, Bitmap bitmap) : this(new BitmapDrawable(context?.Resources, bitmap)) { }
        public Drawable Drawable { get; }
        public SpanAlign VerticalAlignment { get; }
    }

    public interface IAlignmentSpan : Android.Runtime.IJavaObject
    {
        Layout.Alignment Alignment { get; }
    }

    public class AlignmentSpanStandard : Java.Lang.Object, IAlignmentSpan
    {
        public AlignmentSpanStandard(Layout.Alignment align) { Alignment = align; }
        public Layout.Alignment Alignment { get; }
    }
}
