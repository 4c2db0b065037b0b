// Stand-in for AndroidX.AppCompat.Widget.AppCompatSpinner (androidx.appcompat): the AppCompat-tinted Spinner; behaves as Spinner.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatSpinner : Android.Widget.Spinner
    {
        protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    }
}
