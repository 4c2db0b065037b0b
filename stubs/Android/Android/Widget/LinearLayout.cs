// Stand-in for Android.Widget.LinearLayout (Mono.Android): lays its children one under the other (vertical) or side
// by side (horizontal); keeps orientation, gravity and each child's weight.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public const int ShowDividerNone = 0;
        public const int ShowDividerBeginning = 1;
        public const int ShowDividerMiddle = 2;
        public const int ShowDividerEnd = 4;

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        Orientation _orientacao = Orientation.Horizontal;
        public virtual Orientation Orientation
        {
            get => _orientacao;
            set { _orientacao = value; RequestLayout(); }
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public float WeightSum { get; set; } = -1f;
        public bool BaselineAligned { get; set; } = true;
        public int ShowDividers { get; set; }
        public Drawable DividerDrawable { get; set; }

        /// <summary>
        /// Horizontal measuring here ignores Weight, WeightSum and dividers, and uses MeasureChild,
        /// so margins are not taken out of the space offered to each child; Android shares leftover
        /// width by weight.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (Orientation == Orientation.Vertical) { base.OnMeasure(widthMeasureSpec, heightMeasureSpec); return; }
            int largura = 0, maxAltura = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (filho.Visibility == ViewStates.Gone) continue;
                MeasureChild(filho, widthMeasureSpec, heightMeasureSpec);
                var m = filho.LayoutParameters as MarginLayoutParams;
                largura += filho.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0);
                maxAltura = Math.Max(maxAltura, filho.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0));
            }
            SetMeasuredDimension(ResolveSize(Math.Max(largura + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(maxAltura + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>
        /// Horizontal layout here puts every child at the top padding, ignoring Gravity and each
        /// child's layout gravity, which Android applies.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Orientation == Orientation.Vertical) { base.OnLayout(changed, l, t, r, b); return; }
            int x = PaddingLeft;
            for (int i = 0; i < ChildCount; i++)
            {
                var filho = GetChildAt(i);
                if (filho.Visibility == ViewStates.Gone) continue;
                var m = filho.LayoutParameters as MarginLayoutParams;
                x += m?.LeftMargin ?? 0;
                int y = PaddingTop + (m?.TopMargin ?? 0);
                filho.Layout(x, y, x + filho.MeasuredWidth, y + filho.MeasuredHeight);
                x += filho.MeasuredWidth + (m?.RightMargin ?? 0);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                Weight = attrs?.GetAttributeFloatValue(LayoutInflater.NamespaceAndroid, "layout_weight", 0f) ?? 0f;
                var g = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "layout_gravity");
                if (!string.IsNullOrEmpty(g) && LayoutInflater.Enumeracao(typeof(GravityFlags), g) is GravityFlags gf) Gravity = gf;
            }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(MarginLayoutParams source) : base(source) { }
            public LayoutParams(LayoutParams source) : base(source) { Weight = source.Weight; Gravity = source.Gravity; }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }
}
