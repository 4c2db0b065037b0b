// Stand-in for AndroidX.AppCompat.Widget.AppCompatTextView (androidx.appcompat): the AppCompat-tinted TextView; behaves as TextView.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : Android.Widget.TextView
    {
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    }
}
