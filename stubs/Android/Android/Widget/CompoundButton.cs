// Stand-in for Android.Widget.CompoundButton (Mono.Android): a button with a checked state; a tap toggles it, and
// every change raises CheckedChange and its listener.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class CompoundButton : Button, ICheckable
    {
        bool _marcado;
        bool _avisando;
        IOnCheckedChangeListener _ouvinte;

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => _marcado;
            set
            {
                if (_marcado == value) return;
                _marcado = value;
                RefreshDrawableState();
                // A listener that changes the state again is not called back from inside its own call (as Android).
                if (_avisando) return;
                _avisando = true;
                try
                {
                    _ouvinte?.OnCheckedChanged(this, _marcado);
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, _marcado));
                    AoMudarMarcacao();
                }
                finally { _avisando = false; }
            }
        }

        internal virtual void AoMudarMarcacao() { }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        /// <summary>
        /// The listener is kept beside the CheckedChange event and Checked calls both, unlike
        /// Mono.Android, where the event is installed as the single checked-change listener, so
        /// setting a listener there stops the event's handlers.
        /// </summary>
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _ouvinte = listener;

        public Drawable ButtonDrawable { get; private set; }
        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;
        public void SetButtonDrawable(int resId) => ButtonDrawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
        public ColorStateList ButtonTintList { get; set; }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked) { ButtonView = buttonView; IsChecked = isChecked; }
            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }
    }
}
