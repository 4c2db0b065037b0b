/*
 * Mirrors horizontal scrolling: each scroll change of this view is replayed on a partner
 * CustomXScrollView set through OutroCustomXScrollView, which keeps two panes aligned.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using IAttributeSet = Android.Util.IAttributeSet;

namespace App.Droid.Utils.Componentes
{
    public class CustomXScrollView : HorizontalScrollView
    {
        private CustomXScrollView _outroCustomXScrollView;

        public CustomXScrollView(Context context) : base(context)
        {}

        public CustomXScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {}

        public CustomXScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {}

        public CustomXScrollView OutroCustomXScrollView
        {
            set { _outroCustomXScrollView = value; }
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // The partner is dereferenced unconditionally, so it must be assigned before the first
            // scroll event. It smooth-scrolls to the same left and top offsets.
            _outroCustomXScrollView.SmoothScrollTo(l, t);

            base.OnScrollChanged(l, t, oldl, oldt);
        }
    }
}
