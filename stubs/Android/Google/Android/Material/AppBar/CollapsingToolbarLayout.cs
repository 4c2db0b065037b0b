// Stand-in for Google.Android.Material.AppBar.CollapsingToolbarLayout (material): a FrameLayout around the toolbar that
// keeps the collapsing title (shown when TitleEnabled) and its colours.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Google.Android.Material.AppBar
{
    public class CollapsingToolbarLayout : FrameLayout
    {
        protected CollapsingToolbarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var titulo = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "title");
            if (titulo != null) Title = global::Android.Host.Recursos.Resolver(titulo);
            TitleEnabled = attrs?.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "titleEnabled", true) ?? true;
        }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public bool TitleEnabled { get; set; } = true;
        public ICharSequence TitleFormatted { get; set; }
        public string Title
        {
            get => TitleFormatted?.ToString();
            set => TitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public Drawable ContentScrim { get; set; }
        public void SetContentScrimColor(int color) => ContentScrim = new ColorDrawable(new Color(color));
        public void SetContentScrimResource(int resId) => ContentScrim = Drawable.DoRecurso(Context, resId);
        public Drawable StatusBarScrim { get; set; }
        public int ExpandedTitleColor { get; private set; }
        public void SetExpandedTitleColor(int color) => ExpandedTitleColor = color;
        public int CollapsedTitleTextColor { get; private set; }
        public void SetCollapsedTitleTextColor(int color) => CollapsedTitleTextColor = color;
        public void SetCollapsedTitleTextColor(Color color) => CollapsedTitleTextColor = color.ToArgb();
        /// <summary>
        /// Both text appearance setters do nothing here, while the material widget applies the
        /// style to the title.
        /// </summary>
        public void SetCollapsedTitleTextAppearance(int resId) { }
        public void SetExpandedTitleTextAppearance(int resId) { }
        public GravityFlags ExpandedTitleGravity { get; set; }
        public GravityFlags CollapsedTitleGravity { get; set; }
        public Typeface CollapsedTitleTypeface { get; set; }
        public Typeface ExpandedTitleTypeface { get; set; }
        public int ScrimVisibleHeightTrigger { get; set; }
        /// <summary>
        /// Does nothing here; the material widget shows or hides its scrims.
        /// </summary>
        public void SetScrimsShown(bool shown) { }

        public new class LayoutParams : FrameLayout.LayoutParams
        {
            public const int CollapseModeOff = 0;
            public const int CollapseModePin = 1;
            public const int CollapseModeParallax = 2;

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }

            public int CollapseMode { get; set; }
            public float ParallaxMultiplier { get; set; } = 0.5f;
        }
    }
}
