// Stand-in for Google.Android.Material.Card.MaterialCardView (material): a CardView with a stroke and, when
// checkable, a checked state.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using AndroidX.CardView.Widget;

namespace Google.Android.Material.Card
{
    public class MaterialCardView : CardView
    {
        bool _marcado;

        protected MaterialCardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialCardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checkable { get; set; }
        public bool Checked
        {
            get => _marcado;
            set
            {
                // Unlike the material card, whose setter goes through a toggle that checks
                // Enabled, a disabled checkable card still changes here; only Toggle checks
                // Enabled.
                if (!Checkable || _marcado == value) return;
                _marcado = value;
                RefreshDrawableState();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
            }
        }
        public void Toggle() { if (Checkable && Enabled) Checked = !Checked; }

        public int StrokeColor { get; set; }
        public ColorStateList StrokeColorStateList { get; set; }
        public int StrokeWidth { get; set; }
        public ColorStateList RippleColor { get; set; }
        public bool Dragged { get; set; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(MaterialCardView card, bool isChecked) { Card = card; IsChecked = isChecked; }
            public MaterialCardView Card { get; }
            public bool IsChecked { get; }
        }
    }
}
