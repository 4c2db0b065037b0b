// Stand-in for Android.Widget.Spinner (Mono.Android): shows its adapter's items and keeps the selected one; a tap
// (PerformClick) opens its list, and SetSelection picks an item.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class Spinner : AbsSpinner
    {
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Spinner(Context context) : base(context) { Focusable = true; }
        public Spinner(Context context, SpinnerMode mode) : this(context) { Mode = mode; }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Focusable = true; }

        public SpinnerMode Mode { get; } = SpinnerMode.Dropdown;
        public string Prompt { get; set; }
        public int DropDownWidth { get; set; }
        public int DropDownHorizontalOffset { get; set; }
        public int DropDownVerticalOffset { get; set; }
        public Drawable PopupBackground { get; set; }
        public void SetPopupBackgroundResource(int resId) => PopupBackground = Drawable.DoRecurso(Context, resId);

        /// <summary>True while its list of items is open (after a tap), until an item is picked.</summary>
        public bool ListaAberta { get; private set; }

        public override bool PerformClick()
        {
            bool tratado = base.PerformClick();
            if (!tratado && Enabled && Count > 0) { ListaAberta = true; tratado = true; }
            return tratado;
        }

        public override void SetSelection(int position)
        {
            ListaAberta = false;
            base.SetSelection(position);
        }
    }

    public enum SpinnerMode { Dialog = 0, Dropdown = 1 }
}
