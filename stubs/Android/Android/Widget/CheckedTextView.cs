// Stand-in for Android.Widget.CheckedTextView (Mono.Android): a TextView with a check mark and a checked state.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class CheckedTextView : TextView, ICheckable
    {
        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        bool _marcado;
        public virtual bool Checked
        {
            get => _marcado;
            set { if (_marcado != value) { _marcado = value; RefreshDrawableState(); } }
        }

        public virtual void Toggle() => Checked = !Checked;

        public Drawable CheckMarkDrawable { get; private set; }
        public void SetCheckMarkDrawable(int resId) => CheckMarkDrawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
        public void SetCheckMarkDrawable(Drawable d) => CheckMarkDrawable = d;
    }
}
