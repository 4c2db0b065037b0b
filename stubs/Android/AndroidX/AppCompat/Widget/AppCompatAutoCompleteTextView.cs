// Stand-in for AndroidX.AppCompat.Widget.AppCompatAutoCompleteTextView (androidx.appcompat): the AppCompat-tinted AutoCompleteTextView; behaves as AutoCompleteTextView.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatAutoCompleteTextView : Android.Widget.AutoCompleteTextView
    {
        protected AppCompatAutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AppCompatAutoCompleteTextView(Context context) : base(context) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    }
}
