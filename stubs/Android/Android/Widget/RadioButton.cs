// Stand-in for Android.Widget.RadioButton (Mono.Android): a tap checks it (never unchecks); its RadioGroup unchecks
// the others.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class RadioButton : CompoundButton
    {
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public override void Toggle()
        {
            if (!Checked) base.Toggle();
        }

        internal override void AoMudarMarcacao() => (Parent as RadioGroup)?.FilhoMudou(this);
    }
}
