// Stand-in for AndroidX.AppCompat.Widget.LinearLayoutCompat (androidx.appcompat): a linear group with its orientation.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class LinearLayoutCompat : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only android:orientation is read; XML gravity and weightSum are ignored, unlike
            // AppCompat.
            if (attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "orientation") == "vertical") Orientation = Vertical;
        }
        public LinearLayoutCompat(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected LinearLayoutCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Orientation { get; set; } = Horizontal;
        public int Gravity { get; set; }
        public float WeightSum { get; set; } = -1f;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                // Only layout_weight is read; AppCompat also reads layout_gravity.
                if (float.TryParse(attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var peso)) Weight = peso;
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public float Weight { get; set; }
            public int Gravity { get; set; } = -1;
        }
    }
}
