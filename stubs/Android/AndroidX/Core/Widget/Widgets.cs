// Stand-in for AndroidX.Core.Widget.ImageViewCompat / NestedScrollView (androidx.core): image tint helpers, and the
// scroll view that takes part in nested scrolling (scrolls as a ScrollView).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AndroidX.Core.Widget
{
    public class ImageViewCompat : Java.Lang.Object
    {
        protected ImageViewCompat() { }

        public static ColorStateList GetImageTintList(ImageView view) => view.ImageTintList;
        public static void SetImageTintList(ImageView view, ColorStateList tintList) => view.ImageTintList = tintList;
    }

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Only stored here; the real view stretches its child to the viewport height when this is
        /// set.
        /// </summary>
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;

        /// <summary>
        /// This scroll is immediate here; the real view animates it.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(int direction)
        {
            ScrollTo(ScrollX, direction == (int)Android.Views.FocusSearchDirection.Up ? 0 : Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height));
            return true;
        }
    }
}
