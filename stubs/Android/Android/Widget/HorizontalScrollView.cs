// Stand-in for Android.Widget.HorizontalScrollView (Mono.Android): a FrameLayout that keeps its horizontal scroll
// position.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class HorizontalScrollView : FrameLayout
    {
        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;

        /// <summary>
        /// The smooth scrolls jump at once, where Android animates them, and FullScroll only
        /// scrolls, without moving focus as Android does, and always returns true.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);

        public bool FullScroll(FocusSearchDirection direction)
        {
            var filho = GetChildAt(0);
            int fim = filho == null ? 0 : Math.Max(0, filho.Width - Width);
            ScrollTo(direction == FocusSearchDirection.Left ? 0 : fim, ScrollY);
            return true;
        }
    }
}
