// Stand-in for Google.Android.Material.Chip.Chip (material): a compact CheckBox-like button; a tap toggles it only
// when checkable, and its close icon raises CloseIconClick.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Chip
{
    public class Chip : CheckBox
    {
        View.IOnClickListener _cliqueNoFechar;

        protected Chip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Chip(Context context) : base(context) { }
        public Chip(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Chip(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler CloseIconClick;

        public bool Checkable { get; set; }

        public override bool Checked
        {
            get => base.Checked;
            set { if (Checkable) base.Checked = value; }
        }

        public override void Toggle()
        {
            if (Checkable) base.Toggle();
        }

        /// <summary>
        /// These colour, icon and stroke values are only stored and never drawn. The resource
        /// setters read a single colour where the material chip loads a colour state list.
        /// </summary>
        public ColorStateList ChipBackgroundColor { get; set; }
        public void SetChipBackgroundColorResource(int id) => ChipBackgroundColor = ColorStateList.ValueOf(new global::Android.Graphics.Color(Context.Resources.GetColor(id, null)));
        public ColorStateList ChipStrokeColor { get; set; }
        public float ChipStrokeWidth { get; set; }
        public float ChipCornerRadius { get; set; }
        public Drawable ChipIcon { get; set; }
        public void SetChipIconResource(int id) => ChipIcon = id == 0 ? null : Drawable.DoRecurso(Context, id);
        public bool ChipIconVisible { get; set; }
        public Drawable CheckedIcon { get; set; }
        public bool CheckedIconVisible { get; set; }
        public Drawable CloseIcon { get; set; }
        public void SetCloseIconResource(int id) => CloseIcon = id == 0 ? null : Drawable.DoRecurso(Context, id);
        public bool CloseIconVisible { get; set; }
        public void SetOnCloseIconClickListener(View.IOnClickListener listener) => _cliqueNoFechar = listener;

        /// <summary>The device taps the close icon.</summary>
        public bool PerformCloseIconClick()
        {
            bool tratado = false;
            if (_cliqueNoFechar != null) { _cliqueNoFechar.OnClick(this); tratado = true; }
            if (CloseIconClick != null) { CloseIconClick(this, EventArgs.Empty); tratado = true; }
            return tratado;
        }
    }
}
