// Stand-in for AndroidX.AppCompat.Widget.AppCompatImageView (androidx.appcompat): the AppCompat-tinted ImageView; behaves as ImageView.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatImageView : Android.Widget.ImageView
    {
        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ColorStateList SupportImageTintList { get => ImageTintList; set => ImageTintList = value; }
        public ColorStateList SupportBackgroundTintList { get => BackgroundTintList; set => BackgroundTintList = value; }
    }
}
