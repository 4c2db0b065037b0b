// Stand-in for Android.Widget.ImageButton (Mono.Android): a clickable, focusable ImageView.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class ImageButton : ImageView
    {
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Clickable = true; Focusable = true; }
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
        /// <summary>
        /// Clickable is forced true here even when the attrs set it false; on Android it comes from
        /// the default style.
        /// </summary>
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Clickable = true; Focusable = true; }
    }
}
