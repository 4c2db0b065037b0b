// Stand-in for Google.Android.Material.Button.MaterialButton (material): a button with an icon that, when checkable,
// toggles its checked state on a tap and raises CheckedChange.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace Google.Android.Material.Button
{
    public class MaterialButton : AppCompatButton, ICheckable
    {
        public const int IconGravityStart = 1;
        public const int IconGravityTextStart = 2;
        public const int IconGravityEnd = 3;
        public const int IconGravityTextEnd = 4;
        public const int IconGravityTop = 16;
        public const int IconGravityTextTop = 32;

        bool _marcado;
        bool _avisando;

        protected MaterialButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checkable { get; set; }

        public bool Checked
        {
            get => _marcado;
            set
            {
                if (!Checkable || !Enabled || _marcado == value) return;
                _marcado = value;
                RefreshDrawableState();
                if (_avisando) return;
                _avisando = true;
                try { CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, _marcado)); }
                finally { _avisando = false; }
            }
        }

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            if (Checkable) Toggle();
            return base.PerformClick();
        }

        /// <summary>
        /// This icon and the style values below are only stored; unlike the material button,
        /// nothing draws them here.
        /// </summary>
        public Drawable Icon { get; set; }
        public void SetIconResource(int iconResourceId) => Icon = iconResourceId == 0 ? null : Drawable.DoRecurso(Context, iconResourceId);
        public ColorStateList IconTint { get; set; }
        /// <summary>
        /// Reads the resource as a single colour, whereas the material button loads a colour state
        /// list, so tints that depend on state are lost.
        /// </summary>
        public void SetIconTintResource(int iconTintResourceId) => IconTint = ColorStateList.ValueOf(new global::Android.Graphics.Color(Context.Resources.GetColor(iconTintResourceId, null)));
        public int IconGravity { get; set; } = IconGravityStart;
        public int IconPadding { get; set; }
        public int IconSize { get; set; }
        public int CornerRadius { get; set; }
        public ColorStateList StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public ColorStateList RippleColor { get; set; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(MaterialButton button, bool isChecked) { Button = button; IsChecked = isChecked; }
            public MaterialButton Button { get; }
            public bool IsChecked { get; }
        }
    }
}
