// Stand-in for Android.Widget.FrameLayout (Mono.Android): stacks its children over each other.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public bool MeasureAllChildren { get; set; }
        public GravityFlags ForegroundGravity { get; set; }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxLargura = 0, maxAltura = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (filho.Visibility == ViewStates.Gone && !MeasureAllChildren) continue;
                // Margins are left out of the measured size here, where Android measures each
                // child with its margins and adds them.
                MeasureChild(filho, widthMeasureSpec, heightMeasureSpec);
                maxLargura = Math.Max(maxLargura, filho.MeasuredWidth);
                maxAltura = Math.Max(maxAltura, filho.MeasuredHeight);
            }
            SetMeasuredDimension(ResolveSize(Math.Max(maxLargura + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(maxAltura + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>
        /// Every child is placed at the top left inside padding and margins, and
        /// LayoutParams.Gravity is ignored, unlike Android, which places each child by its
        /// layout_gravity.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (filho.Visibility == ViewStates.Gone) continue;
                var m = filho.LayoutParameters as MarginLayoutParams;
                int x = PaddingLeft + (m?.LeftMargin ?? 0), y = PaddingTop + (m?.TopMargin ?? 0);
                filho.Layout(x, y, x + filho.MeasuredWidth, y + filho.MeasuredHeight);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public const int UnspecifiedGravity = -1;

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var g = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "layout_gravity");
                if (!string.IsNullOrEmpty(g) && LayoutInflater.Enumeracao(typeof(GravityFlags), g) is GravityFlags gf) Gravity = gf;
            }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { }
            public LayoutParams(LayoutParams source) : base(source) { Gravity = source.Gravity; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)UnspecifiedGravity;
        }
    }
}
