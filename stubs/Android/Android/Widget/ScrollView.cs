// Stand-in for Android.Widget.ScrollView (Mono.Android): a FrameLayout that keeps its vertical scroll position.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ScrollView : FrameLayout
    {
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;

        /// <summary>
        /// Jumps straight to the position here; Android animates the scroll when
        /// SmoothScrollingEnabled is set.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);

        public bool FullScroll(FocusSearchDirection direction)
        {
            var filho = GetChildAt(0);
            int fim = filho == null ? 0 : Math.Max(0, filho.Height - Height);
            ScrollTo(ScrollX, direction == FocusSearchDirection.Up ? 0 : fim);
            return true;
        }

        public bool PageScroll(FocusSearchDirection direction)
        {
            ScrollBy(0, direction == FocusSearchDirection.Up ? -Height : Height);
            return true;
        }
    }
}
