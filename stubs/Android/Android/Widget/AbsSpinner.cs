// Stand-in for Android.Widget.AbsSpinner (Mono.Android): the base of Spinner; selects the first item when an
// adapter with items is set and tells the ItemSelected listeners.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                ReiniciarNotificacao();
                base.Adapter = value;
            }
        }

        internal override void AjustarSelecao(int n)
        {
            if (n == 0) { if (SelectedItemPosition != InvalidPosition) DefinirSelecao(InvalidPosition); }
            else if (SelectedItemPosition < 0) DefinirSelecao(0);
            else if (SelectedItemPosition >= n) DefinirSelecao(n - 1);
        }

        public override void SetSelection(int position)
        {
            if (position >= 0 && position < Count) DefinirSelecao(position);
        }

        public virtual void SetSelection(int position, bool animate) => SetSelection(position);
    }
}
