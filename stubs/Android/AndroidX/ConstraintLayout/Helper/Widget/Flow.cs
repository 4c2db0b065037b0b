// Stand-in for AndroidX.ConstraintLayout.Helper.Widget.Flow (androidx.constraintlayout): a virtual layout that places the
// views it refers to in a chain, wrapping to new lines; keeps its wrap mode, styles and gaps.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;

namespace AndroidX.ConstraintLayout.Helper.Widget
{
    public class Flow : VirtualLayout
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int WrapNone = 0;
        public const int WrapChain = 1;
        public const int WrapAligned = 2;
        public const int ChainSpread = 0;
        public const int ChainSpreadInside = 1;
        public const int ChainPacked = 2;

        public Flow(Context context) : base(context) { }
        /// <summary>
        /// The app:flow_* attributes (wrap mode, styles, gaps, orientation) are not read here, so
        /// XML gives only the defaults; the real Flow reads them.
        /// </summary>
        public Flow(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Flow(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Flow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int WrapMode { get; private set; } = WrapNone;
        public int HorizontalStyle { get; private set; } = ChainSpread;
        public int VerticalStyle { get; private set; } = ChainSpread;
        public int HorizontalGap { get; private set; }
        public int VerticalGap { get; private set; }
        public int FlowOrientation { get; private set; } = Horizontal;
        public int MaxElementsWrap { get; private set; } = -1;

        public void SetWrapMode(int mode) { WrapMode = mode; RequestLayout(); }
        public void SetHorizontalStyle(int style) { HorizontalStyle = style; RequestLayout(); }
        public void SetVerticalStyle(int style) { VerticalStyle = style; RequestLayout(); }
        public void SetHorizontalGap(int gap) { HorizontalGap = gap; RequestLayout(); }
        public void SetVerticalGap(int gap) { VerticalGap = gap; RequestLayout(); }
        public void SetOrientation(int orientation) { FlowOrientation = orientation; RequestLayout(); }
        public void SetMaxElementsWrap(int max) { MaxElementsWrap = max; RequestLayout(); }
    }
}
