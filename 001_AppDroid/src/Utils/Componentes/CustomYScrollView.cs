/*
 * Mirrors vertical scrolling: each scroll change of this view is replayed on a partner
 * CustomYScrollView set through OutroCustomYScrollView, which keeps two panes aligned.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using IAttributeSet = Android.Util.IAttributeSet;

namespace App.Droid.Utils.Componentes
{
    public class CustomYScrollView : ScrollView
    {
        private CustomYScrollView _outroCustomYScrollView;

        public CustomYScrollView(Context context) : base(context)
        {
        }

        public CustomYScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomYScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public CustomYScrollView OutroCustomYScrollView
        {
            set { _outroCustomYScrollView = value; }
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // The partner is dereferenced unconditionally, so it must be assigned before the first
            // scroll event. It smooth-scrolls to the same left and top offsets.
            _outroCustomYScrollView.SmoothScrollTo(l, t);

            base.OnScrollChanged(l, t, oldl, oldt);
        }
    }
}
